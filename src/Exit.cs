/*
 * Exit marker that becomes visible when the player's sonar, the helper's sonar, or either of them
 * comes near, and then fades out again; it also latches a collision flag when the player reaches
 * it. Update runs the three collision checks first, so the isLit they set drives the same frame's
 * fade step. The resulting alpha is written into exit_Colour, which Draw uses. Initialize must run
 * before Update or Draw, since it loads the texture and sets the size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SYBETRO
{
    class Exit
    {
        /// <summary>
        /// Draw scale; Width and Height store the texture size after this factor is applied, so
        /// distance tests match the drawn sprite.
        /// </summary>
        const float scale = 0.4f;
        // Exit Texture and Vector2 Position attributes
        public Texture2D exit_texture;
        public Vector2 position;
        public float depth;

        public float Width;
        public float Height;

        /// <summary>
        /// Set when the player is within Width/2 of the centre; nothing here clears it.
        /// </summary>
        public bool collision;
        public bool isLit;

        public Color exit_Colour;
        // Visiblity
        public byte fade;

        public void Initialize(ContentManager content, Vector2 startpos)
        {
            exit_texture = content.Load<Texture2D>(@"Game\Objects\Exit");
            exit_Colour = new Microsoft.Xna.Framework.Color(255, 255, 255, (int)fade);

            position = startpos;

            Width = exit_texture.Width;
            Height = exit_texture.Height;
            // Example: a 200-pixel-wide texture gives Width 80, so the exit lights with the player
            // or helper within 80 pixels and registers collision within 40.
            Width = Width * scale;
            Height = Height * scale;
            depth = 0.2f;

            collision = false;
            isLit = false;
            fade = 0;
        }

        public void Update(Player player, Helper helper)
        {
            SonarCollision(player.sonar);
            PlayerCollision(player, helper);
            if (helper.alive == true)
            {
                Helper_SonarCollision(helper.sonar);
            }

            if (isLit == true)
            {
                // Steps of 5 from 0 land exactly on 255 after 51 updates, so the byte never passes
                // 255. While the exit stays lit the alpha holds at 255, and isLit is cleared each
                // frame until something relights it.
                if (fade < 255)
                    fade += 5;

                if (fade >= 255)
                {
                    isLit = false;
                }
            }
            else if (isLit == false && fade != 0)
            {
                // Fades back to 0 by 5 per update, again landing exactly on 0.
                fade -= 5;
            }

            exit_Colour = new Color(255, 255, 255, (int)fade);
        }

        private void PlayerCollision(Player player, Helper helper)
        {
            double dPlayer = Vector2.Distance(position, player.position);
            double dHelper = Vector2.Distance(position, helper.position);
            if (dPlayer < Width || dHelper < Width)
            {
                isLit = true;
            }

            if (dPlayer < Width/2)
            {
                collision = true;
            }
        }

        private void SonarCollision(Sonar sonar)
        {
            if (sonar.alive == true && sonar.sonar_Colour == Microsoft.Xna.Framework.Color.White)
            {
                double dSonar = Vector2.Distance(position, sonar.position);
                // Treats the exit as a circle of radius Width/2 and the sonar as a circle of its
                // own radius; they touch when the centres are closer than the sum of the radii.
                double rSonar = (Width / 2) + sonar.radius;
                if (dSonar < rSonar)
                {
                    isLit = true;
                }
            }
        }

        private void Helper_SonarCollision(Sonar sonar)
        {
            // Unlike the player's sonar check, no colour test applies here.
            if (sonar.alive == true)
            {
                double dSonar = Vector2.Distance(position, sonar.position);
                double rSonar = (Width / 2) + sonar.radius;
                if (dSonar < rSonar)
                {
                    isLit = true;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(exit_texture, position, null, exit_Colour, 0.0f,
                new Vector2(exit_texture.Width / 2, exit_texture.Height / 2), scale,
                SpriteEffects.None, depth);
        }
    }
}
