/*
 * Shows a controls reference screen with a faded background, a centred controller picture, five
 * labels placed around it, and a bottom bar showing that B goes back. LoadContent loads the fonts
 * and textures and fixes the HUD bar position from the viewport size at load time. Draw recomputes
 * the label positions from the current viewport on every frame. Update polls the current player's
 * gamepad and returns to the main menu on a fresh press of B. LoadContent must run before Draw,
 * because Draw and DrawHUD use its textures and HUDPosition.
 */
using System;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;

namespace SYBETRO
{
    class ControllerMenuScreen : GameScreen
    {
        private ContentManager content;
        private SpriteFont gameFont;
        private SpriteBatch spriteBatch;
        private GamePadState gamePadState;
        /// <summary>
        /// Holds the pad state from the previous Update, so B is acted on only on the frame it
        /// changes from released to pressed.
        /// </summary>
        private GamePadState previousState;
        private Texture2D Pad;
        private Texture2D backgroundTexture;
        private Vector2 ControllerTextPos1;
        private Vector2 ControllerTextPos2;
        private Vector2 ControllerTextPos3;
        private Vector2 ControllerTextPos4;
        private Vector2 ControllerTextPos5;
        private Vector2 ControllerTextPos6;
        /// <summary>
        /// Label texts are copied from Controller when the screen object is created.
        /// </summary>
        private string ControllerText1 = Controller.SuperSonar;
        private string ControllerText2 = Controller.Sonar;
        private string ControllerText3 = Controller.ColourSonar;
        private string ControllerText4 = Controller.Move;
        private string ControllerText5 = Controller.Pause;
        private string ControllerText6 = Controller.Back;
        private Viewport viewport;
        private Rectangle fullscreen;
        private Texture2D HUDTexture;
        private Vector2 HUDPosition;
        private Texture2D ButtonTexture;
        private Vector2 ButtonPos;
        private Vector2 ButtonOrigin;
        private SpriteFont font;
        string objString;
        private Texture2D bButton;
        private Vector2 fontLocation;

        public ControllerMenuScreen()
        {
            // Transition times handed to GameScreen: 1.5 seconds to come on and 0.5 seconds to go
            // off.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // An existing content manager is reused, and UnloadContent releases everything loaded
            // through it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            viewport = ScreenManager.GraphicsDevice.Viewport;
                // Cached once here, so the HUD bar keeps its load-time size even though Draw reads
                // the viewport again on every frame.
                fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
            gameFont = content.Load<SpriteFont>("Game\\Font\\tutorial");
            backgroundTexture = content.Load<Texture2D>("Menu\\background");
            gamePadState = GamePad.GetState(CurrentPlayer.getPIndex());
            spriteBatch = ScreenManager.SpriteBatch;
            Pad = content.Load<Texture2D>("Menu\\Controller");
            objString = "Back";
            HUDTexture = content.Load<Texture2D>("Game\\HUD\\HUDBackground");
                // The bar's top sits 1.5 texture heights above the bottom edge; for example, a
                // 720-pixel viewport and a 40-pixel texture give Y = 720 - 60 = 660.
                HUDPosition = new Vector2(0, fullscreen.Height - (HUDTexture.Height * 1.5f));
            font = content.Load<SpriteFont>("Game\\HUD\\HUDfont");
            ButtonTexture = content.Load<Texture2D>("Menu\\ButtonB");
                // Centre of the B button texture, found with integer division; for example, a
                // 33x33 texture gives (16, 16).
                ButtonOrigin = new Vector2((ButtonTexture.Width / 2), (ButtonTexture.Height / 2));

        }
        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            gamePadState = GamePad.GetState(CurrentPlayer.getPIndex());


            if (gamePadState.Buttons.B == ButtonState.Pressed)
            {
                if (previousState.Buttons.B == ButtonState.Released) // So that it doesn't loop whilst holding down key...
                {
                    // Replaces this screen with a background and the main menu through the loading
                    // screen, passing no player index.
                    LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());

                }
            }

            // This must be stored after the check; storing it before would compare the state with
            // itself, and the press would never be seen.
            previousState = gamePadState;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
               Viewport viewport =  ScreenManager.GraphicsDevice.Viewport;
                // Labels are placed as fractions of the viewport; for example, at 1280x720 the
                // first is at (320, 144) and the second at (1280 - 457.1, 144) = (822.9, 144).
                ControllerTextPos1 = new Vector2((viewport.Width / 4), (viewport.Height / 5));
                ControllerTextPos2 = new Vector2((viewport.Width - (viewport.Width / 2.8f)), (viewport.Height / 5));
                ControllerTextPos3 = new Vector2((viewport.Width - (viewport.Width / 5.4f)), ((viewport.Height - viewport.Height / 2.3f)));
                ControllerTextPos4 = new Vector2((viewport.Width / 8), (viewport.Height / 2));
                ControllerTextPos5 = new Vector2((viewport.Width - (viewport.Width / 5.5f)), (viewport.Height - (viewport.Height / 3)));
                
                 
               Rectangle fullScreen =  new Rectangle(0, 0, viewport.Width, viewport.Height);
               // NonPremultiplied blending makes the alpha of 100 below draw the background at
               // about 40% opacity.
               spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                spriteBatch.Draw(backgroundTexture, fullScreen, new Color(255, 255, 255,
                              100));
                // Uses the texture centre as origin, so the controller is centred on screen at 90%
                // size.
                spriteBatch.Draw(Pad, new Vector2((viewport.Width / 2), (viewport.Height / 2)), null, Color.White, 0, new Vector2(Pad.Width / 2, Pad.Height / 2), 0.9f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(gameFont, ControllerText1, ControllerTextPos1, Color.White, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
                spriteBatch.DrawString(gameFont, ControllerText2, ControllerTextPos2, Color.White, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
                spriteBatch.DrawString(gameFont, ControllerText3, ControllerTextPos3, Color.White, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
                spriteBatch.DrawString(gameFont, ControllerText4, ControllerTextPos4, Color.White, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
                spriteBatch.DrawString(gameFont, ControllerText5, ControllerTextPos5, Color.White, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
                // Called between Begin and End because it draws into the same batch.
                DrawHUD(spriteBatch);

               spriteBatch.End();

            // Allow the screen to perform drawing of it's own.
            base.Draw(gameTime);
        }

        /// <summary>
        /// The bar is drawn with an X scale equal to the viewport width in pixels, which multiplies
        /// the texture's own width. The label and the button are positioned from HUDPosition.
        /// </summary>
        private void DrawHUD(SpriteBatch spriteBatch)
        {
            // Draw Bar at the Bottom of the Screen where the HUD sits
            spriteBatch.Draw(HUDTexture, HUDPosition, null, Color.White, 0,
                new Vector2(0, 0), new Vector2(fullscreen.Width, 1), SpriteEffects.None, 0.1f);
            // the font location is now relative to the HUDPosition X and Y co-ords so everything stays together
            // an offset is added to make the items appear where we wish
                fontLocation = new Vector2(HUDPosition.X + 80, HUDPosition.Y + 27);
                spriteBatch.DrawString(font, objString, fontLocation, Color.White, 0,
                new Vector2(0, 0), 1.0f, SpriteEffects.None, 0);
                // Because the button is drawn around its centre, adding half its height puts its
                // top level with the text top, and X 65 puts its centre 15 pixels left of where
                // the text starts.
                ButtonPos = new Vector2(HUDPosition.X + 65, fontLocation.Y + ButtonOrigin.Y);
                spriteBatch.Draw(ButtonTexture, ButtonPos, null, Color.White, 0, ButtonOrigin, 1.0f, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Only checks the argument; the B button is handled in Update.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
        }
    }
}
