#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SYBETRO
{
    /// <summary>
    /// One window of the level select grid: the level's number, whether it is locked, and its best
    /// time once there is one. The selected window pulses in gold. Drawn inside ChooseLevel's
    /// back-to-front batch, in front of the background and behind the HUD bar.
    /// </summary>
    class LevelWindows
    {
        #region Fields

        Texture2D texture;
        SpriteFont font;
        Vector2 size;
        float pulse;

        /// <summary>
        /// The centre of the window, in grid space.
        /// </summary>
        public Vector2 Position;
        public TimeSpan timeComplete;
        public bool unlocked;
        public bool Selected;

        #endregion

        #region Initialization

        /// <summary>
        /// Windows are sized from the viewport: five fit across with room between them.
        /// </summary>
        public LevelWindows(ContentManager content, int viewportWidth)
        {
            texture = content.Load<Texture2D>(@"Menu\blank");
            font = content.Load<SpriteFont>(@"Game\HUD\HUDfont");
            size = new Vector2(viewportWidth / 8, viewportWidth / 12);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Runs the selected window's pulse.
        /// </summary>
        public void Update()
        {
            if (Selected)
                pulse += 0.1f;
            else
                pulse = 0;
        }

        /// <summary>
        /// Draws the window for the level at index.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, int index)
        {
            Color frame;

            if (Selected)
                frame = Color.Gold * (0.75f + 0.25f * (float)Math.Sin(pulse));
            else if (unlocked)
                frame = Color.SteelBlue;
            else
                frame = Color.DimGray;

            Rectangle bounds = new Rectangle((int)(Position.X - size.X / 2), (int)(Position.Y - size.Y / 2),
                                             (int)size.X, (int)size.Y);
            spriteBatch.Draw(texture, bounds, null, new Color(frame.R, frame.G, frame.B, (byte)200), 0,
                             Vector2.Zero, SpriteEffects.None, 0.5f);

            // The HUD shows level index 0 as "Level: 1", so the windows count from 1 too.
            string text = (index + 1).ToString();

            if (!unlocked)
                text += "\nLocked";
            else if (timeComplete > TimeSpan.Zero)
                text += "\n" + timeComplete.Minutes.ToString("00") + ":" + timeComplete.Seconds.ToString("00");

            Vector2 textSize = font.MeasureString(text);
            spriteBatch.DrawString(font, text, Position - textSize / 2, Color.White, 0, Vector2.Zero, 1,
                                   SpriteEffects.None, 0.4f);
        }

        #endregion
    }
}
