/*
 * Shows an 80-level selection grid that the player moves through with the left thumbstick, loading
 * a puzzle when A is pressed on an unlocked level and going back to the main menu on B. The
 * constructor asks SaveLoad to load, and LoadContent then lays out the windows and copies each
 * level's completion time and unlock state from SaveLoad.gameData. Each Update gets a camera
 * offset from the cursor position, marks the window under the cursor as selected, and handles
 * input. Draw applies that offset as a translation, so the HUD and background are repositioned
 * every frame to stay fixed on screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SYBETRO
{
    class ChooseLevel : GameScreen
    {
        /// <summary>
        /// Must match the hard-coded 79 and 75 in Update and UpdateCursorPos, which assume 80
        /// windows in rows of five.
        /// </summary>
        private const int MAX_WINDOWS = 80;
        /// <summary>
        /// Divides the viewport width into six slots, and windows take slots one to five, for
        /// example 1280 / 6 = 213, giving columns at 213, 426, 639, 852 and 1065.
        /// </summary>
        private const int SPACING = 6;

        ContentManager content;
        
        Viewport viewport;
        Rectangle fullscreen;
        SpriteBatch spriteBatch;

        GamePadState gamePadState;
        GamePadState previousState;
        GamePadState initalState;
        Texture2D backgroundTexture;
        Vector2 position;

        Texture2D HUDTexture;
        Vector2 HUDPosition;

        Texture2D[] ButtonTexture;
        Vector2 ButtonPos;
        Vector2 ButtonOrigin;

        SpriteFont font;
        SpriteFont header;
        float headerLength;
        float headerCenter;
        Vector2 fontLocation;
        Vector2 originalCamPos;

        LevelWindows[] levelWindows;

        Vector2 cursorPos;

        int currentIndex;
        int previousIndex;
		
		/// <summary>
		/// Cleared after any cursor move or screen load, and set again by Update once more than 200
		/// ms have built up in moveTime, so a held stick steps about five times a second.
		/// </summary>
		bool canMove;
		System.TimeSpan moveTime;

        Vector2 cameraPositionAxis;
        Camera camera;

        public ChooseLevel()
        {
            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);

            currentIndex = 0;
            previousIndex = currentIndex;
            gamePadState = GamePad.GetState(CurrentPlayer.getPIndex());
            position = new Vector2(0, 0);
			canMove = true;
			moveTime = TimeSpan.FromMilliseconds(0);

            levelWindows = new LevelWindows[MAX_WINDOWS];
            camera = new Camera();

            originalCamPos = new Vector2(0, cameraPositionAxis.Y);
            ButtonTexture = new Texture2D[2];

            SaveLoad.LoadRequest();
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            spriteBatch = ScreenManager.SpriteBatch;

            viewport = ScreenManager.GraphicsDevice.Viewport;
            fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            backgroundTexture = content.Load<Texture2D>("Menu\\background");
            HUDTexture = content.Load<Texture2D>("Game\\HUD\\HUDBackground");
            HUDPosition = new Vector2(0, fullscreen.Height - (HUDTexture.Height * 1.5f));
            font = content.Load<SpriteFont>("Game\\HUD\\HUDfont");
            header = content.Load<SpriteFont>("Menu\\Headerfont");
            headerLength = header.MeasureString(SYBETRO.MenuStrings.Menu.LevelSelect).X * .5f;
            headerCenter = (viewport.Width * .5f);

            ButtonTexture[0] = content.Load<Texture2D>("Menu\\ButtonA");
            ButtonTexture[1] = content.Load<Texture2D>("Menu\\ButtonB");
            // Centre of the A texture, also used for the B button, so both are drawn centred on
            // ButtonPos.
            ButtonOrigin = new Vector2(ButtonTexture[0].Width / 2, ButtonTexture[0].Height / 2);

            // multPos runs 1 to 5 and then wraps, starting a new row 150 pixels lower, so 80
            // windows make 16 rows with the last at y = 2400.
            int multPos = 1;
            int height = 150;

            for (int i = 0; i < MAX_WINDOWS; i++)
            {
                levelWindows[i] = new LevelWindows(content, viewport.Width);
                levelWindows[i].Position = new Vector2((viewport.Width / SPACING) * multPos, height);

                if (multPos < 5)
                {
                    multPos++;
                }
                else
                {
                    multPos = 1;
                    height += 150;
                }
            }

            for (int i = 0; i < MAX_WINDOWS; i++)
            {
                levelWindows[i].timeComplete = SaveLoad.gameData.GetCompletionTime(i);
            }
            
            // cursorPos always holds the exact Position of some window, because Update picks the
            // selected window by equality with it.
            cursorPos = levelWindows[currentIndex].Position;

            // Only the first levelIndex windows are unlocked, so a levelIndex of 0 leaves every
            // level locked.
            for (int i = 0; i < SaveLoad.gameData.levelIndex; i++)
            {
                levelWindows[i].unlocked = true;
            }
            
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            // The returned offset is both the drawing translation and the background position, and
            // the last window's Y is passed in as a limit.
            cameraPositionAxis = camera.MenuUpdate(spriteBatch.GraphicsDevice.Viewport, ref cameraPositionAxis, levelWindows[79].Position.Y, ref cursorPos);
            position = cameraPositionAxis;
            float newDis = originalCamPos.Y - cameraPositionAxis.Y;
            // Moving the HUD by the camera's change from originalCamPos keeps the bar at the same
            // screen height while the grid scrolls.
            HUDPosition = new Vector2(0, fullscreen.Height - (HUDTexture.Height * 1.5f) - newDis);

            gamePadState = GamePad.GetState(CurrentPlayer.getPIndex());

            for (int i = 0; i < MAX_WINDOWS; i++)
            {
                // Window positions are all distinct, so at most one window is marked selected.
                if (cursorPos == levelWindows[i].Position)
                    levelWindows[i].Selected = true;
                else
                    levelWindows[i].Selected = false;

                levelWindows[i].Update();
            }
			
			if (canMove == true)
            {
                UpdateCursorPos();
            }
            else
            {
                moveTime += gameTime.ElapsedGameTime;
				
                if (moveTime > TimeSpan.FromMilliseconds(200))
				{
					canMove = true;
					moveTime = TimeSpan.FromMilliseconds(0);
				}
            }
			
			
            if (initalState.Buttons.A == ButtonState.Pressed || initalState.Buttons.Start == ButtonState.Pressed)
            {
				initalState = gamePadState;
            }

            // Comparing with previousState reacts only when A goes from released to pressed, so
            // holding A does not load twice.
            if (gamePadState.Buttons.A == ButtonState.Pressed
                && previousState.Buttons.A == ButtonState.Released)
            {
                if (levelWindows[currentIndex].unlocked == true)
                {
					// Stops cursor movement while the loading screen takes over.
					canMove = false;
                    OptionsMenuScreen.levelIndex = currentIndex-1;
                    LoadingScreen.Load(ScreenManager, true, null,
                       new Puzzle());
                }
            }
            else if (gamePadState.Buttons.B == ButtonState.Pressed)
            {
                if (previousState.Buttons.B == ButtonState.Released)
                {
					canMove = false;
                    LoadingScreen.Load(ScreenManager, false, null,
                       new BackgroundScreen(), new MainMenuScreen());
                }
            }
            previousState = gamePadState;
            base.Update(gameTime, otherScreenHasFocus, false);

        }

        public override void Draw(GameTime gameTime)
        {
            
            Matrix cameraTransformMatrix = Matrix.CreateTranslation(-cameraPositionAxis.X, -cameraPositionAxis.Y, 0);

            // BackToFront sorts by layer depth, so the background at 1 is under the HUD bar at
            // 0.1, which is under the text and buttons at 0.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, transformMatrix: cameraTransformMatrix);

            // Drawing at the camera position cancels the translation, keeping the background fixed
            // on screen, and alpha 100 under NonPremultiplied blending dims it.
            spriteBatch.Draw(backgroundTexture, position, null, new Color(255, 255, 255, 100), 0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 1f);

            DrawHUD(spriteBatch);

            for (int i = 0; i < MAX_WINDOWS; i++)
            {
                levelWindows[i].Draw(spriteBatch, i);
            }

            spriteBatch.End();
        }

        private void UpdateCursorPos()
        {
            if(canMove == true)
            {
				// Left wraps from index 0 to 79 and right from 79 to 0, stepping through rows in
				// reading order.
				if (gamePadState.ThumbSticks.Left.X < -0.5)
				{
					if(currentIndex > 0)
					{
						currentIndex -= 1;
					}
					else
					{
						currentIndex = 79;
					}
                    canMove = false;
				}
				else if (gamePadState.ThumbSticks.Left.X > 0.5)
				{
					if(currentIndex < 79)
					{
						currentIndex += 1;
					}
					else
					{
					    currentIndex = 0;
					}
                    canMove = false;
				}

				// Up and down move by one row of five and wrap to the same column, for example up
				// from 2 gives 77, and down from 77 gives 5 - (80 - 77) = 2.
				if (gamePadState.ThumbSticks.Left.Y > 0.5)
				{
					if(currentIndex > 4)
					{
						currentIndex -= 5;
					}
					else
					{
						currentIndex += 75;
					}
                    canMove = false;
				}
				else if (gamePadState.ThumbSticks.Left.Y < -0.5)
				{
					if(currentIndex < 75)
					{
						currentIndex += 5;
					}
					else
					{
						currentIndex = 5 - (MAX_WINDOWS - currentIndex);
					}
                    canMove = false;
				}

                // If the index leaves 0 to 79, it goes back to the last index and the cursor stays
                // put.
                if (currentIndex > -1 && currentIndex < MAX_WINDOWS)
                {
                    cursorPos = levelWindows[currentIndex].Position;
                }
                else
                {
                    currentIndex = previousIndex;
                }

                previousIndex = currentIndex;
            }
        }

        private void DrawHUD(SpriteBatch spriteBatch)
        {
            //Background
            spriteBatch.Draw(HUDTexture, HUDPosition, null, Color.White, 0, new Vector2(0, 0), new Vector2(fullscreen.Width, 1), SpriteEffects.None, .1f);

            //Button A
            fontLocation = new Vector2(HUDPosition.X + 80, HUDPosition.Y + 2);
            spriteBatch.DrawString(font, MenuStrings.Menu.Continue, fontLocation, Color.White, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.0f);
            // Each button icon sits 15 pixels left of its label and is lowered by half the icon
            // height, because it is drawn around its centre.
            ButtonPos = new Vector2(HUDPosition.X + 65, fontLocation.Y + ButtonOrigin.Y);
            spriteBatch.Draw(ButtonTexture[0], ButtonPos, null, Color.White, 0, ButtonOrigin, 1.0f, SpriteEffects.None, 0.0f);

            //Button B
            fontLocation = new Vector2(HUDPosition.X + 80, HUDPosition.Y + 27);
            spriteBatch.DrawString(font, MenuStrings.Menu.Back, fontLocation, Color.White, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.0f);
            ButtonPos = new Vector2(HUDPosition.X + 65, fontLocation.Y + ButtonOrigin.Y);
            spriteBatch.Draw(ButtonTexture[1], ButtonPos, null, Color.White, 0, ButtonOrigin, 1.0f, SpriteEffects.None, 0.0f);

           
            //Title
            fontLocation = new Vector2(headerCenter, ScreenManager.GraphicsDevice.Viewport.Height / 15);
            // headerLength is half the measured title width, so using it as the origin centres the
            // title on headerCenter.
            spriteBatch.DrawString(header, MenuStrings.Menu.LevelSelect, fontLocation, Color.White, 0, new Vector2(headerLength,0), 1.0f, SpriteEffects.None, 0.0f);  
        }
    }
}
