#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SYBETRO
{
    /// <summary>
    /// Works out the top-left corner of the view: in a level it follows the player, in the level
    /// select and challenge grids it follows the cursor. Callers pass the camera by ref and assign
    /// the result.
    /// </summary>
    class Camera
    {
        #region Fields

        /// <summary>
        /// Space kept clear above the cursor's window in a grid, for the title.
        /// </summary>
        const float MenuTopMargin = 150;

        /// <summary>
        /// Space kept clear below the cursor's window in a grid, for the HUD bar.
        /// </summary>
        const float MenuBottomMargin = 200;

        #endregion

        #region Update

        /// <summary>
        /// Centres the view on the player, kept inside the level's pixel area.
        /// </summary>
        public Vector2 Update(Viewport viewport, ref Vector2 camera, ref Level level, ref Vector2 playerPosition)
        {
            float maxX = level.Width * Tile.Width - viewport.Width;
            float maxY = level.Height * Tile.Height - viewport.Height;

            camera.X = MathHelper.Clamp(playerPosition.X - viewport.Width / 2f, 0, MathHelper.Max(maxX, 0));
            camera.Y = MathHelper.Clamp(playerPosition.Y - viewport.Height / 2f, 0, MathHelper.Max(maxY, 0));

            return camera;
        }

        /// <summary>
        /// Scrolls a grid up or down just enough to keep the cursor's window on screen, never
        /// above the top nor past the last row.
        /// </summary>
        public Vector2 MenuUpdate(Viewport viewport, ref Vector2 camera, float lastRowY, ref Vector2 cursor)
        {
            if (cursor.Y - camera.Y > viewport.Height - MenuBottomMargin)
                camera.Y = cursor.Y - (viewport.Height - MenuBottomMargin);

            if (cursor.Y - camera.Y < MenuTopMargin)
                camera.Y = cursor.Y - MenuTopMargin;

            float maxY = lastRowY + MenuBottomMargin - viewport.Height;

            camera.Y = MathHelper.Clamp(camera.Y, 0, MathHelper.Max(maxY, 0));

            return camera;
        }

        #endregion
    }
}
