/*
 * Wall that stays invisible until the player's or helper's sonar reaches it, or either of them
 * comes within its texture width. It then fades in to near full alpha and back out. Update gathers
 * the lit state from those tests, steps the fade byte, and rebuilds the colour that Draw applies.
 * The constructor loads the texture through the given ContentManager, so that manager must be
 * usable.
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
    class HiddenWall
    {
        ContentManager content;

        Texture2D texture;

        Vector2 position;

        bool isLit;
        Color colour;
        float depth;
        private float scale;
        public float widthTexture;
        public float heightTexture;
        public byte fade;

        public Vector2 Position
        {
            get { return position; }
        }

        public bool Lit
        {
            get { return isLit; }
            set { isLit = value; }
        }
        public HiddenWall(ContentManager tempContent, Vector2 Position)
        {
            content = tempContent;
            position = Position;
            isLit = false;
            colour = new Color(255, 255, 255, (int)fade);
            fade = 0;
            depth = 0.3f;
            scale = 1f;
            LoadContent();
            widthTexture = texture.Width * scale;
            heightTexture = texture.Height * scale;
        }

        public void Update(ref Player player, ref Helper helper)
        {
            isLit = PlayerSonar(player.sonar);
            bool helperSonarUsed;
            // The helper sonar is only tested while the wall is fully transparent; fade is a byte,
            // so fade <= 0 means exactly 0.
            if (helper.alive == true && fade <= 0)
            {
                helperSonarUsed = PlayerSonar(helper.sonar);
                if (helperSonarUsed == true && isLit == false)
                {
                    isLit = helperSonarUsed;
                }
            }

            double dPlayer = Vector2.Distance(position, player.position);
            double dHelper = Vector2.Distance(position, helper.position);
            // Helper proximity counts only while the helper is alive.
            if (dPlayer < widthTexture || (helper.alive == true && dHelper < widthTexture))
            {
                isLit = true;
            }
            if (isLit == true)
            {
                // Rises by 5 per update and reaches 250 after 50 updates; isLit is then cleared,
                // so the wall fades back to 0 at the same rate unless it is relit.
                if (fade < 250)
                {
                    fade += 5;
                }
                if (fade >= 250)
                {
                    isLit = false;
                }
            }
            else if (isLit == false && fade != 0)
            {
                fade -= 5;
            }
            colour = new Color(255, 255, 255, (int)fade);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, position, null, colour, 0.0f,
                new Vector2(texture.Width / 2, texture.Height / 2), scale,
                SpriteEffects.None, depth);
        }

        private void LoadContent()
        {
            texture = content.Load<Texture2D>(@"Game/Objects/Wall");
        }

        private bool PlayerSonar(Sonar playerSonar)
        {
            if (playerSonar.alive == true && playerSonar.sonar_Colour == Microsoft.Xna.Framework.Color.White)
            {
                double dSonar = Vector2.Distance(position, playerSonar.position);
                double rSonar = (widthTexture / 2) + playerSonar.radius;
                if (dSonar < rSonar)
                {
                    return true;
                }
            }
            // Returning the current isLit on a miss, not false, keeps an already lit wall lit from
            // frame to frame until the fade peak clears it.
            return isLit;
        }
    }
}
