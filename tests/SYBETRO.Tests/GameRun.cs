using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SYBETRO.Tests
{
    /// <summary>
    /// Plays a test's script in the game, run in the test process as Program.Main runs it. One
    /// game serves every test (a second game in one process crashes in the GL driver): each
    /// script starts, as the game does, on the background and the main menu, with a fresh save in
    /// its own folder and pad one connected through the stand-in gamepad. A script yields an int
    /// to wait that many frames, a Func&lt;bool&gt; to wait until it holds, or a run of steps to
    /// play in its place; it runs from the game's own Update, after the screens have updated.
    /// </summary>
    sealed class GameRun
    {
        const int FrameLimit = 60 * 240;

        static Game1 game;
        static Runner runner;
        static Exception gameFailure;

        readonly Stack<IEnumerator<object>> script = new Stack<IEnumerator<object>>();
        int waitFrames;
        Func<bool> waitUntil;
        int waitLimit;
        Exception failure;
        readonly ManualResetEventSlim done = new ManualResetEventSlim();

        public ScreenManager Manager;
        public int Frame;
        public bool ScriptDone;
        public bool ExitedByGame;

        public Game1 Game1
        {
            get { return game; }
        }

        /// <summary>
        /// Plays a script, starting the game first if this is the first one.
        /// </summary>
        public static GameRun Play(Func<GameRun, IEnumerable<object>> steps, string saveFolder = null)
        {
            if (game == null)
                StartGame();
            if (gameFailure != null)
                throw new InvalidOperationException("The game has stopped.", gameFailure);

            GameRun run = new GameRun();
            run.script.Push(steps(run).GetEnumerator());
            run.SaveFolder = saveFolder ?? NewSaveFolder();
            runner.Next = run;

            if (!run.done.Wait(TimeSpan.FromMinutes(5)))
                throw new TimeoutException("The game did not finish the script.");
            if (gameFailure != null)
                ExceptionDispatchInfo.Capture(gameFailure).Throw();
            if (run.failure != null)
                ExceptionDispatchInfo.Capture(run.failure).Throw();
            return run;
        }

        public string SaveFolder;

        /// <summary>
        /// A new, empty folder for the save data.
        /// </summary>
        public static string NewSaveFolder()
        {
            return Path.Combine(Path.GetTempPath(), "sybetro-tests", Guid.NewGuid().ToString("N"));
        }

        static void StartGame()
        {
            ManualResetEventSlim started = new ManualResetEventSlim();
            Thread thread = new Thread(() =>
            {
                try
                {
                    game = new Game1();
                    runner = new Runner(game);
                    game.Components.Add(runner);
                    game.Exiting += (sender, e) => e.Cancel = runner.ExitRequested();
                    started.Set();
                    game.Run();
                }
                catch (Exception e)
                {
                    gameFailure = e;
                    if (runner != null && runner.Current != null)
                        runner.Current.done.Set();
                }
                started.Set();
            });
            thread.IsBackground = true;
            thread.Start();
            started.Wait();
        }

        /// <summary>
        /// Starts this script the way the game starts.
        /// </summary>
        void Begin(ScreenManager manager)
        {
            Manager = manager;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
            SaveLoad.gameData = null;
            OptionsMenuScreen.levelIndex = -1;
            OptionsMenuScreen.viewtutorial = true;
            CurrentPlayer.setPIndex(PlayerIndex.One);
            CurrentPlayer.setHIndex(PlayerIndex.Two);

            foreach (GameScreen screen in manager.GetScreens())
                manager.RemoveScreen(screen);
            manager.AddScreen(new BackgroundScreen(), null);
            manager.AddScreen(new MainMenuScreen(), null);

            for (int pad = 1; pad <= 4; pad++)
                StartupHook.Execute("disconnect " + pad);
            Pad("connect 1");
            waitUntil = Connected(PlayerIndex.One);
            waitLimit = 60 * 5;
        }

        /// <summary>
        /// Runs the script on; false once it has ended.
        /// </summary>
        bool Step()
        {
            Frame++;

            try
            {
                if (Frame > FrameLimit)
                    throw new TimeoutException("The script ran past " + FrameLimit + " frames.");

                if (waitUntil != null)
                {
                    if (!waitUntil())
                    {
                        if (--waitLimit < 0)
                            throw new TimeoutException("Waited too long at frame " + Frame + "; screens: " +
                                                       string.Join(", ", Screens.Select(s => s.GetType().Name + " " + s.ScreenState)));
                        return true;
                    }
                    waitUntil = null;
                }
                if (waitFrames > 0)
                {
                    waitFrames--;
                    return true;
                }

                // A step may yield a run of steps of its own, which is played in its place.
                while (!script.Peek().MoveNext())
                {
                    script.Pop();
                    if (script.Count == 0)
                    {
                        ScriptDone = true;
                        return false;
                    }
                }
                object current = script.Peek().Current;
                if (current is IEnumerable<object>)
                    script.Push(((IEnumerable<object>)current).GetEnumerator());
                else if (current is int)
                    waitFrames = (int)current;
                else
                {
                    waitUntil = (Func<bool>)current;
                    waitLimit = 60 * 20;
                }
                return true;
            }
            catch (Exception e)
            {
                failure = e;
                return false;
            }
        }

        /// <summary>
        /// Runs the scripts from the game's Update, one after another.
        /// </summary>
        sealed class Runner : DrawableGameComponent
        {
            public volatile GameRun Next;
            public GameRun Current;
            public int Draws;
            public Color[] Capture;

            public Runner(Game game) : base(game)
            {
                // Drawn last, so a capture holds the finished frame.
                DrawOrder = int.MaxValue;
            }

            public override void Draw(GameTime gameTime)
            {
                Draws++;
                if (Capture != null && Capture.Length == 0)
                {
                    PresentationParameters pp = GraphicsDevice.PresentationParameters;
                    Color[] pixels = new Color[pp.BackBufferWidth * pp.BackBufferHeight];
                    GraphicsDevice.GetBackBufferData(pixels);
                    Capture = pixels;
                }
            }

            /// <summary>
            /// A script that makes the game exit ends there; the game itself stays for the next.
            /// </summary>
            public bool ExitRequested()
            {
                if (Current == null)
                    return false;
                Current.ExitedByGame = true;
                Finish();
                return true;
            }

            public override void Update(GameTime gameTime)
            {
                if (Current == null && Next != null)
                {
                    Current = Next;
                    Next = null;
                    Current.Begin(Game.Components.OfType<ScreenManager>().Single());
                }
                if (Current != null && !Current.Step())
                    Finish();
            }

            void Finish()
            {
                GameRun run = Current;
                Current = null;
                run.done.Set();
            }
        }

        #region Script helpers

        /// <summary>
        /// Runs a stand-in gamepad command, such as "pad 1 A=1".
        /// </summary>
        public void Pad(string command)
        {
            Assert.True(StartupHook.Execute(command), command);
        }

        /// <summary>
        /// Presses and releases controls of a pad, each held long enough to be seen.
        /// </summary>
        public IEnumerable<object> Press(string controls, int pad = 1)
        {
            Pad("pad " + pad + " " + controls.Replace(" ", "=1 ") + "=1");
            yield return Drawn(2);
            Pad("pad " + pad + " " + controls.Replace(" ", "=0 ") + "=0");
            yield return Drawn(2);
        }

        /// <summary>
        /// Waits until the game sees a pad connected.
        /// </summary>
        public Func<bool> Connected(PlayerIndex player)
        {
            return () => GamePad.GetState(player).IsConnected;
        }

        /// <summary>
        /// Chooses Play on the main menu and waits for the level select.
        /// </summary>
        public IEnumerable<object> OpenLevelSelect()
        {
            yield return Shown<MainMenuScreen>();
            yield return Press("A");
            yield return Shown<ChooseLevel>();
        }

        /// <summary>
        /// Selects the highlighted Quit entry, accepts the box that asks to confirm, and waits
        /// for the main menu.
        /// </summary>
        public IEnumerable<object> Quit()
        {
            yield return Press("A");
            yield return Shown<MessageBoxScreen>();
            yield return Press("A");
            yield return Shown<MainMenuScreen>();
        }

        /// <summary>
        /// Waits until count more frames have been drawn. The pads are read once a drawn frame,
        /// and a slow frame may run several updates, so a press is held across two draws.
        /// </summary>
        public Func<bool> Drawn(int count)
        {
            int target = runner.Draws + count;
            return () => runner.Draws >= target;
        }

        /// <summary>
        /// Grabs the next finished frame; Pixels then holds it.
        /// </summary>
        public IEnumerable<object> CaptureFrame()
        {
            runner.Capture = new Color[0];
            yield return (Func<bool>)(() => runner.Capture.Length > 0);
            Pixels = runner.Capture;
            runner.Capture = null;
        }

        public Color[] Pixels;

        /// <summary>
        /// How many pixels of the last captured frame inside an area are brighter than half.
        /// </summary>
        public int BrightPixels(Rectangle area)
        {
            int width = Game1.GraphicsDevice.PresentationParameters.BackBufferWidth;
            int count = 0;
            area = Rectangle.Intersect(area, new Rectangle(0, 0, width, Pixels.Length / width));
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                    if (Pixels[y * width + x].R > 128)
                        count++;
            return count;
        }

        public GameScreen[] Screens
        {
            get { return Manager.GetScreens(); }
        }

        /// <summary>
        /// The topmost screen that is not on its way out.
        /// </summary>
        public GameScreen Top
        {
            get { return Screens.LastOrDefault(s => !s.IsExiting); }
        }

        /// <summary>
        /// Waits until a screen of type T is the top screen and has finished coming on.
        /// </summary>
        public Func<bool> Shown<T>() where T : GameScreen
        {
            return () => Top is T && Top.ScreenState == ScreenState.Active;
        }

        public T Screen<T>() where T : GameScreen
        {
            return Screens.OfType<T>().Single();
        }

        /// <summary>
        /// The level being played, if any.
        /// </summary>
        public Puzzle Puzzle
        {
            get { return Screens.OfType<Puzzle>().SingleOrDefault(); }
        }

        /// <summary>
        /// Opens a level as the level select does, and waits until the ship can move.
        /// </summary>
        public IEnumerable<object> OpenLevel(int index)
        {
            OptionsMenuScreen.levelIndex = index - 1;
            LoadingScreen.Load(Manager, true, null, new Puzzle());
            yield return Shown<Puzzle>();
            yield return PlayerCanMove();
        }

        /// <summary>
        /// The ship takes no input until the level clock reaches one second.
        /// </summary>
        public Func<bool> PlayerCanMove()
        {
            return () => Field<HUD>(Puzzle, "Hud").TimeTaken.TotalSeconds >= 1.1;
        }

        /// <summary>
        /// Loads a level written out here into the running Puzzle at once, as LoadNextLevel does
        /// once it has found a level file; the step returned waits until the ship can move.
        /// </summary>
        public Func<bool> LoadLevel(int index, params string[] rows)
        {
            string path = Path.Combine(SaveFolder, "level.txt");
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllLines(path, rows);

            Puzzle puzzle = Puzzle;
            Level level = new Level(Field<Microsoft.Xna.Framework.Content.ContentManager>(puzzle, "content"), path, puzzle);
            SetField(puzzle, "levelIndex", index);
            SetField(puzzle, "level", level);
            Call(puzzle, "LoadTiles", path);
            level.levelnumber = index;
            return PlayerCanMove();
        }

        #endregion

        /// <summary>
        /// Calls a private method of one of the game's objects.
        /// </summary>
        public static object Call(object target, string name, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Reads a private field of one of the game's objects.
        /// </summary>
        public static T Field<T>(object target, string name)
        {
            return (T)FindField(target.GetType(), name).GetValue(target);
        }

        public static void SetField(object target, string name, object value)
        {
            FindField(target.GetType(), name).SetValue(target, value);
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(name);
        }
    }
}
