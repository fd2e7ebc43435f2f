#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SYBETRO
{
    /// <summary>
    /// A power-up lying in the level. It is hidden until lit, then fades in and out like the other
    /// objects. Touching it gives the player its code in Player.powerUp and uses it up.
    /// </summary>
    class PowerUp
    {
        #region Fields

        Texture2D texture;
        public Vector2 position;
        public bool alive;
        public bool isLit;
        public byte fade;
        public Color PowerUp_Colour;

        /// <summary>
        /// Player.powerUp code: 1 death, 2 super, 3 freeze sonar, 4 speed, 5 invulnerability.
        /// </summary>
        int powerUpCode;
        float radius;
        float depth;

        #endregion

        #region Properties

        /// <summary>
        /// The circle the player has to touch.
        /// </summary>
        public Circle BoundingCircle
        {
            get { return new Circle(position, radius); }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Builds a power-up of one of Puzzle.LoadTile's types.
        /// </summary>
        public PowerUp(ContentManager content, Vector2 Position, string powerType)
        {
            texture = content.Load<Texture2D>(@"Game\HUD\PowerUp");
            position = Position;
            radius = texture.Width / 2f;
            depth = 0.25f;
            alive = true;
            isLit = false;
            fade = 0;

            if (powerType == "DeathSonar_PowerUp")
            {
                PowerUp_Colour = Color.Red;
                powerUpCode = 1;
            }
            else if (powerType == "SuperSonar_PowerUp")
            {
                PowerUp_Colour = Color.White;
                powerUpCode = 2;
            }
            else if (powerType == "FreezeSonar_PowerUp")
            {
                PowerUp_Colour = Color.CornflowerBlue;
                powerUpCode = 3;
            }
            else if (powerType == "Speed_PowerUp")
            {
                PowerUp_Colour = Color.Gold;
                powerUpCode = 4;
            }
            else if (powerType == "Invunrability_PowerUp")
            {
                PowerUp_Colour = Color.LawnGreen;
                powerUpCode = 5;
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Lights the power-up when the player, the helper or a live pulse of theirs comes near,
        /// and hands it to the player on touch.
        /// </summary>
        public void Update(ref Player player, ref Helper helper)
        {
            if (!alive)
                return;

            if (Vector2.Distance(position, player.position) < radius * 2 ||
                (helper.alive && Vector2.Distance(position, helper.position) < radius * 2) ||
                SonarReaches(player.sonar) || (helper.alive && SonarReaches(helper.sonar)))
            {
                isLit = true;
            }

            if (BoundingCircle.Intersects(player.BoundingRectangle))
            {
                player.powerUp = powerUpCode;
                alive = false;
            }

            // Steps of 5 land exactly on 255 and back on 0, so the byte never wraps.
            if (isLit)
            {
                if (fade < 255)
                    fade += 5;
                if (fade >= 255)
                    isLit = false;
            }
            else if (fade != 0)
            {
                fade -= 5;
            }
        }

        /// <summary>
        /// True when a live sonar pulse overlaps the power-up.
        /// </summary>
        bool SonarReaches(Sonar sonar)
        {
            return sonar.alive && Vector2.Distance(position, sonar.position) < radius + sonar.radius;
        }

        /// <summary>
        /// Draws the power-up in its colour, faded; once taken it is gone.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (alive)
                spriteBatch.Draw(texture, position, null, new Color(PowerUp_Colour.R, PowerUp_Colour.G, PowerUp_Colour.B, fade), 0f,
                    new Vector2(texture.Width / 2, texture.Height / 2), 1f, SpriteEffects.None, depth);
        }

        #endregion
    }
}
