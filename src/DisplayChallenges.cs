/*
 * Shows a scrollable grid of twelve challenge windows and lets the player move a highlight among
 * them with the left thumbstick; each window gets a name, description and icon by its index and is
 * marked unlocked from saved game data. The constructor asks SaveLoad for a load before
 * LoadContent builds the windows and reads the unlocked flags. Each Update passes the cursor
 * position to the camera and moves the HUD to follow it. It then flags the window under the cursor
 * as selected, moves the cursor at most once per 200 ms cooldown, and returns to the main menu on
 * a fresh B press. Draw renders everything through the camera's translation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SYBETRO
{
    /// <summary>
    /// Challenges screen.
    /// </summary>
    class DisplayChallenges : GameScreen
    {
        #region Fields
        /// <summary>
        /// Grid size; the name, description and texture lookups and the wrap arithmetic in
        /// UpdateCursorPos all assume exactly twelve windows in rows of five.
        /// </summary>
        private const int MAX_WINDOWS = 12;
        /// <summary>
        /// Divides the viewport width into column steps; windows sit at steps 1 to 5.
        /// </summary>
        private const int SPACING = 6;
        ContentManager content;
        Viewport viewport;
        Rectangle fullscreen;
        SpriteBatch spriteBatch;
        Texture2D backgroundTexture;
        Vector2 position;
        ChallengeWin[] challengeWins;
        /// <summary>
        /// World position of the highlighted window; Update marks a window selected by exact
        /// equality with its Position.
        /// </summary>
        Vector2 cursorPos;
        int currentIndex;
        /// <summary>
        /// Last accepted index, restored if a move ever produces an index outside 0 to 11.
        /// </summary>
        int previousIndex;
        GamePadState gamePadState;
        GamePadState previousState;
        GamePadState initalState;
        Vector2 cameraPositionAxis;
        Camera camera;
        /// <summary>
        /// Cleared after any stick move and set again by Update once moveTime passes 200 ms, which
        /// stops a held stick from skipping a window every frame.
        /// </summary>
        Boolean canMove;
        TimeSpan moveTime;
        Texture2D HUDTexture;
		Vector2 HUDPosition;
        Texture2D ButtonTexture;
        Vector2 ButtonPos;
        Vector2 ButtonOrigin;
        SpriteFont font;
        string objString;
        Vector2 fontLocation;
        Vector2 originalCamPos;
        #endregion

        #region Initialization

        public DisplayChallenges()
        {
            TransitionOnTime = System.TimeSpan.FromSeconds(.5);
            TransitionOffTime = System.TimeSpan.FromSeconds(.5);

            currentIndex = 0;
            previousIndex = currentIndex;
			position = new Vector2(0, 0);
            canMove = true;
            moveTime = System.TimeSpan.FromMilliseconds(0);
            gamePadState = GamePad.GetState(CurrentPlayer.getPIndex());
            challengeWins = new ChallengeWin[MAX_WINDOWS];
            camera = new Camera();
            objString = "Back";
            // Requested here so that the save data is asked for before LoadContent reads
            // SaveLoad.gameData.unlocked.
            this.SaveLoad.LoadRequest();
        }
        /// <summary>
        /// Load graphics for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // Created only once, so a repeated LoadContent reuses the same manager.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            
            spriteBatch = ScreenManager.SpriteBatch;
            viewport = ScreenManager.GraphicsDevice.Viewport;
            fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
            backgroundTexture = content.Load<Texture2D>(@"Menu\background");
            HUDTexture = content.Load<Texture2D>(@"Game\HUD\HUDBackground");

            // Places the HUD one and a half texture heights above the bottom; for a 720-pixel
            // screen and a 60-pixel texture, 720 - 90 = 630.
            HUDPosition = new Vector2(0, fullscreen.Height - HUDTexture.Height * 1.5f);
            font = content.Load<SpriteFont>(@"Game\HUD\HUDfont");
            ButtonTexture = content.Load<Texture2D>(@"Menu\ButtonB");
            // Integer halves of the button size, used to centre the button on its position.
            ButtonOrigin = new Vector2(ButtonTexture.Width / 2, ButtonTexture.Height / 2);

            // Column step and row Y; five windows per row, rows 150 apart, so indices 0-4 sit at Y
            // 100, 5-9 at 250 and 10-11 at 400. With a 1280-wide viewport the step is 213, giving
            // X values 213, 426, 639, 852 and 1065.
            int xSpot = 1;
            int ySpot = 100;
            for (int i = 0; i < MAX_WINDOWS; i++)
            {
                // Every window gets this screen's content manager, so UnloadContent also frees the
                // textures loaded for them.
                challengeWins[i] = new ChallengeWin(content, viewport.Width);
                challengeWins[i].Position = new Vector2((viewport.Width / SPACING) * xSpot, ySpot);
                challengeWins[i].achievementName = getName(i);
                challengeWins[i].achievementDiscription = getDiscription(i);
                challengeWins[i].challengeTexture = content.Load<Texture2D>(getTexture(i));

                if (xSpot >= 5)
                {
                    xSpot = 1;
                    ySpot += 150;
                }
                else
                    xSpot++;
            }
            cursorPos = challengeWins[currentIndex].Position;
            // Precondition: SaveLoad.MaxUnlocked must not exceed MAX_WINDOWS, since it indexes
            // challengeWins directly.
            for (int i = 0; i < SaveLoad.MaxUnlocked; i++)
            {
                if (SaveLoad.gameData.unlocked[i])
                    challengeWins[i].unlocked = true;
            }
        }
        /// <summary>
        /// Unload graphics content used by the screen.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the challenges screen state.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The lowest window's Y (index 11, in the last row) is passed to the camera together
            // with the cursor; the returned vector becomes both the view translation and the
            // background position.
            cameraPositionAxis = camera.MenuUpdate(spriteBatch.GraphicsDevice.Viewport,
                                                   ref cameraPositionAxis, challengeWins[11].Position.Y, ref cursorPos);
			position.X = cameraPositionAxis.X;
			position.Y = cameraPositionAxis.Y;
			
			float yMove = originalCamPos.Y - cameraPositionAxis.Y;

			// The HUD's Y tracks the camera's Y, moving by the same amount: if the camera drops by
			// 150, yMove falls by 150 and the HUD moves 150 lower. Under the view translation the
			// HUD therefore keeps its place on screen.
			HUDPosition = new Vector2(0, fullscreen.Height - HUDTexture.Height * 1.5f - yMove);

            gamePadState = GamePad.GetState(CurrentPlayer.getPIndex());

            for (int i = 0; i < MAX_WINDOWS; i++)
            {
                // Window positions are all distinct, so at most one window is selected per frame.
                if (cursorPos == challengeWins[i].Position)
                    challengeWins[i].Selected = true;
                else
                    challengeWins[i].Selected = false;

                challengeWins[i].Update();
            }

            // Either moves the cursor now or counts down the cooldown; a move and the countdown
            // never happen in the same frame.
            if (canMove)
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
            // B is edge-triggered: it acts only on the frame it goes from released to pressed, so
            // holding it loads the menu once.
            if (gamePadState.Buttons.A == ButtonState.Pressed && previousState.Buttons.A == ButtonState.Released)
            {
            }
                //Moves to main screen
            else if (gamePadState.Buttons.B == ButtonState.Pressed)
            {
                if (previousState.Buttons.B == ButtonState.Released)
                    LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
            }


            // Must come after the button checks, which compare against last frame's state.
            previousState = gamePadState;
            
            // The base always receives false for the covered flag, whatever the caller passed.
            base.Update(gameTime, otherScreenHasFocus, false);
        }
        /// <summary>
        /// Maps a grid index to its challenge name; indices outside 0 to 11 give an empty string.
        /// </summary>
        public static String getName(int i)
        {
            if (i == 0)
                return ChallangeStrings.Challanges.AloneInDark;
            else if (i == 1)
                return ChallangeStrings.Challanges.LightUpLife;
            else if (i == 2)
                return ChallangeStrings.Challanges.KungFoo;
            else if (i == 3)
                return ChallangeStrings.Challanges.SybetroSplosion;
            else if (i == 4)
                return ChallangeStrings.Challanges.SeriouslySonar;
            else if (i == 5)
                return ChallangeStrings.Challanges.TwoMinutes;
            else if (i == 6)
                return ChallangeStrings.Challanges.HalfSecond;
            else if (i == 7)
                return ChallangeStrings.Challanges.Army;
            else if (i == 8)
                return ChallangeStrings.Challanges.Xterns;
            else if (i == 9)
                return ChallangeStrings.Challanges.GameOver;
            else if (i == 10)
                return ChallangeStrings.Challanges.Crononball;
            else if (i == 11)
                return ChallangeStrings.Challanges.Twog;
            else
                return "";
        }
        /// <summary>
        /// Same index mapping as getName, for the description text.
        /// </summary>
        public String getDiscription(int i)
        {
            if (i == 0)
                return ChallangeStrings.Challanges.AloneInDarkDiscritpion;
            else if (i == 1)
                return ChallangeStrings.Challanges.LightUpLifeDiscription;
            else if (i == 2)
                return ChallangeStrings.Challanges.KungFooDiscription;
            else if (i == 3)
                return ChallangeStrings.Challanges.SybetroSplosionDiscription;
            else if (i == 4)
                return ChallangeStrings.Challanges.SeriouslySonarDiscription;
            else if (i == 5)
                return ChallangeStrings.Challanges.TwoMinutesDiscription;
            else if (i == 6)
                return ChallangeStrings.Challanges.HalfSecondDiscription;
            else if (i == 7)
                return ChallangeStrings.Challanges.ArmyDiscription;
            else if (i == 8)
                return ChallangeStrings.Challanges.XternsDiscription;
            else if (i == 9)
                return ChallangeStrings.Challanges.GameOverDiscription;
            else if (i == 10)
                return ChallangeStrings.Challanges.CrononballDiscription;
            else if (i == 11)
                return ChallangeStrings.Challanges.TwogDiscription;
            else
                return "";
        }
        /// <summary>
        /// Content path of each window's icon; indices outside 0 to 11 fall back to the first icon
        /// rather than an empty path.
        /// </summary>
        public String getTexture(int i)
        {
            if (i == 0)
                return @"Menu\Alone";
            else if (i == 1)
                return @"Menu\LightUp";
            else if (i == 2)
                return @"Menu\KungFoo";
            else if (i == 3)
                return @"Menu\Cronsplosion";
            else if (i == 4)
                return @"Menu\SS";
            else if (i == 5)
                return @"Menu\TwoMin";
            else if (i == 6)
                return @"Menu\HalfSecond";
            else if (i == 7)
                return @"Menu\Army";
            else if (i == 8)
                return @"Menu\Xterns";
            else if (i == 9)
                return @"Menu\GameOver";
            else if (i == 10)
                return @"Menu\Crononball";
            else if (i == 11)
                return @"Menu\Twog";
            else
                return @"Menu\Alone";
        }

        public override void Draw(GameTime gameTime)
        {
            Matrix view =
                Matrix.CreateTranslation(-cameraPositionAxis.X, -cameraPositionAxis.Y, 0);
            // BackToFront sorting draws higher layer depths first, so the background at 1 lies
            // behind the HUD strip at 0.1, which lies behind the text and button at 0.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, transformMatrix:
                              view);
            // Alpha 100 of 255 with non-premultiplied blending draws the background partly
            // transparent.
            spriteBatch.Draw(backgroundTexture, position, null, new Color(255, 255, 255, 100), 0, new Vector2(0, 0), 1, SpriteEffects.None, 1f);
            DrawHUD(spriteBatch);
            for (int i = 0; i < MAX_WINDOWS; i++)
            {
                // Each window receives its index and the HUD's top Y in world space.
                challengeWins[i].Draw(spriteBatch, i, (int)HUDPosition.Y);
            }
            spriteBatch.End();
        
        }
        /// <summary>
        /// Updates where the cursor should be.
        /// </summary>
        private void UpdateCursorPos()
        {
            if (canMove)
            {
                // Horizontal moves wrap around the whole list: left from 0 goes to 11, right from
                // 11 goes to 0.
                if (gamePadState.ThumbSticks.Left.X < -.5)
                {
                    if (currentIndex > 0)
                        currentIndex -= 1;
                    else
                        currentIndex = 11;
                    canMove = false;
                }
                else if (gamePadState.ThumbSticks.Left.X > .5)
                {
                    if (currentIndex < MAX_WINDOWS - 1)
                        currentIndex += 1;
                    else
                        currentIndex = 0;
                    canMove = false;
                }

                // Up subtracts one row (5) when possible; from the top row it adds 7 instead, for
                // example 2 becomes 9 and 4 becomes 11.
                if (gamePadState.ThumbSticks.Left.Y > .5)
                {
                    if (currentIndex > 4)
                        currentIndex -= 5;
                    else
                        currentIndex += 7;
                    canMove = false;
                }
                else if (gamePadState.ThumbSticks.Left.Y < -.5)
                {
                    // Down adds one row (5) below index 7; from 7 upward it maps to index - 7, for
                    // example 9 becomes 2 and 11 becomes 4. This undoes the up move exactly.
                    if (currentIndex < 7)
                        currentIndex += 5;
                    else
                        currentIndex = 5 - (MAX_WINDOWS - currentIndex);
                    canMove = false;
                }
                // A horizontal and a vertical move can both apply in one frame, for example left
                // from 0 to 11 then up to 6; the result is checked before it is used as an index.
                if (currentIndex > -1 && currentIndex < MAX_WINDOWS)
                {
                    cursorPos = challengeWins[currentIndex].Position;
                }
                else
                    currentIndex = previousIndex;
                previousIndex = currentIndex;
            }
        }

        private void DrawHUD(SpriteBatch spriteBatch)
        {
            // The x scale equals the screen width in pixels, so the texture is stretched
            // horizontally across the screen while keeping its own height.
            spriteBatch.Draw(HUDTexture, HUDPosition, null, Color.White, 0,
                            new Vector2(0, 0), new Vector2(fullscreen.Width, 1), SpriteEffects.None, 0.1f);

            
          
                // The label sits 80 pixels in and 27 down inside the HUD strip.
                fontLocation = new Vector2(HUDPosition.X + 80, HUDPosition.Y + 27);
                spriteBatch.DrawString(font, objString, fontLocation, Color.White, 0,
                    new Vector2(0, 0), 1f, SpriteEffects.None, 0);

                // Adding the button's half-height to the text Y, with the origin at the button's
                // centre, lines the button's top up with the text's top, 15 pixels left of it.
                ButtonPos = new Vector2(HUDPosition.X + 65, fontLocation.Y + ButtonOrigin.Y);
                spriteBatch.Draw(ButtonTexture, ButtonPos,
                                           null, Color.White, 0, ButtonOrigin, 1f,
                                           SpriteEffects.None, 0f);
            
        }

        #endregion
    }
}
