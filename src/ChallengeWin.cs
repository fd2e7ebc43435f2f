#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SYBETRO
{
    /// <summary>
    /// One window of the challenges grid: the challenge's picture and name, dimmed while locked.
    /// The selected window is framed in gold and shows its description by the HUD bar.
    /// </summary>
    class ChallengeWin
    {
        #region Fields

        Texture2D frameTexture;
        SpriteFont font;
        float size;
        int viewportWidth;
        float pulse;

        /// <summary>
        /// The centre of the picture, in grid space.
        /// </summary>
        public Vector2 Position;
        public string achievementName;
        public string achievementDiscription;
        public Texture2D challengeTexture;
        public bool unlocked;
        public bool Selected;

        #endregion

        #region Initialization

        /// <summary>
        /// Pictures are sized from the viewport: five fit across with room between them.
        /// </summary>
        public ChallengeWin(ContentManager content, int viewportWidth)
        {
            this.viewportWidth = viewportWidth;
            frameTexture = content.Load<Texture2D>(@"Menu\blank");
            font = content.Load<SpriteFont>(@"Game\HUD\HUDfont");
            size = viewportWidth / 13;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Runs the selected window's frame pulse.
        /// </summary>
        public void Update()
        {
            if (Selected)
                pulse += 0.1f;
            else
                pulse = 0;
        }

        /// <summary>
        /// Draws the window at index; hudY is the top of the HUD bar, in grid space.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, int index, int hudY)
        {
            Rectangle picture = new Rectangle((int)(Position.X - size / 2), (int)(Position.Y - size / 2), (int)size, (int)size);

            if (Selected)
            {
                Rectangle frame = picture;
                frame.Inflate(6, 6);
                spriteBatch.Draw(frameTexture, frame, null, Color.Gold * (0.75f + 0.25f * (float)Math.Sin(pulse)), 0, Vector2.Zero, SpriteEffects.None, 0.6f);
            }

            // Locked challenges are dimmed to a dark grey.
            Color tint = unlocked ? Color.White : new Color(60, 60, 60);
            spriteBatch.Draw(challengeTexture, picture, null, tint, 0, Vector2.Zero, SpriteEffects.None, 0.5f);

            Vector2 nameSize = font.MeasureString(achievementName);
            Vector2 namePosition = new Vector2(Position.X - nameSize.X / 2, picture.Bottom + 8);
            spriteBatch.DrawString(font, achievementName, namePosition, unlocked ? Color.White : Color.Gray, 0,
                                   Vector2.Zero, 1, SpriteEffects.None, 0.4f);

            if (Selected)
            {
                Vector2 descriptionSize = font.MeasureString(achievementDiscription);
                Vector2 descriptionPosition = new Vector2((viewportWidth - descriptionSize.X) / 2, hudY + 2);
                spriteBatch.DrawString(font, achievementDiscription, descriptionPosition, Color.White, 0,
                                       Vector2.Zero, 1, SpriteEffects.None, 0);
            }
        }

        #endregion
    }
}
