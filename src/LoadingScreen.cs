#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Media;
using System.Threading;
#endregion

namespace SYBETRO
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    class LoadingScreen : GameScreen
    {

        #region Fields
        /// <summary>
        /// This only decides whether the loading message is drawn. It has no effect on when or how
        /// the load runs.
        /// </summary>
        bool loadingIsSlow;
        /// <summary>
        /// Set in Draw and read in Update, so the load starts only after a frame has been drawn
        /// without the old screens.
        /// </summary>
        bool otherScreensAreGone;

        /// <summary>
        /// Entries may be null; null entries are skipped when the screens are added.
        /// </summary>
        GameScreen[] screensToLoad;

        Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;

        GraphicsDevice graphicsDevice;
        NetworkSession networkSession;


        GameTime loadStartTime = null;


        // How long have we been waiting for the loading thread to start?
        TimeSpan loadAnimationTimer = new TimeSpan(0, 0, 0, 0, 200);

        ContentManager content;
        SpriteFont gameFont;
        SpriteBatch spriteBatch;
        Texture2D Pad;
        #endregion
        #region Load and Unload Content
        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MainMenuScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            // This screen owns a private ContentManager, so UnloadContent releases only what was
            // loaded through it.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            gameFont = content.Load<SpriteFont>(@"Game\Font\tutorial");

            spriteBatch = ScreenManager.SpriteBatch;

            Pad = content.Load<Texture2D>(@"Menu\Controller");

        }

        /// <summary>
        /// Unloads graphics content for this screen.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        /// <summary>
        /// Controller Help Text Position
        /// </summary>
        private Vector2 ControllerTextPos1 = new Vector2(350, 300);
        private Vector2 ControllerTextPos2 = new Vector2(350, 200);
        private Vector2 ControllerTextPos3 = new Vector2(350, 400);
        private Vector2 ControllerTextPos4 = new Vector2(350, 50);
        private Vector2 ControllerTextPos5 = new Vector2(350, 100);

        /// <summary>
        /// Puzzle text information
        /// </summary>
        private Vector2 PuzzlePosition = new Vector2(370, 450);//puzlle name and text position
        private SpriteFont PuzzleFont;// used font
        private string PuzzleName = "";//puzzle name

        /// <summary>
        /// Resource strings are read once, when the screen is constructed, using the Culture set at
        /// that moment.
        /// </summary>
        private string ControllerText1 = Controller.SuperSonar;
        private string ControllerText2 = Controller.Sonar;
        private string ControllerText3 = Controller.ColourSonar;
        private string ControllerText4 = Controller.Move;
        private string ControllerText5 = Controller.Pause;

        #region loading screen management

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow, GameScreen[] screensToLoad)
        {

            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                // Every current screen, popups included, is told to exit. The load waits until
                // they have all finished transitioning off.
                screen.ExitScreen();
            }


            // Create and activate the loading screen.
            {
                LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                                loadingIsSlow,
                                                                screensToLoad);
                screenManager.AddScreen(loadingScreen, CurrentPlayer.getPIndex());
            }
        }

        #endregion
        #region Draw and Update

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // The screen removes itself before adding the targets, so they are the only
                // screens once added.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, CurrentPlayer.getPIndex());
                    }
                }
                // The load may take a long time. Resetting the elapsed time stops the next Update
                // from treating that time as one long frame.
                ScreenManager.Game.ResetElapsedTime();

            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                // A count of one means only this loading screen is left on the stack.
                otherScreensAreGone = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;

                string message = MenuStrings.Menu.Loading;

                // Center the text in the viewport.
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                // Centering uses the message without dots, so the dots grow to the right and the
                // word does not shift.
                Vector2 textPosition = (viewportSize - textSize) / 2;

                Color color = new Color(255, 255, 255, (int)TransitionAlpha);

                // The timer starts at 200 ms, so the first frame already shows one dot.
                loadAnimationTimer += gameTime.ElapsedGameTime;

                // Adds five dots per second and cycles through 0 to 9. At 1.4 s there are 7 dots;
                // at 2.0 s, 10 % 10 gives 0.
                int count = (int)(loadAnimationTimer.TotalSeconds * 5) % 10;
                message += new string('.', count);


                spriteBatch.Begin(blendState: BlendState.NonPremultiplied);
                spriteBatch.DrawString(font, message, textPosition, color);
                spriteBatch.End();
            }
        }

        #endregion
    }
}
