using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SYBETRO
{
    /// <summary>
    /// Level overlay drawn relative to the camera position passed to Draw. LoadContent must run
    /// before Draw, since the font and textures are loaded there.
    /// </summary>
    class HUD
    {
        #region Fields

        TimeSpan timeTaken;
        SpriteFont HUDFont;
        int totalPickups;
        int currentPickups;
        int currentLevel;
        Vector2 hudLocation;
        String objString;
        Texture2D HUDBackground;
        float screenWidth;
        Texture2D powerUp;
        Color powerUpType;

        float _FPS;
        float _TotalTime;
        float _DisplayFPS;

        #endregion
        #region Properties
        /// <summary>
        /// Property to set/get the totalObjective of 
        /// pickup objectives in the level
        /// </summary>
        public int TotalPickups
        {
            set { totalPickups = value; }
            get { return totalPickups; }
        }
        /// <summary>
        /// Property to set/get the current of 
        /// pickup objectives colected by the player
        /// </summary>
        public int CurrentPickups
        {
            set { currentPickups = value; }
            get { return currentPickups; }
        }
        /// <summary>
        /// Allows us to make the HUD background full screen
        /// </summary>
        public float ScreenWidth
        {
            // Used as the horizontal scale factor of the background, not as a position.
            set { screenWidth = value; }
        }
        /// <summary>
        /// Sets the power up color
        /// </summary>
        public Color PowerUpType
        {
            // LoadContent resets this to gray, so a colour set before it is lost.
            set
            {
                powerUpType = value;
            }
        }
        /// <summary>
        /// Gets the time taken to complete the level
        /// </summary>
        public TimeSpan TimeTaken
        {
            get { return timeTaken; }
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor to initialise our fields
        /// </summary>
        public HUD(int levelIndex)
        {
            timeTaken = TimeSpan.FromMinutes(0);

    
            totalPickups = 0;
            currentPickups = 0;
            // levelIndex is zero-based, so index 0 is shown as "Level: 1".
            currentLevel = levelIndex + 1;
        }
        /// <summary>
        /// Loads content for the spriteFont
        /// </summary>
        /// <param name="content">Our current content manager</param>
        public void LoadContent(ContentManager content)
        {
            HUDFont = content.Load<SpriteFont>(@"Game\HUD\HUDfont");
            HUDBackground = content.Load<Texture2D>(@"Game\HUD\HUDBackground");
            powerUp = content.Load<Texture2D>(@"Game\HUD\PowerUp");
            powerUpType = Color.Gray;
        }
        #endregion
        #region Update and Draw
        /// <summary>
        /// Updates the time taken to comple the level
        /// </summary>
        /// <param name="gameTime">Line the HUD with time passed in game</param>
        public void Update(GameTime gameTime)
        {
            // Once the timer reaches an hour it restarts from zero on the next update, dropping
            // that frame's time. TimeTaken holds an hour or more for only one frame.
            if (timeTaken < TimeSpan.FromHours(1))
            {
                timeTaken += gameTime.ElapsedGameTime;
            }
            else
            {
                timeTaken = TimeSpan.FromMinutes(0);
            }
        }
        /// <summary>
        /// Draws our HUD
        /// </summary>
        /// <param name="spriteBatch">Our current sprite batch</param>
        /// <param name="cameraPosition">The camera position</param>
        /// <param name="gameTime">The current game time</param>
        public void Draw(SpriteBatch spriteBatch, Vector2 cameraPosition, GameTime gameTime)
        {
            // The background is drawn first and at depth 0.1 against the text's 0, so it stays
            // behind under draw-order or back-to-front batching.
            DrawBackground(spriteBatch, cameraPosition);
            DrawTime(spriteBatch, cameraPosition);
            DrawCurrentLevel(spriteBatch, cameraPosition);
            DrawPowerUp(spriteBatch, cameraPosition);
            DisplayFPS(spriteBatch, cameraPosition, gameTime);
        }
        /// <summary>
        /// Draws the HUD background with full width
        /// </summary>
        /// <param name="spriteBatch">Our current sprite batch</param>
        /// <param name="cameraPosition">The camera position</param>
        private void DrawBackground(SpriteBatch spriteBatch, Vector2 cameraPosition)
        {
            // The background's top-left corner is exactly the camera position.
            hudLocation = new Vector2(cameraPosition.X, cameraPosition.Y);
            spriteBatch.Draw(HUDBackground, hudLocation, null, Color.White, 0,
                            new Vector2(0, 0), new Vector2(screenWidth, 1), SpriteEffects.None, 0.1f);
        }
        /// <summary>
        /// Draws the time taken in the level
        /// </summary>
        /// <param name="spriteBatch">Our current sprite batch</param>
        /// <param name="cameraPosition">The camera position</param>
        private void DrawTime(SpriteBatch spriteBatch, Vector2 cameraPosition)
        {
            hudLocation = new Vector2(cameraPosition.X + 100, cameraPosition.Y + 30);
            // Only Minutes and Seconds are shown, so 187 seconds reads "Time: 03:07".
            objString = "Time: " + timeTaken.Minutes.ToString("00") + ":" + timeTaken.Seconds.ToString("00");
            spriteBatch.DrawString(HUDFont, objString, hudLocation, Color.White, 0,
                            new Vector2(0, 0), 1f, SpriteEffects.None, 0);
        }
        /// <summary>
        /// Draws the current level
        /// </summary>
        /// <param name="spriteBatch">Our current sprite batch</param>
        /// <param name="cameraPosition">The camera position</param>
        private void DrawCurrentLevel(SpriteBatch spriteBatch, Vector2 cameraPosition)
        {
            hudLocation = new Vector2(cameraPosition.X + 250, cameraPosition.Y + 30);
            objString = "Level: " + currentLevel;
            spriteBatch.DrawString(HUDFont, objString, hudLocation, Color.White, 0,
                            new Vector2(0, 0), 1f, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws the current powerup the engine has
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="cameraPosition"></param>
        private void DrawPowerUp(SpriteBatch spriteBatch, Vector2 cameraPosition)
        {
            // The label starts at x+400. The icon below is tinted by powerUpType and drawn about
            // its centre, so its middle sits at x+490, y+40.
            hudLocation = new Vector2(cameraPosition.X + 400,
                                        cameraPosition.Y + 30);
            objString = "Power Up:";
            spriteBatch.DrawString(HUDFont, objString, hudLocation, Color.White, 0,
                     new Vector2(0, 0), 1f, SpriteEffects.None, 0);

            hudLocation = new Vector2(cameraPosition.X + 490, //hardcoded because
                                        cameraPosition.Y + 40); //the offset isn't
            spriteBatch.Draw(powerUp, hudLocation, null,    //always true
                            powerUpType, 0,
                            new Vector2(powerUp.Width / 2,
                                        powerUp.Height / 2),
                                        new Vector2(1, 1),
                            SpriteEffects.None, 0);
        }
        /// <summary>
        /// Displays FPS Data
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="cameraPosition"></param>
        private void DisplayFPS(SpriteBatch spriteBatch, Vector2 cameraPosition, GameTime gameTime)
        {
            // Frames drawn are counted over each second of game time, and the figure shown is the
            // rate over the last whole second.
            _FPS += 1;
            _TotalTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (_TotalTime >= 1)
            {
                _DisplayFPS = _FPS / _TotalTime;
                _FPS = 0;
                _TotalTime = 0;
            }

            hudLocation = new Vector2(cameraPosition.X + 600, cameraPosition.Y + 30);
            objString = "FPS: " + _DisplayFPS.ToString("0");
            spriteBatch.DrawString(HUDFont, objString, hudLocation, Color.White, 0,
                            new Vector2(0, 0), 1f, SpriteEffects.None, 0);
        }
        #endregion
    }
}
