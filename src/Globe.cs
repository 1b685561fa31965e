using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using System.IO;

namespace norviNix
{
    public class Globe
    {
        
        #region Reserved UIDS
        /// <summary>
        /// This UID is used by the Log class to get a hold of the entity manager without the Entity Manager having
        /// to pass itself on in the constructors
        /// </summary>
        public const int kEntManUID = -666; 
        /// <summary>
        /// A reserved negative UID, like kEntManUID, so it cannot clash with entity UIDs.
        /// </summary>
        public const int kMainGameUID = -665;
        /// <summary>
        /// This is used by Globe to know how many bases are left
        /// </summary>
          private static int m_CurrentEnemyBases;
        #endregion
        #region Declerations
        /// <summary>
        /// The area on the screen being drawn to
        /// </summary>
        public static  Viewport        gViewport;
        public static  Viewport        gLeftViewport;
        public static  Viewport        gRightViewport;
        public static  ContentManager  gContentManager;
        public static int gPlayerBaseHash;
        public static  CSoundManager   gSoundManager = new CSoundManager();
        public static  CBlackBoard     gBlackBoard = new CBlackBoard();
        #region Save Device
        public static StorageDevice gStorageDevice = null;
       
        public static string gSaveFileName = "TowerDefence2SaveData";
        public static string gSaveFile = "TowerDefence2";
        /// <summary>
        /// The amount of levels unlocked
        /// </summary>
        public static int gLevelsUnlocked = 1;
        #endregion
        #region Gamers
        public static  int gNextPlayer = 0;
        public static  CPlayer[] gPlayers = new CPlayer[2];
        public static PlayerIndex[] gControllingPlayer = new PlayerIndex[2];
        public static SignedInGamer[] gGamer = new SignedInGamer[2];
        #endregion

        public static CEntityManager gEntMan;
        public static MapLoader gMapLoader;
        public static int gCurrentLevel;
        public static Rules gRules;
        /// <summary>
        /// how many levels there are on the main map
        /// </summary>
        public static int gLevels = 36;
        public static Vector2 gScreenSize;
        public static CSplashScreens gSplashScreen = new CSplashScreens();
        public static int gMapSize = 0;
        public static bool gTryToSell = false;
        public static Vector2[] gFocalPoint = new Vector2[2];
        public static float gRatio = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.AspectRatio;
        public static Random gRandy = new Random();
        /// <summary>
        /// The current enemy skin, stored in the save data
        /// </summary>
        public static int gEnemyType = 0;
        public static bool gExceptionThrown = false;
        public static string gExceptionString="";
        public static IAsyncResult Async = null;
        #region Sounds
        public enum Sounds
        {
            PlaceTower,
            SellTower,
            UpGradeTower,
            SelectTower1,
            SnatcherTower3,
            BasicTower1,
            BasicTower2,
            BasicTower3,
            FlameThrower1,
            FlameThrower2,
            FlameThrower3,
            Intro1,
            GreySectorv0_85,
            cut_grunt2,
            mutantdie,
        }
        #endregion

        private void AddSounds()
        {
            //Happends on the menu scene.
            gSoundManager.AddSound(Sounds.PlaceTower.ToString(), "Sounds/" + Sounds.PlaceTower.ToString());
            gSoundManager.AddSound(Sounds.SellTower.ToString(), "Sounds/" + Sounds.SellTower.ToString());
            gSoundManager.AddSound(Sounds.UpGradeTower.ToString(), "Sounds/" + Sounds.UpGradeTower.ToString());
            gSoundManager.AddSound(Sounds.SelectTower1.ToString(), "Sounds/" + Sounds.SelectTower1.ToString());
            gSoundManager.AddSound(Sounds.SnatcherTower3.ToString(), "Sounds/" + Sounds.SnatcherTower3.ToString());

            //Happends when towers fire
            gSoundManager.AddSound(Sounds.BasicTower1.ToString(), "Sounds/" + Sounds.BasicTower1.ToString());

            gSoundManager.AddSound(Sounds.FlameThrower1.ToString(), "Sounds/" + Sounds.FlameThrower1.ToString());
            gSoundManager.AddSound(Sounds.FlameThrower2.ToString(), "Sounds/" + Sounds.FlameThrower2.ToString());
          
            // FlameThrower3 is loaded from the FlameThrower2 asset, so freeze towers play the same
            // clip as FlameThrower2.
            gSoundManager.AddSound(Sounds.FlameThrower3.ToString(), "Sounds/" + Sounds.FlameThrower2.ToString());

            //Game sounds.
            gSoundManager.AddSound(Sounds.Intro1.ToString(), "Sounds/" + Sounds.Intro1.ToString());
            gSoundManager.AddSound(Sounds.GreySectorv0_85.ToString(), "Sounds/" + Sounds.GreySectorv0_85.ToString());
            gSoundManager.AddSound(Sounds.cut_grunt2.ToString(), "Sounds/" + Sounds.cut_grunt2.ToString());
            gSoundManager.AddSound(Sounds.mutantdie.ToString(), "Sounds/" + Sounds.mutantdie.ToString());
        }

        #endregion

        /// <summary>
        /// Serialized as XML with XmlSerializer, so the field names make up the file format;
        /// renaming one causes it to read back as its default value.
        /// </summary>
        public struct SaveData
        {
            public int gLevelsUnlocked;
            public int gCurrentSkin;
            public string[] gNames;
            public int[] gScore;
        }

        public static SaveData gSaveData;

        #region Scenes
            public enum Scene
            {
                MainMenu,
                Tutorial,
                LoadTutorial,
                TowerDetails,
                ZombieDetails,
                Highscore,
                HighscoreChalange,
                SubMenu,
                MainGame,
                LevelSelect,
                Paused,
                Loading,
                LoadMap,
                LoadChalangeMap,
                GameOver,
                Credits,
                ExceptionThrown
            }

     
        public static Scene gCurrentState;
        #endregion

        #region Textures

        public static SpriteFont gFont;

        #endregion

        public static float gGridSize = 50.0f;

        #region Volume Control

        /// <summary>
        /// The volume sounds are played at.
        /// </summary>
         public static  float gVolume = 1.0f;

         public static float gTextSizeBig = 0;
         public static float gTextSizeMed = 0;
         public static float gTextSizeSmall = 0;

         #endregion
         #region Enemy Base Count


        /// <summary>
        /// Increases the count of number of enemy bases.
        /// </summary>
        public static void IncreaseEnemyBaseCount()
        {
            m_CurrentEnemyBases++;
        }



        /// <summary>
        /// Decreases the count of number of enemy bases.
        /// </summary>
        public static void DecreaseEnemyBaseCount()
        {
            m_CurrentEnemyBases--;
        }

        /// <summary>
        /// Resets the count of enemy bases to 0 
        /// </summary>
        public static void ResetEnemyBaseCount()
        {
            m_CurrentEnemyBases = 0;
        }

        /// <summary>
        /// Returns the number of enemy bases in the level
        /// </summary>
        /// <returns></returns>
        public static int GetEnemyBases()
        {
            //Counting on ability to set the enemy bases accurately when creating entities.
            return m_CurrentEnemyBases;
        }

        #endregion

        /// <summary>
        /// Lowers the volume by 10%, once it reaches 0% brings it back to 100%.
        /// </summary>
        public static void ChangeVolume()
        {
           

            // Each step is rounded to a tenth, since float steps of 0.1 do not land on exactly 0
            // and the value could go below it before it wraps back to 1.0.
            if (gVolume > 0.0f)
            {
                gVolume = (float)Math.Round(gVolume - 0.1f, 1);
            }
            else
            {
                gVolume = 1.0f;
            }
                
        }

        public Globe( ContentManager theContentManager)
        {
            gContentManager = theContentManager;


            //Don't simulate trial mode.
            Guide.SimulateTrialMode = false;


            #region Init Sounds

            AddSounds();
            #endregion

            // Text is scaled by the inverse aspect ratio; at 16:9 (about 1.78) the medium size is
            // about 0.39.
            gTextSizeBig = 1.0f / gRatio;
            gTextSizeMed = 0.7f / gRatio;
            gTextSizeSmall = 0.5f / gRatio;
            
        }

        /// <summary>
        /// gets a has value based current position
        /// </summary>
        /// <param name="Pos">Position On Screen</param>
        /// <returns>Hash Value</returns>
        public static int Hash(Vector2 Pos)
        {
            //Clamp it between min and max (to ensure no negatives)
            int x = Math.Min(Math.Max( (int)(Pos.X / gGridSize),0),gMapSize - 1);
            int y = Math.Min(Math.Max((int)(Pos.Y / gGridSize),0),gMapSize - 1);

            // With gMapSize 0 there is no cell, and every position hashes to -1.
            int hash = x + y * gMapSize;

            return hash;
        }

        /// <summary>
        /// Euclidean distance; comparing squared distances would avoid the square root.
        /// </summary>
        public static float Distance(Vector2 vPos1, Vector2 vPos2)
        {
            //Pythagoras anyone?
            float xx = vPos1.X - vPos2.X;
            float yy = vPos1.Y - vPos2.Y;

            return (float)Math.Sqrt(xx * xx + yy * yy);
        }
        
  
        public static void SetState(Scene State)
        {
            gCurrentState = State;
        }

        public static void DoLoad()
        {
            //Make sure were not in a trial mode
            if (Guide.IsTrialMode == false)
            {

                //Make sure the device is connected and not async
                if (gStorageDevice != null && gStorageDevice.IsConnected == true && Async.IsCompleted == true)
                {
                    //Open a storage container.
                    IAsyncResult result = gStorageDevice.BeginOpenContainer(gSaveFile, null, null);

                    //Wait for the WaitHandle to become signaled.
                    result.AsyncWaitHandle.WaitOne();

                    StorageContainer container = gStorageDevice.EndOpenContainer(result);

                    //Close the wait handle.
                    result.AsyncWaitHandle.Close();

                    
                    if (container.FileExists(gSaveFileName) == false)
                    {
                        gLevelsUnlocked = 1;
                        container.Dispose();
                    }
                    else
                    {
                        if (gStorageDevice != null && gStorageDevice.IsConnected == true)
                        {
                            // Open a file.
                            Stream fileStream = container.OpenFile(gSaveFileName, FileMode.Open);



                            // Read the data from the file.
                            SaveData theData = new SaveData();
                            XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
                            if (gStorageDevice != null && gStorageDevice.IsConnected == true)
                            {
                                // If the device disconnects between the checks, theData stays
                                // default, and the defaults below then fill it in.
                                try
                                {
                                    theData = (SaveData)serializer.Deserialize(fileStream);
                                }
                                catch
                                {
                                    // A file that can't be read still lets go of the file and
                                    // the container before the error goes on to the caller.
                                    fileStream.Close();
                                    container.Dispose();
                                    throw;
                                }
                            }
                            #region Error Checking for Values (usually for new files that are just created
                            //Make sure there are names (If not, set all names to unknown)
                            if (theData.gNames == null)
                            {
                                // Ten high-score slots, matching the ten scores below.
                                theData.gNames = new string[10];
                                for (int i = 0; i < 10; i++)
                                {
                                    theData.gNames[i] = "Unknown";
                                }
                                theData.gNames[0] = "Player77";
                            }

                           

                            //Same for score
                            if (theData.gScore == null)
                            {
                                theData.gScore = new int[10];
                                for (int i = 0; i < 10; i++)
                                {
                                    theData.gScore[i] = 0;
                                }
                                theData.gScore[0] = 27;
                            }
                            #endregion

                            gSaveData = theData;

                            //Set the starting zombies type (i know this is evil, it was a quick fix ont he skin selection)
                            gEnemyType = theData.gCurrentSkin;
                            //Check that it's set up to unlock at least 1 level
                            if (theData.gLevelsUnlocked == 0)
                            {
                                theData.gLevelsUnlocked = theData.gLevelsUnlocked + 1;
                            }
                            gLevelsUnlocked = theData.gLevelsUnlocked;

                            // Close the file.
                            fileStream.Close();
                        }

                        // Dispose the container, to commit the change.
                        container.Dispose();
                    }

                }
            }
        }


        public static void DoSave()
        {
            //Make sure were not in trial mode
            if (Guide.IsTrialMode == false)
            {


                //Check that score actually should be written
                if (gSaveData.gLevelsUnlocked <= gLevelsUnlocked)
                {




                    //Check if it's connected
                    if (gStorageDevice != null && gStorageDevice.IsConnected == true)
                    {

                                    //Open a storage container.
                Async= gStorageDevice.BeginOpenContainer(gSaveFile, null, null);

                        //Wait for the WaitHandle to become signaled.
                Async.AsyncWaitHandle.WaitOne();

                StorageContainer container = gStorageDevice.EndOpenContainer(Async);

                        //Close the wait handle.
                Async.AsyncWaitHandle.Close();


                          
                        if (container.FileExists(gSaveFileName) == true)
                        {
                            // Deleted before creating, so the new XML is not written over the end
                            // of an older, longer file.
                            container.DeleteFile(gSaveFileName);
                        }

                        // Create the file.
                        if (gStorageDevice.IsConnected == true)
                        {
                            Stream stream = container.CreateFile(gSaveFileName);

                            //Get mutable copy of the data
                            gSaveData.gLevelsUnlocked = gLevelsUnlocked;
                            gSaveData.gCurrentSkin = gEnemyType;



                            // Convert the object to XML data and put it in the stream.
                            XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
                            try
                            {
                                serializer.Serialize(stream, gSaveData);
                            }
                            catch
                            {
                                // A failed write still lets go of the file and the container.
                                stream.Close();
                                container.Dispose();
                                throw;
                            }

                            // Close the file.
                            stream.Close();
                        }

                        // Dispose the container, to commit the change.
                        container.Dispose();
                    }
                }
            }
        }
    }



}
