using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using norviNix.Stubs;
using norviNix;
using Buttons = Microsoft.Xna.Framework.Input.Buttons;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    /// <summary>
    /// Runs Game1 the way Program does, with the gamepad stand-in, on SDL's offscreen driver and
    /// OpenAL's silent output, and steps a test script after every frame. A script yields a number
    /// of frames to wait, or another script to run first.
    /// </summary>
    static class GameHarness
    {
        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        static GameHarness()
        {
            setenv("SDL_VIDEODRIVER", "offscreen", 1);
            setenv("ALSOFT_DRIVERS", "null", 1);
            // SDL unloads the GL library when a game ends, while MonoGame keeps the entry points
            // it took from it: held here, the next game in this process finds them still valid.
            NativeLibrary.Load("libGL.so.1");
            StorageDevice.RootFolder = Path.Combine(Path.GetTempPath(), "norviNix-tests-" + Environment.ProcessId);
        }

        public static Game1 Current { get; private set; }

        /// <summary>Runs the script in a new game; fails when it throws or does not finish.</summary>
        public static void Play(Func<IEnumerable> script)
        {
            Assert.True(Run(script), "the game closed before the script finished");
        }

        /// <summary>Runs the scripts one game each with the game paid, from an empty storage folder.</summary>
        public static void PlayPaid(params Func<IEnumerable>[] scripts)
        {
            if (Directory.Exists(StorageDevice.RootFolder))
            {
                Directory.Delete(StorageDevice.RootFolder, true);
            }
            Guide.IsTrialMode = false;
            try
            {
                foreach (Func<IEnumerable> script in scripts)
                {
                    Play(script);
                }
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        /// <summary>Runs the script in a new game; tells whether it finished before the game closed.</summary>
        public static bool Run(Func<IEnumerable> script)
        {
            using (Game1 game = new Game1())
            {
                ResetGlobe();
                VirtualGamePads.ReleaseAll();
                // One update a tick: a game running behind would catch up with several updates
                // between two reads of SDL's events, and a tap held for a few of them goes unseen.
                game.MaxElapsedTime = game.TargetElapsedTime;
                game.Components.Add(new VirtualGamePads(game));
                ScriptRunner runner = new ScriptRunner(game, script());
                game.Components.Add(runner);
                Current = game;
                game.Run();
                if (runner.Failure != null)
                {
                    ExceptionDispatchInfo.Capture(runner.Failure).Throw();
                }
                return runner.Finished;
            }
        }

        static Dictionary<FieldInfo, object> globeAtStart;

        /// <summary>
        /// Globe's statics outlive a game, and some hold the ended game's content: each game
        /// starts from their first values, with new objects of the game's own classes.
        /// </summary>
        static void ResetGlobe()
        {
            FieldInfo[] fields = typeof(Globe).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsLiteral).ToArray();
            if (globeAtStart == null)
            {
                RuntimeHelpers.RunClassConstructor(typeof(Globe).TypeHandle);
                globeAtStart = fields.ToDictionary(f => f, f => f.GetValue(null));
            }
            foreach (FieldInfo field in fields)
            {
                object value = globeAtStart[field];
                if (value is Array array)
                {
                    value = array.Clone();
                }
                else if (value != null && field.FieldType.Assembly == typeof(Globe).Assembly && !field.FieldType.IsValueType)
                {
                    value = Activator.CreateInstance(field.FieldType);
                }
                field.SetValue(null, value);
            }
        }

        sealed class ScriptRunner : GameComponent
        {
            const int MaxFrames = 60 * 90;
            readonly Stack<IEnumerator> scripts = new Stack<IEnumerator>();
            int wait = 2, frames;
            public Exception Failure;
            public bool Finished;

            public ScriptRunner(Game game, IEnumerable script) : base(game)
            {
                scripts.Push(script.GetEnumerator());
            }

            public override void Update(GameTime gameTime)
            {
                try
                {
                    if (++frames > MaxFrames)
                    {
                        throw new TimeoutException("the script ran too long");
                    }
                    while (wait <= 0)
                    {
                        IEnumerator script = scripts.Peek();
                        if (!script.MoveNext())
                        {
                            scripts.Pop();
                            if (scripts.Count == 0)
                            {
                                Finished = true;
                                Game.Exit();
                                return;
                            }
                        }
                        else if (script.Current is int n)
                        {
                            wait = n;
                        }
                        else
                        {
                            scripts.Push(((IEnumerable)script.Current).GetEnumerator());
                        }
                    }
                    wait--;
                }
                catch (Exception ex)
                {
                    Failure = ex;
                    Game.Exit();
                }
            }
        }

        // Scripts shared by the tests.

        public static IEnumerable Tap(PlayerIndex pad, Buttons button)
        {
            VirtualGamePads.Hold(pad, button);
            yield return 4;
            VirtualGamePads.Release(pad, button);
            yield return 4;
        }

        /// <summary>Start on the pad, once the game takes joins (0.4 s after the last).</summary>
        public static IEnumerable Join(PlayerIndex pad)
        {
            yield return 30;
            yield return Tap(pad, Buttons.Start);
        }

        public static IEnumerable WaitFor(Func<bool> condition, string what, int maxFrames = 300)
        {
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < maxFrames, "waited in vain for " + what);
                yield return 1;
            }
        }

        public static IEnumerable WaitForScene(Globe.Scene scene)
        {
            return WaitFor(() => Globe.gCurrentState == scene, "the scene " + scene);
        }

        /// <summary>Moves the menu's selection to the entry with the D-pad and presses A.</summary>
        public static IEnumerable Choose(Menu menu, string entry)
        {
            int target = Entries(menu).IndexOf(entry);
            Assert.True(target >= 0, entry + " is not in the menu");
            while (Selected(menu) != target)
            {
                yield return Tap(PlayerIndex.One, Selected(menu) < target ? Buttons.DPadDown : Buttons.DPadUp);
            }
            yield return Tap(PlayerIndex.One, Buttons.A);
        }

        /// <summary>Holds the pad's stick for as many frames as the cursor needs for one cell.</summary>
        public static IEnumerable Step(PlayerIndex pad, Vector2 direction)
        {
            VirtualGamePads.SetLeftStick(pad, direction);
            yield return 17;
            VirtualGamePads.SetLeftStick(pad, Vector2.Zero);
            yield return 4;
        }

        /// <summary>Joins the pads from One on and plays the level from the level select.</summary>
        public static IEnumerable StartLevel(int level, int pads = 1)
        {
            for (PlayerIndex pad = PlayerIndex.One; (int)pad < pads; pad++)
            {
                yield return Join(pad);
            }
            yield return Choose(MainMenu, "Start");
            yield return WaitForScene(Globe.Scene.LevelSelect);
            yield return Choose(Field<Menu>(Current, "iLevelSelect"), level.ToString());
            yield return WaitForScene(Globe.Scene.MainGame);
            yield return 2;
        }

        /// <summary>Empties every tree, as harvesting does.</summary>
        public static void HarvestAllTrees()
        {
            foreach (KeyItem tree in Entities<KeyItem>())
            {
                SetField(tree, "m_ResourceCount", 0);
            }
        }

        /// <summary>The position of the cell (x, y).</summary>
        public static Vector2 Cell(int x, int y)
        {
            return new Vector2(x * Globe.gGridSize, y * Globe.gGridSize);
        }

        /// <summary>The live entities of a kind.</summary>
        public static List<T> Entities<T>() where T : CEntity
        {
            return Field<Dictionary<int, CEntity>>(Globe.gEntMan, "m_Entitys").Values.OfType<T>().ToList();
        }

        /// <summary>The grid node of the cell (x, y).</summary>
        public static CNode Node(int x, int y)
        {
            return (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[x + y * Globe.gMapSize]);
        }

        public static Menu MainMenu { get { return Field<Menu>(Current, "iMainMenu"); } }

        public static List<string> Entries(Menu menu)
        {
            return Field<Dictionary<int, string>>(menu, "m_Nav").OrderBy(e => e.Key).Select(e => e.Value).ToList();
        }

        public static int Selected(Menu menu)
        {
            return Field<int>(menu, "m_Selected");
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(owner, value);
        }
    }
}
