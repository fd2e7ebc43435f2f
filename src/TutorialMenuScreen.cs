/*
 * Full-screen tutorial slideshow driven directly by the current player's gamepad. The right
 * shoulder moves to the next of eight instruction pages, the left shoulder to the previous one,
 * and B loads the main menu with its background. Each button acts only on the frame it goes from
 * released to pressed, detected by comparing against previousState. LoadContent must run before
 * Update and Draw, since it creates the ContentManager, loads the first page and sets up the
 * bottom HUD strip with its button hints.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SYBETRO
{
    class TutorialMenuScreen : GameScreen
    {
        ContentManager content;
        SpriteFont gameFont;
        SpriteBatch spriteBatch;

        // Current tutorial page
        Texture2D tutorial;

        GamePadState gamePadState;
        GamePadState previousState;

        Viewport viewport;
        Rectangle fullscreen;

        // HUD attributes
        Texture2D HUDTexture;
        Vector2 HUDPosition;
        Texture2D ButtonTexture;
        Texture2D ButtonTexture2;
        Vector2 ButtonPos;
        Vector2 ButtonOrigin;
        Vector2 ButtonPos2;
        Vector2 ButtonOrigin2;
        SpriteFont font;
        string objString;
        Vector2 fontLocation;
        string objString2;
        Vector2 fontLocation2;

        /// <summary>
        /// Page number, kept within 1 to 8; pages load by appending it to the instruction asset
        /// path.
        /// </summary>
        int slideNumber = 1;

        public TutorialMenuScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // Created once and reused if LoadContent runs again; UnloadContent releases everything
            // it loaded, including every page visited.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            viewport = ScreenManager.GraphicsDevice.Viewport;
            fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            gameFont = content.Load<SpriteFont>(@"Game\Font\tutorial");
            tutorial = content.Load<Texture2D>(@"Menu\Instructions\instruction1");

            gamePadState = GamePad.GetState(CurrentPlayer.getPIndex());
            spriteBatch = ScreenManager.SpriteBatch;

            objString = "Back";
            HUDTexture = content.Load<Texture2D>(@"Game\HUD\HUDBackground");
            // Places the HUD 1.5 texture heights above the bottom edge; for example, a 720-pixel
            // viewport and a 40-pixel texture put it at y 660.
            HUDPosition = new Vector2(0, fullscreen.Height - HUDTexture.Height * 1.5f);

            objString2 = "Change Page";
            ButtonTexture2 = content.Load<Texture2D>(@"Menu\LBRBButton");
            ButtonOrigin2 = new Vector2(ButtonTexture2.Width / 2, ButtonTexture2.Height / 2);

            font = content.Load<SpriteFont>(@"Game\HUD\HUDfont");
            ButtonTexture = content.Load<Texture2D>(@"Menu\ButtonB");
            ButtonOrigin = new Vector2(ButtonTexture.Width / 2, ButtonTexture.Height / 2);
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            gamePadState = GamePad.GetState(CurrentPlayer.getPIndex());

            // B == Back to main menu
            if (gamePadState.Buttons.B == ButtonState.Pressed && previousState.Buttons.B == ButtonState.Released)
            {
                // previousState starts as the default state, where every button reads Released, so
                // B already held when the screen opens triggers on the first Update.
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
            }

            // RB == Next page
            if (gamePadState.Buttons.RightShoulder == ButtonState.Pressed)
            {
                // At page 8 further presses are ignored rather than wrapping. The content manager
                // caches assets by name, so returning to a page reuses the texture already loaded.
                if (previousState.Buttons.RightShoulder == ButtonState.Released && slideNumber < 8)
                {
                    slideNumber++;
                    tutorial = content.Load<Texture2D>(@"Menu\Instructions\instruction" + slideNumber.ToString());
                }
            }

            // LB == Previous page
            if (gamePadState.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                if (previousState.Buttons.LeftShoulder == ButtonState.Released && slideNumber > 1)
                {
                    slideNumber--;
                    tutorial = content.Load<Texture2D>(@"Menu\Instructions\instruction" + slideNumber.ToString());
                }
            }

            // Saved after all checks so the next frame can detect new presses.
            previousState = gamePadState;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport currentViewport = ScreenManager.GraphicsDevice.Viewport;
            // Reads the viewport each frame rather than using the one captured in LoadContent, and
            // stretches the page over it.
            Rectangle screenRectangle = new Rectangle(0, 0, currentViewport.Width, currentViewport.Height);

            // Deferred mode draws in call order, so the HUD drawn after the page appears on top
            // regardless of layer depth.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(tutorial, screenRectangle, new Color(255, 255, 255, 255));
            DrawHUD(spriteBatch);
            spriteBatch.End();

            base.Draw(gameTime);
        }

        private void DrawHUD(SpriteBatch spriteBatch)
        {
            // Scales the strip horizontally by the viewport width, so a texture one pixel wide
            // spans the whole screen.
            spriteBatch.Draw(HUDTexture, HUDPosition, null, Color.White, 0.0f,
                new Vector2(0, 0), new Vector2(fullscreen.Width, 1.0f), SpriteEffects.None, 0.1f);

            fontLocation = new Vector2(HUDPosition.X + 80, HUDPosition.Y + 27);
            spriteBatch.DrawString(font, objString, fontLocation, Color.White, 0.0f,
                new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.0f);

            // With the origin at the icon's centre, adding ButtonOrigin.Y lines the icon's top
            // edge up with the top of the text. The icon sits to the left of its label, at x 65
            // against 80.
            ButtonPos = new Vector2(HUDPosition.X + 65, fontLocation.Y + ButtonOrigin.Y);
            spriteBatch.Draw(ButtonTexture, ButtonPos, null, Color.White, 0.0f,
                ButtonOrigin, 1.0f, SpriteEffects.None, 0.0f);

            fontLocation2 = new Vector2(HUDPosition.X + 280, HUDPosition.Y + 27);
            spriteBatch.DrawString(font, objString2, fontLocation2, Color.White, 0.0f,
                new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.0f);

            // Same alignment for the shoulder-button icon, at x 200 with its label at 280.
            ButtonPos2 = new Vector2(HUDPosition.X + 200, fontLocation2.Y + ButtonOrigin2.Y);
            spriteBatch.Draw(ButtonTexture2, ButtonPos2, null, Color.White, 0.0f,
                ButtonOrigin2, 1.0f, SpriteEffects.None, 0.0f);
        }

        public override void HandleInput(InputState input)
        {
            // Only validates the argument; all tutorial input is read from the gamepad in Update.
            if (input == null)
                throw new ArgumentNullException("input");
        }
    }
}
