#region Using Statements
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

#endregion

namespace SYBETRO
{
    /// <summary>
    /// A wall is drawn with alpha equal to fade. It becomes visible when a white sonar reaches it
    /// or when the player or helper touches it.
    /// </summary>
    class Wall
    {
        #region Fields

        //Particle System Colours
        static readonly Color[] explosionColors = new Color[]
        {
            Color.White, Color.Transparent, Color.SlateGray, Color.Gray, Color.WhiteSmoke
        };

        ContentManager content;

        Texture2D texture;
        Vector2 position;
        bool isLit;

        Color colour;
        float depth;
        float scale;
        public float widthTexture;
        public float heightTexture;
        public byte fade;

        #endregion

        #region Properties

        /// <summary>
        /// Retrieves the position of the wall
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
        }

        /// <summary>
        /// Gets and Sets the lit property
        /// </summary>
        public bool Lit
        {
            get { return isLit; }
            set { isLit = value; }
        }

        #endregion

        public Puzzle puzzle;

        #region constructor

        /// <summary>
        /// Initializes a new instance of the Wall
        /// </summary>
        /// <param name="tempContent"></param>
        /// <param name="Position"></param>
        /// <param name="puzzle"></param>
        public Wall(ContentManager tempContent, Vector2 Position, ref Puzzle puzzle)
        {
            content = tempContent;
            position = Position;
            isLit = false;
            colour = new Color(255, 255, 255, (int)fade);//The transparency matches the decay of the torch in the game
            fade = 0;
            depth = 0.3f;
            scale = 1.0f;//Scale to the texural resized
            LoadContent();

            widthTexture = texture.Width * scale;
            heightTexture = texture.Height * scale;

            this.puzzle = puzzle;
        }



        #endregion

        #region draw and update

        /// <summary>
        /// Updates the Wall, looking for light triggers from the player AND the helper.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="helper"></param>
        public void Update(ref Player player, ref Helper helper)
        {
            // PlayerSonar falls back to the current isLit, so a lit wall stays lit until its fade
            // cycle turns it off.
            isLit = PlayerSonar(player.sonar); //update if we are lit up


            //FADING WITH CHANGING TORCH RADIUS
            if (isLit && fade <= 0)
            {
                if (player.sonar.Owner == "super") //IF WE ARE USING A SUPER RADIUS
                {
                    // The burst takes the first inactive particle slot. If every slot is active,
                    // no burst is shown.
                    for (int j = 0; j < puzzle.particleSystem.Length; j++)
                    {
                        if (!puzzle.particleSystem[j].IsActive)//brackets was needed causes particle effect to move from side to side else
                        {
                            puzzle.particleSystem[j] = new ParticleSystem(position, Vector2.Zero, 26, 48f, 64f, 2f, 0.1f, explosionColors);
                            break;
                        }
                    }//end for
                }//end if
                else
                {
                    //IF WE ARE NOT USING A SUPER RADIUS
                    for (int j = 0; j < puzzle.particleSystem.Length; j++)
                    {
                        if (!puzzle.particleSystem[j].IsActive)//brackets was needed causes particle effect to move from side to side else
                        {
                            puzzle.particleSystem[j] = new ParticleSystem(position, Vector2.Zero, 32, 32f, 64f, 2f, 0.1f, explosionColors);
                            break;
                        }
                    }//end for
                }//end else
            }//end if
            // This overwrites isLit, but the fallback inside PlayerSonar means a hit by the
            // player's sonar is kept.
            isLit = PlayerSonar(helper.sonar); //update if we are lit up
            if (helper.alive)//IF THE HELPER IS ALIVE 
            {
                if (fade <= 0 && isLit)
                 {
                     for (int j = 0; j < puzzle.particleSystem.Length; j++)
                     {
                         if (!puzzle.particleSystem[j].IsActive)//brackets was needed causes particle effect to move from side to side else
                         {
                             puzzle.particleSystem[j] = new ParticleSystem(position, Vector2.Zero, 26, 32f, 64f, 2f, 0.1f, explosionColors);//Orange
                             break;
                         }
                     }//end for
                }//end if
            }//end if
            #region fixer

            
            //GENERIC LIGHT FIXER (basically if you bump into me light me up!)
            double dist1 = Vector2.Distance(position, player.position); //Distance from player to wall
            double dist2 = Vector2.Distance(position, helper.position); //Distance from helper to wall
            if ((dist1 < widthTexture) || (helper.alive == true && dist2 < widthTexture))
            {
                if (!isLit && fade <= 0)
                {
                    for (int j = 0; j < puzzle.particleSystem.Length; j++)
                    {
                        if (!puzzle.particleSystem[j].IsActive)//brackets was needed causes particle effect to move from side to side else
                        {
                            puzzle.particleSystem[j] = new ParticleSystem(position, Vector2.Zero, 32, 32f, 32f, 2f, 0.1f, explosionColors);
                            break;
                        }
                    }//end for
                }

                isLit = true;

            }
#endregion
            #region is_lit_condition

            // fade rises by 5 per frame up to 155 (31 frames), then isLit clears and fade falls by
            // 5 back to 0. Steps of 5 land exactly on 155 and 0, so the byte does not wrap while
            // fade changes only here.
            if (isLit)
            {
                //fade colour of wall
                if (fade < 155)
                    fade = (byte)(fade + 5);
                if (fade >= 155)
                    isLit = false;
            }
            else if (!isLit && fade != 0)
            {
                fade = (byte)(fade - 5);
            }
            colour = new Color(255, 255, 255, (int)fade); //this matches the fade of the spotlight torch
#endregion
        }

        /// <summary>
        /// Draws the Wall
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch)
        {
            //Kludge, dont know why but fixes/reveals the positions that the FX decides are a 0.0f,0.0f base. Closes the gap between what the FX says is being shown and what is actually shown. Best Way atm.
            spriteBatch.Draw(texture, position,null, colour, 0.0f, new Vector2(texture.Width / 2, texture.Height / 2), scale, SpriteEffects.None, depth);
        }

        /// <summary>
        /// Loads the content for the wall
        /// </summary>
        private void LoadContent()
        {
            texture = content.Load<Texture2D>("Game/Objects/Wall");
        }

        /// <summary>
        /// This function works out if the wall is within the sonar radius to light it up.
        /// 
        /// It can also check if the sonar is able to light it up at all.
        /// </summary>
        /// <param name="playerSonar"></param>
        /// <returns></returns>
        private bool PlayerSonar(Sonar playerSonar)
        {
            if (playerSonar.alive == true) //IF ALIVE TRUE
            {
                // Only white sonar reveals walls; any other colour leaves isLit unchanged.
                if (playerSonar.sonar_Colour == Color.White)//IF WHITE
                {
                    double dist = Vector2.Distance(position, playerSonar.position);
                    // The sonar reaches the wall's edge, not only its center. A 64 px wide texture
                    // with a sonar radius of 100 is hit within 132 px.
                    double radius = widthTexture / 2 + playerSonar.radius;

                    if (dist < radius)
                    {
                        return true;
                    }
                }
            }
            return isLit;
        }

        #endregion
    }
}
