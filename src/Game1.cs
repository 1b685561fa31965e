/*
 * Runs the game's frame loop and routes both Update and Draw by the shared scene value
 * Globe.gCurrentState. Initialize builds the menus and stores common objects in Globe's static
 * fields. Menu picks come back through MenuCommand, which either changes the scene directly or
 * passes a target scene and wait time to the splash screen; the LoadMap and LoadChalangeMap scenes
 * then load the map and switch to play. Players join by pressing Start on any pad and take slot 0
 * or 1. The first join opens a storage selector whose async result is collected in the MainMenu
 * scene. In play, two active players get a split screen with one camera matrix per half.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace norviNix
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class Game1 : Microsoft.Xna.Framework.Game
	{
		//Graphics variables
		GraphicsDeviceManager graphics;
		/// <summary>
		/// Created in LoadContent and shared by Draw, DrawWithCam and DrawGUI, each of which wraps
		/// its drawing in its own Begin/End pair.
		/// </summary>
		SpriteBatch spriteBatch;
		/// <summary>
		/// Built once in Initialize from the content manager; the rest of this class works through
		/// Globe's static members.
		/// </summary>
		Globe GlobalClass;

		//Menu's and screens
		public static Menu iSubMenu;
		Menu iMainMenu;
		Menu iLevelSelect;
		Menu iCharactorSelect;
		/// <summary>
		/// Holds the level index that LoadLevel sets and that the LoadMap scene reads back when it
		/// loads the map.
		/// </summary>
		CMainGame MainGame;
		CTowerCards TowerDetails;
		CZombieDetails ZombieDetails;
		CHighscore Highscore;
		CCredits Credits;
		Scenes.CExceptionScreen ExceptionScreen;


		//Camera Matricies
		Camera[] cam;

		/// <summary>
		/// Set to the content root in LoadContent; it is public and static so other classes can
		/// read it.
		/// </summary>
		public static string fullPath;

		public Game1()
		{
			// The device manager has to exist in the constructor so the preferred back buffer size
			// is in place when XNA creates the device.
			graphics = new GraphicsDeviceManager(this);
			// The Xbox 360 back buffer the layout is made for.
			graphics.PreferredBackBufferWidth = 1280;
			graphics.PreferredBackBufferHeight = 720;
			// Every Content.Load path in this class is relative to this folder.
			Content.RootDirectory = "Content";

			// Create Guide for achievments.
			Components.Add(new GamerServicesComponent(this));
		}

		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			// Globe must be built first because the steps below read its statics (gRandy, gRatio,
			// gLevels, gSplashScreen through later calls).
			GlobalClass = new Globe(Content);
			Globe.gViewport = GraphicsDevice.Viewport;
			// Viewport is a struct, so these assignments copy it and the two halves can be changed
			// independently of gViewport.
			Globe.gLeftViewport = Globe.gViewport;
			Globe.gRightViewport = Globe.gViewport;

			Globe.gLeftViewport.Width = Globe.gLeftViewport.Width / 2;
			Globe.gRightViewport.Width = Globe.gRightViewport.Width / 2;

			Globe.gRightViewport.X = Globe.gLeftViewport.Width;

			// Random.Next excludes its upper bound, so each channel starts between 25 and 254.
			// ColourStuff later moves Colour one step at a time toward TargetColour.
			Colour = new Color(Globe.gRandy.Next(25, 255), Globe.gRandy.Next(25, 255), Globe.gRandy.Next(25, 255));
			TargetColour = new Vector3(Globe.gRandy.Next(25, 255), Globe.gRandy.Next(25, 255), Globe.gRandy.Next(25, 255));

			// One camera per player slot; Update moves cam[i] only for i below gNextPlayer.
			cam = new Camera[2];
			cam[0] = new Camera();
			cam[1] = new Camera();
			MainGame = new CMainGame();
			Globe.gRules = new Rules();
			Globe.gCurrentState = Globe.Scene.MainMenu;

			Globe.gScreenSize.X = Globe.gViewport.Width;
			Globe.gScreenSize.Y = Globe.gViewport.Height;

			Globe.gFont = Content.Load<SpriteFont>("Fonts/myFont");        // Holds the loaded font

			iLevelSelect = new Menu("Buttons/MenuButton", "Buttons/MenuButton", 100f, Color.Green, Color.HotPink, 0.1f, 1);
			TowerDetails = new CTowerCards();
			Highscore = new CHighscore();
			ZombieDetails = new CZombieDetails();
			ExceptionScreen = new Scenes.CExceptionScreen();
			Credits = new CCredits();

			//Load level select stuff
			float fOffSet = 1f / Globe.gRatio;
			// Both values shrink by gRatio; for example, a gRatio of 2 gives a start position of
			// 35 and an offset of 0.5.
			float fPos = 70f / Globe.gRatio;
			// Buttons are labelled "1" up to gLevels. MenuCommand parses these labels back into
			// level numbers.
			for (int i = 1; i <= Globe.gLevels; i++)
			{
				iLevelSelect.AddNavigation(i.ToString());
			}

			// MenuCommand matches the labels below as exact strings, so renaming a label means
			// changing the matching branch as well.
			iMainMenu = new Menu(fPos, Color.White, Color.Red, 0.3f, fOffSet);
			iMainMenu.AddNavigation("Start");
			iMainMenu.AddNavigation("Highscore");
			// The third slot depends on trial mode; once trial mode ends, Update swaps "Purchase
			// Game!" for the challenge label through ChangeButton.
			if (Guide.IsTrialMode)
			{
				iMainMenu.AddNavigation("Purchase Game!");
			}
			else
			{
				iMainMenu.AddNavigation("Highscore Chalange");
			}
			iMainMenu.AddNavigation("Tower Details");
			iMainMenu.AddNavigation("Zombie Details");
			iMainMenu.AddNavigation("Credits");
			iMainMenu.AddNavigation("Exit");


			// The pause menu is public static so code outside this class can reach it.
			iSubMenu = new Menu(fPos, Color.Wheat, Color.Green, 0.3f, fOffSet);
			iSubMenu.AddNavigation("Resume");
			iSubMenu.AddNavigation("Toggle Volume");
			iSubMenu.AddNavigation("Menu");

			//Charactor Select
			iCharactorSelect = new Menu("Buttons/MenuButton", "Buttons/MenuButton", 100f, Color.White, Color.Red, 0.3f, fOffSet);

			m_TurretCard = Content.Load<Texture2D>("Towers/towerDetailBG");
			
			// In XNA, base.Initialize calls LoadContent, so spriteBatch only exists after this
			// call.
			base.Initialize();
		}

		/// <summary>
		/// LoadContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			// Create a new SpriteBatch, which can be used to draw textures.
			spriteBatch = new SpriteBatch(GraphicsDevice);

			//Load stuff for saving and loading
			fullPath = Content.RootDirectory;
		}

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content.
		/// </summary>
		protected override void UnloadContent()
		{
		}

		void EnterSplashScreen(string sTexture, Globe.Scene eWhereToGo, TimeSpan tWaitingTime, bool bAuto, string sMessageDisplay)
		{
			// Passes all arguments straight to the shared splash screen.
			Globe.gSplashScreen.SetSplashScreen(sTexture, eWhereToGo, tWaitingTime, bAuto, sMessageDisplay);
		}

		void LoadLevel(int iLevel)
		{
			// The entity manager is created on the first load; on later loads it is emptied so
			// entities from the previous level do not remain.
			if (Globe.gEntMan == null)
			{
				Globe.gEntMan = new CEntityManager();
			}
			else
			{
				Globe.gEntMan.RemoveAllEntity();
			}

			if (Globe.gMapLoader == null)
			{
				Globe.gMapLoader = new MapLoader();
			}

			// Level index rules: 0 or more is a normal level, -1 is the challenge map and -2 is
			// the tutorial. Any other negative value only recentres the focal point. The tutorial
			// branch leaves MainGame's current level unchanged.
			if (iLevel >= 0)
			{
				MainGame.SetCurrentLevel(iLevel);
				Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.LoadMap, TimeSpan.FromSeconds(1), true, "Loading");
			}
			else if (iLevel == -1)
			{
				MainGame.SetCurrentLevel(iLevel);
				Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.LoadChalangeMap, TimeSpan.FromSeconds(1), true, "Loading");
			}
			else if (iLevel == -2)
			{
				Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.LoadTutorial, TimeSpan.FromSeconds(1), true, "Loading");
			}
			// Every call ends with the view centred, so the loading screen is drawn without an
			// offset.
			ResetFocPoint();
		}

		/// <summary>
		/// Passed to Menu.Update as a callback. Each branch compares the button label separately,
		/// and since labels differ, at most one branch fires, apart from the numeric loop at the
		/// end. The method always returns false.
		/// </summary>
		bool MenuCommand(string sCurrentButton)
		{
			//MENU STUFF
			if (sCurrentButton.Equals("Tower Details"))
			{
				MediaPlayer.Stop();
				MediaPlayer.Play(Globe.gSoundManager.GetSong("Intro1"));
				Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.TowerDetails, TimeSpan.FromSeconds(0.20f), true, "Loading");
			}

			if (sCurrentButton.Equals("Zombie Details"))
			{
				MediaPlayer.Stop();
				MediaPlayer.Play(Globe.gSoundManager.GetSong("Intro1"));
				Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.ZombieDetails, TimeSpan.FromSeconds(0.20f), true, "Loading");
			}

			if (sCurrentButton.Equals("Toggle Volume"))
			{
				// If playing the test sound throws, volume is forced to 0 instead of letting the
				// exception escape.
				Globe.ChangeVolume();
				try
				{
					Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0, 0);
				}
				catch
				{
					Globe.gVolume = 0;
				}

			}

			if (sCurrentButton.Equals("Credits"))
			{
				MediaPlayer.Stop();
				MediaPlayer.Play(Globe.gSoundManager.GetSong("Intro1"));
				Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.Credits, TimeSpan.FromSeconds(0.20f), true, "Loading");
			}

			if (sCurrentButton.Equals("Highscore"))
			{
				Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.Highscore, TimeSpan.FromSeconds(0.20f), true, "Loading");
				Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0, 0);
			}

			if (sCurrentButton.Equals("Highscore Chalange"))
			{
				MediaPlayer.Stop();
				MediaPlayer.Play(Globe.gSoundManager.GetSong("GreySectorv0_85"));
				LoadLevel(-1);
				Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0, 0);
			}

			if (sCurrentButton.Equals("Start"))
			{
				// If the save cannot be loaded, a fresh storage selector is opened for slot 0 and
				// the scene is reset to MainMenu. The splash to LevelSelect is queued either way.
				try
				{
					Globe.DoLoad();
				}
				catch
				{
					SelectStorageDevice(0, true);
					Globe.gCurrentState = Globe.Scene.MainMenu;
				}
				Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.LevelSelect, TimeSpan.FromSeconds(0.20f), true, " ");
				Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0, 0);
			}

			if (sCurrentButton.Equals("Purchase Game!"))
			{
				// Refreshes gGamer for every active slot before the checks below read slot 0.
				for (int iPlay = 0; iPlay < Globe.gNextPlayer; iPlay++)
				{
					Globe.gGamer[iPlay] = Gamer.SignedInGamers[Globe.gControllingPlayer[iPlay]];
				}
				// The marketplace opens only when the guide is hidden, the game is still in trial,
				// and player 0 is signed in to Live with purchase rights.
				if (Guide.IsVisible == false)//prevents achievment interruption
				{
					if (Guide.IsTrialMode == true)
					{
						if (Globe.gGamer[0] != null)
							if (Globe.gGamer[0].IsSignedInToLive)
								if (Globe.gGamer[0].Privileges.AllowPurchaseContent)
									if (Gamer.SignedInGamers[Globe.gControllingPlayer[0]] != null)
										Guide.ShowMarketplace(Globe.gControllingPlayer[0]);
					}
				}
				// Purchasing from the pause menu reloads the save and returns to play.
				if (Globe.gCurrentState == Globe.Scene.Paused)
				{
					Globe.DoLoad();
					Globe.SetState(Globe.Scene.MainGame);
				}
				Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0, 0);
			}

			if (sCurrentButton.Equals("Random Map"))
			{
				MediaPlayer.Stop();
				MediaPlayer.Play(Globe.gSoundManager.GetSong("GreySectorv0_85"));
				// Random.Next excludes its upper bound; for example, with gLevelsUnlocked at 5 the
				// level is drawn from 0 to 3.
				LoadLevel(Globe.gRandy.Next(0, Globe.gLevelsUnlocked - 1));
				Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0, 0);
			}

			if (sCurrentButton.Equals("Menu"))
			{
				MediaPlayer.Stop();
				MediaPlayer.Play(Globe.gSoundManager.GetSong("Intro1"));
				Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.MainMenu, TimeSpan.FromSeconds(0.20f), true, " ");
				Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0, 0);
			}

			if (sCurrentButton.Equals("Save"))
			{
				Globe.DoSave();
			}

			if (sCurrentButton.Equals("Resume"))
			{
				// Resume returns to the tutorial when that is the current scene, and to MainGame
				// in every other case.
				if (Globe.gCurrentState == Globe.Scene.Tutorial)
				{
					Globe.SetState(Globe.Scene.Tutorial);

				}
				else
				{
					Globe.SetState(Globe.Scene.MainGame);
				}
				Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0, 0);
			}

			if (sCurrentButton.Equals("Back"))
			{
				// "Back" has an effect only in the LevelSelect scene, where it returns to the main
				// menu.
				switch (Globe.gCurrentState)
				{
					case Globe.Scene.LevelSelect:
						{
							Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.MainMenu, TimeSpan.FromSeconds(0.20f), true, " ");
							Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0, 0);
							break;
						}
				}
			}

			if (sCurrentButton.Equals("Exit"))
			{
				Exit();
			}

			// A numeric label loads its level only if it does not exceed gLevelsUnlocked; for
			// example, with gLevelsUnlocked at 3, pressing button "4" does nothing.
			for (int i = 0; i <= Globe.gLevels; i++)
			{
				if (sCurrentButton.Equals(i.ToString()))
				{
					if (i <= Globe.gLevelsUnlocked)
					{
						MediaPlayer.Stop();
						MediaPlayer.Play(Globe.gSoundManager.GetSong("GreySectorv0_85"));
						LoadLevel(i);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Moves each channel by one unit toward TargetColour. Update calls this every 0.3 s during
		/// play, so a channel moving from 25 to 254 needs 229 steps, about 69 s. Because the target
		/// changes every 10 s, the colour may never reach it.
		/// </summary>
		void ColourStuff()
		{
			if (Colour.R < TargetColour.X)
			{
				Colour.R += 1;
			}
			else if (Colour.R > TargetColour.X)
			{
				Colour.R -= 1;
			}

			if (Colour.G < TargetColour.Y)
			{
				Colour.G += 1;
			}
			else if (Colour.G > TargetColour.Y)
			{
				Colour.G -= 1;
			}

			if (Colour.B < TargetColour.Z)
			{
				Colour.B += 1;
			}
			else if (Colour.B > TargetColour.Z)
			{
				Colour.B -= 1;
			}
		}

		/// <summary>
		/// True while a storage selector result is waiting to be collected by the MainMenu case in
		/// Update.
		/// </summary>
		bool SelectStorage = false;
		/// <summary>
		/// ColourTick counts toward the 10 s target change and ColourChange toward the 0.3 s colour
		/// step; both advance only in the MainGame and HighscoreChalange scenes.
		/// </summary>
		TimeSpan ColourTick = TimeSpan.Zero;
		TimeSpan ColourChange = TimeSpan.Zero;

		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime)
		{
			// Once the flag is set, the exception screen replaces whatever scene was current, on
			// every frame.
			if (Globe.gExceptionThrown)
			{
				Globe.gCurrentState = Globe.Scene.ExceptionThrown;
			}

			//Check player status every tick
			// A completed selector whose device is still to be picked up (SelectStorage) is left to
			// the MainMenu case below.
			if (Globe.Async != null && Globe.Async.IsCompleted && !Guide.IsVisible && !SelectStorage && Globe.gStorageDevice == null || Globe.gStorageDevice != null && !Globe.gStorageDevice.IsConnected)
			{
				// && binds tighter than ||, so this block runs in two cases: a finished selector
				// that left no device and is not awaiting pickup, or a device that has
				// disconnected. In both cases signed-in players are dropped and the game returns
				// to MainMenu.
				SelectStorage = false;
				Globe.gCurrentState = Globe.Scene.MainMenu;

				// Counts down, so taking a player off does not shorten the slots still to check.
				for (int iPlay = Globe.gNextPlayer - 1; iPlay >= 0; iPlay--)
				{
					// This loop only clears slots whose gamer is still signed in; slots of
					// signed-out gamers are cleared by the loop after the slot shift.
					if (Gamer.SignedInGamers[Globe.gControllingPlayer[iPlay]] != null)
					{
						Globe.gGamer[iPlay] = null;
						indexInUse[iPlay] = false;
						// The player's entity is removed before its slot is cleared.
						if (Globe.gPlayers[iPlay] != null)
						{
							Globe.gEntMan.RemoveEntity(Globe.gPlayers[iPlay].GetUID());
						}
						Globe.gPlayers[iPlay] = null;
						if (Globe.gNextPlayer > 0)
						{
							Globe.gNextPlayer--;
						}
					}
				}
			}
			// If only slot 1 is filled, its player moves into slot 0, so slot 0 always holds the
			// first player. The count is set to 1, and storage is chosen again for that player.
			if (Globe.gGamer[1] != null && (Globe.gGamer[0] == null))
			{
				Globe.gGamer[0] = Globe.gGamer[1];
				Globe.gPlayers[0] = Globe.gPlayers[1];
				Globe.gGamer[1] = null;
				Globe.gPlayers[1] = null;
				Globe.gControllingPlayer[0] = Globe.gControllingPlayer[1];
				Globe.gControllingPlayer[1] = Globe.gControllingPlayer[1];
				indexInUse[0] = true;
				indexInUse[1] = false;
				Globe.gNextPlayer = 1;
				SelectStorageDevice(0, true);
			}
			// Frees the slot of any player who has signed out. The loop counts down, so taking a
			// player off does not shorten the slots still to check.
			for (int iPlay = Globe.gNextPlayer - 1; iPlay >= 0; iPlay--)
			{
				if (Gamer.SignedInGamers[Globe.gControllingPlayer[iPlay]] == null)
				{
					Globe.gGamer[iPlay] = null;
					indexInUse[iPlay] = false;
					if (Globe.gPlayers[iPlay] != null)
					{
						Globe.gEntMan.RemoveEntity(Globe.gPlayers[iPlay].GetUID());
					}
					Globe.gPlayers[iPlay] = null;
					if (Globe.gNextPlayer > 0)
					{
						Globe.gNextPlayer--;
					}
				}
			}

			//Colour Stuff
			if (ColourChange >= TimeSpan.FromSeconds(0.3f))
			{
				ColourStuff();
				ColourChange = TimeSpan.Zero;
			}
			if (ColourTick >= TimeSpan.FromSeconds(10))
			{
				TargetColour = new Vector3(Globe.gRandy.Next(25, 255), Globe.gRandy.Next(25, 255), Globe.gRandy.Next(25, 255));
				ColourTick = TimeSpan.Zero;
			}

			// tTime grows every frame; SelectPlayer treats it as a 0.4 s cooldown between pad
			// presses.
			tTime += gameTime.ElapsedGameTime;
			if (!Guide.IsTrialMode)
			{
				iMainMenu.ChangeButton("Purchase Game!", "Highscore Chalange");
			}

			//State State State
			switch (Globe.gCurrentState)
			{
				case Globe.Scene.MainMenu:
					{
						//Player Select
						SelectPlayer();
						// Button presses go to MenuCommand, which may change the scene or the
						// player list during this call.
						iMainMenu.Update(gameTime, MenuCommand);

						try
						{
							// Collects the selector result, then loads the save from the chosen
							// device. Any exception clears the flag so the pickup is not retried
							// every frame.
							if (SelectStorage && Globe.Async != null && Globe.Async.IsCompleted)
							{
								Globe.gStorageDevice = StorageDevice.EndShowSelector(Globe.Async);
								SelectStorage = false;
								Globe.DoLoad();
							}
						}
						catch
						{
							SelectStorage = false;
						}

						ResetFocPoint();
						break;
					}

				case Globe.Scene.LevelSelect:
					{
						// The focal point follows the highlighted level button, so the LeftCam
						// translation in Draw keeps the selection centred.
						Globe.gFocalPoint[0] = iLevelSelect.GetCurrentPos();
						iLevelSelect.Update(gameTime, MenuCommand);
						break;
					}
				case Globe.Scene.Paused:
					{
						iSubMenu.Update(gameTime, MenuCommand);
						ResetFocPoint();
						break;
					}

				case Globe.Scene.MainGame:
				case Globe.Scene.HighscoreChalange:
					{
						ColourTick += gameTime.ElapsedGameTime;
						ColourChange += gameTime.ElapsedGameTime;

						MainGame.Update(gameTime);
						// Only cameras for active slots move; with one player only cam[0] is
						// updated.
						for (int i = 0; i < Globe.gNextPlayer; i++)
						{
							cam[i].Update(Globe.gFocalPoint[i]);
						}
						break;
					}
				case Globe.Scene.Loading:
				case Globe.Scene.GameOver:
					{
						ResetFocPoint();
						Globe.gSplashScreen.Update(gameTime);
						break;
					}
				case Globe.Scene.LoadMap:
					{
						// The map loads in a single frame, then play starts from the next frame.
						Globe.gMapLoader.LoadMap(MainGame.GetCurrentLevel());

						Globe.gCurrentState = Globe.Scene.MainGame;
						break;
					}
				case Globe.Scene.LoadChalangeMap:
					{
						Globe.gMapLoader.LoadMap(-1);

						Globe.gCurrentState = Globe.Scene.HighscoreChalange;
						break;
					}

				case Globe.Scene.TowerDetails:
					{
						// The detail screens force a black background; the colour drifts back from
						// black once play resumes.
						Colour = Color.Black;
						TowerDetails.Update(gameTime);
						break;
					}

				case Globe.Scene.ZombieDetails:
					{
						Colour = Color.Black;
						ZombieDetails.Update(gameTime);
						break;
					}
				case Globe.Scene.Credits:
					{
						Colour = Color.Black;
						Credits.Update(gameTime);
						break;
					}
				case Globe.Scene.Highscore:
					{
						Colour = Color.Black;
						Highscore.Update(gameTime);
						break;
					}
				case Globe.Scene.ExceptionThrown:
					{
						ExceptionScreen.Update(gameTime);
						break;
					}
			}

			base.Update(gameTime);
		}

		Color Colour;
		Vector3 TargetColour;

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{
			// Moves the focal point to the screen centre; for example, a focal point of (640, 360)
			// on a 1280x720 viewport gives a zero translation.
			Matrix LeftCam = Matrix.CreateTranslation(-Globe.gFocalPoint[0].X + Globe.gViewport.Width / 2, -Globe.gFocalPoint[0].Y + Globe.gViewport.Height / 2, 0);

			// The background is the drifting colour from ColourStuff, or black on the detail
			// screens.
			GraphicsDevice.Clear(Colour);

			// This first batch draws the menus and screens; gameplay entities are drawn in
			// separate batches below.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone, null, LeftCam);

			switch (Globe.gCurrentState)
			{
				case Globe.Scene.MainMenu:
					{
						GraphicsDevice.Viewport = Globe.gViewport;
						iMainMenu.Draw(spriteBatch);
						break;
					}
				case Globe.Scene.Paused:
					{
						GraphicsDevice.Viewport = Globe.gViewport;
						iSubMenu.Draw(spriteBatch);
						break;
					}
				case Globe.Scene.LevelSelect:
					{
						iLevelSelect.Draw(spriteBatch);
						break;
					}
				case Globe.Scene.Loading:
				case Globe.Scene.LoadMap:
				case Globe.Scene.LoadTutorial:
				case Globe.Scene.LoadChalangeMap:
					{
						Globe.gSplashScreen.Draw(spriteBatch);
						break;
					}
				case Globe.Scene.GameOver:
					{
						Globe.gSplashScreen.Draw(spriteBatch);
						break;
					}
				case Globe.Scene.TowerDetails:
					{
						TowerDetails.Draw(spriteBatch);
						break;
					}
				case Globe.Scene.ZombieDetails:
					{
						ZombieDetails.Draw(spriteBatch);
						break;
					}
				case Globe.Scene.Credits:
					{
						Credits.Draw(spriteBatch);
						break;
					}
				case Globe.Scene.Highscore:
					{
						Highscore.Draw(spriteBatch);
						break;
					}
				case Globe.Scene.ExceptionThrown:
					{
						ExceptionScreen.Draw(spriteBatch);
						break;
					}
			}
			spriteBatch.End();

			// With two players in a play scene, each half of the screen is drawn with its own
			// camera; otherwise the whole screen uses LeftCam.
			if (Globe.gCurrentState == Globe.Scene.MainGame && Globe.gNextPlayer == 2 || Globe.gCurrentState == Globe.Scene.Tutorial && Globe.gNextPlayer == 2 || Globe.gCurrentState == Globe.Scene.HighscoreChalange && Globe.gNextPlayer == 2)
			{
				GraphicsDevice.Viewport = Globe.gLeftViewport;

				DrawWithCam(cam[0].GetMatrix());

				GraphicsDevice.Viewport = Globe.gRightViewport;
				DrawWithCam(cam[1].GetMatrix());
			}
			else if (Globe.gCurrentState == Globe.Scene.MainGame || Globe.gCurrentState == Globe.Scene.Tutorial || Globe.gCurrentState == Globe.Scene.HighscoreChalange)
			{
				GraphicsDevice.Viewport = Globe.gViewport;
				DrawWithCam(LeftCam);
			}
			// The GUI is drawn last over the full viewport, so it appears above the entities in
			// both layouts.
			if (Globe.gCurrentState == Globe.Scene.MainGame || Globe.gCurrentState == Globe.Scene.Tutorial || Globe.gCurrentState == Globe.Scene.HighscoreChalange)
			{
				GraphicsDevice.Viewport = Globe.gViewport;
				DrawGUI(LeftCam);
			}

			base.Draw(gameTime);
		}

		void DrawWithCam(Matrix cam)
		{
			// Each call opens its own batch with the given matrix, so the caller must not have a
			// batch open.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone, null, cam);

			Globe.gEntMan.RenderAllEnts(spriteBatch);

			spriteBatch.End();
		}

		/// <summary>
		/// Draws the rules, then a cash block and a tower card or tower text for each filled slot.
		/// Positions are measured from gFocalPoint[0]: even slots are placed to the left and odd
		/// slots to the right.
		/// </summary>
		void DrawGUI(Matrix cam)
		{
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone, null, cam);
			Globe.gRules.Draw(spriteBatch);

			for (int iPlayer = 0; iPlayer < Globe.gNextPlayer; iPlayer++)
			{
				if (Globe.gPlayers[iPlayer] != null)
				{
					CPlayer pPlayer = Globe.gPlayers[0];
					Vector2 vCardPos;
					if (iPlayer % 2 == 0)
					{
						vCardPos = new Vector2(Globe.gFocalPoint[0].X - Globe.gLeftViewport.Width / Globe.gRatio, Globe.gFocalPoint[0].Y + Globe.gLeftViewport.Height / 6 / Globe.gRatio);
					}
					else
					{
						vCardPos = new Vector2(Globe.gFocalPoint[0].X + Globe.gLeftViewport.Width * 0.8f / Globe.gRatio, Globe.gFocalPoint[0].Y + Globe.gRightViewport.Height / 6 / Globe.gRatio);
					}
					Vector2 vCashPos;
					if (iPlayer % 2 == 0)
					{
						vCashPos = new Vector2(Globe.gFocalPoint[0].X - Globe.gLeftViewport.Width / Globe.gRatio, Globe.gFocalPoint[0].Y - Globe.gLeftViewport.Height / 2 / Globe.gRatio);
					}
					else
					{
						vCashPos = new Vector2(Globe.gFocalPoint[0].X + Globe.gLeftViewport.Width * 0.6f / Globe.gRatio, Globe.gFocalPoint[0].Y - Globe.gRightViewport.Height / 2 / Globe.gRatio);
					}

					pPlayer = Globe.gPlayers[iPlayer];

					float fBaseTotalResource = 0;
					string sWaveCounter = "Press X for next wave";
					string sWaveAndHPBoost = "";

					// The wave text comes from the last base found. "Fight" replaces the prompt if
					// any base has started its wave.
					foreach (int id in LevelHolderAndLoader.gBaseUIDs)
					{
						CBase pBase = (CBase)Globe.gEntMan.GetEnt(id);
						if (pBase != null)
						{
							fBaseTotalResource += pBase.GetResources();
							if (pBase.GetBeginWave())
							{
								sWaveCounter = "Fight";
							}
							sWaveAndHPBoost = pBase.GetWaveAndExtraHP();
						}
					}

					spriteBatch.DrawString(Globe.gFont, "My Cash: " + pPlayer.GetCash() + "\n" + sWaveAndHPBoost + "\n" + sWaveCounter, vCashPos, Color.Gold, 0, new Vector2(0, 0), Globe.gTextSizeMed, SpriteEffects.None, 0.1f);
					// While the player hovers, the tower's text detail is drawn; otherwise the
					// tower card texture is drawn at scale 2/gRatio around the origin (15, 15).
					if (pPlayer.GetHovering())
					{
						spriteBatch.DrawString(Globe.gFont, pPlayer.GetTowerDetail(), vCardPos, Color.Gold, 0, new Vector2(0, 0), Globe.gTextSizeMed, SpriteEffects.None, 0.1f);
					}
					else
					{
						if (pPlayer.GetTowerCard() != null)
							spriteBatch.Draw(pPlayer.GetTowerCard(), vCardPos, null, Color.White, 0f, new Vector2(15, 15), 2f / Globe.gRatio, SpriteEffects.None, 0.2f);
					}
				}
			}
			spriteBatch.End();
		}

		//Tower detail card
		Texture2D m_TurretCard;
		/// <summary>
		/// Time since the last accepted Start or Back press; SelectPlayer resets it.
		/// </summary>
		TimeSpan tTime = TimeSpan.Zero;

		/// <summary>
		/// Occupancy flags for the two player slots; Update and SelectPlayer keep them in step with
		/// gGamer.
		/// </summary>
		bool[] indexInUse = new bool[2];
		/// Return true if player has been selected
		bool SelectPlayer()
		{
			// On the first Start press after the cooldown, the pad claims the lowest free slot.
			// The claim is rejected when that pad's signed-in gamer already holds a slot other
			// than index gNextPlayer. A pad with no signed-in gamer opens the sign-in guide, and
			// its slot stores whatever SignedInGamers holds at that moment. The method returns
			// true after one successful join.
			bool bSuitable = true;

			for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
			{
				//After selecting spare a moment for the player to put down the controller
				if (GamePad.GetState(playerIndex).Buttons.Start == ButtonState.Pressed && tTime > TimeSpan.FromSeconds(0.40f))
				{
					for (int iPlay = 0; iPlay < 2; iPlay++)
					{
						if (!indexInUse[iPlay])
						{
							Globe.gSoundManager.GetSound(Globe.Sounds.SellTower.ToString()).Play(Globe.gVolume, 0, 0);
							tTime = TimeSpan.Zero;
							Globe.gControllingPlayer[iPlay] = playerIndex;
							if (Gamer.SignedInGamers[Globe.gControllingPlayer[iPlay]] != null)
							{
								for (int iCheck = 0; iCheck < 2; iCheck++)
								{
									if (Gamer.SignedInGamers[Globe.gControllingPlayer[iPlay]] == Globe.gGamer[iCheck] && iCheck != Globe.gNextPlayer)
									{
										bSuitable = false;
									}
								}
							}

							if (bSuitable == true)
							{
								if (Gamer.SignedInGamers[Globe.gControllingPlayer[iPlay]] == null)
								{
									if (!Guide.IsVisible)
									{
										Guide.ShowSignIn(1, false);
									}
								}
								Globe.gGamer[iPlay] = Gamer.SignedInGamers[Globe.gControllingPlayer[iPlay]];
								indexInUse[iPlay] = true;
								if (Globe.gNextPlayer == 0)
								{
									// The first player to join triggers storage selection for the
									// save.
									SelectStorageDevice(iPlay, true);
								}

								Globe.gNextPlayer++;

								MediaPlayer.Stop();
								MediaPlayer.Play(Globe.gSoundManager.GetSong("Intro1"));
								return true;
							}
						}
					}
				}
			}

			// Only the first pad found pressing Back is handled each frame, because of the break
			// below. That pad frees every slot it controls and resets gCurrentLevel to 1.
			for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
			{
				if (GamePad.GetState(playerIndex).Buttons.Back == ButtonState.Pressed && tTime > TimeSpan.FromSeconds(0.40f))
				{
					for (int iPlay = 0; iPlay < 2; iPlay++)
					{
						if (Globe.gControllingPlayer[iPlay] == playerIndex)
						{
							if (indexInUse[iPlay] == true)
							{
								Globe.gCurrentLevel = 1;
								Globe.gGamer[iPlay] = null;
								indexInUse[iPlay] = false;
								if (Globe.gNextPlayer > 0)
								{
									Globe.gNextPlayer--;
								}
								Globe.gSoundManager.GetSound(Globe.Sounds.SellTower.ToString()).Play(Globe.gVolume, 0, 0);
							}
						}
					}
					tTime = TimeSpan.Zero;
					break;
				}
			}
			return false;
		}

		/// Return true if a storage device has been selected
		bool SelectStorageDevice(int iIndex, bool bRefreshStorageDevice)
		{
			// By De Morgan's laws, the selector opens only when the guide is hidden and there is
			// either no device or a refresh was requested. For example, an existing device with
			// bRefreshStorageDevice true still opens the selector. The method returns true
			// whenever gGamer is non-null.
			if (Globe.gGamer != null)
			{
				if (!((Guide.IsVisible || Globe.gStorageDevice != null) && (Guide.IsVisible || !bRefreshStorageDevice)))
				{
					Globe.Async = null;
					Globe.gStorageDevice = null;
					Globe.Async = StorageDevice.BeginShowSelector(Globe.gControllingPlayer[iIndex], null, null);
				}
				if (Globe.gStorageDevice == null || bRefreshStorageDevice)
				{
					SelectStorage = true;
				}
				return true;
			}
			return false;
		}

		void ResetFocPoint()
		{
			// Only player 0's focal point is recentred; the result is half the viewport size.
			Globe.gFocalPoint[0].X = Globe.gViewport.Width / 2;
			Globe.gFocalPoint[0].Y = Globe.gViewport.Height / 2;
		}
	}
}
