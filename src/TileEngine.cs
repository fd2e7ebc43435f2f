/*
 * Gameplay objects for a level. Circle tests a circle against a rectangle, and Background draws a
 * large spinning sprite on the player whose alpha follows the player's sonar. BasicEnemy takes a
 * type string that picks its colour and behaviour, then each frame runs that behaviour, tests the
 * player, helper and sonar pulses, and fades itself in and out. Both deaths it can cause are shown
 * by a ParticleSystem placed in the first free slot of the puzzle's array. Particle, TileCollision
 * and ScreenState are plain data.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace SYBETRO
{
    /// <summary>
    /// Circle overlapping an axis-aligned rectangle. For example, centre (0,0) with radius 5
    /// against a rectangle whose nearest corner is (3,4) gives a squared distance of 25, which is
    /// not below 25, so they do not intersect.
    /// </summary>
    struct Circle
    {
        Vector2 Center;
        float Radius;

        public Circle(Vector2 position, float radius)
        {
            Center = position;
            Radius = radius;
        }

        public bool Intersects(Rectangle rectangle)
        {
            // Find the closest point to the circle within the rectangle
            Vector2 closestPoint = new Vector2(
                MathHelper.Clamp(Center.X, rectangle.Left, rectangle.Right),
                MathHelper.Clamp(Center.Y, rectangle.Top, rectangle.Bottom));

            // Calculate the distance between the circle's center and this closest point
            Vector2 distanceToClosestPoint = Center - closestPoint;

            // If the distance between the center of the circle and the closest point 
            // is less than the circle's radius, there is an intersection
            float distanceSquared = distanceToClosestPoint.LengthSquared();

            // A center lying inside the rectangle gives a distance of zero and counts as an
            // intersection; exact contact at the radius does not.
            return (distanceSquared < (Radius * Radius));
        }
    }
    /// <summary>
    /// Trap texture drawn nine times larger, centred on the player and spinning, with an alpha that
    /// rises while the player's sonar is alive and falls back toward 10 once it dies.
    /// </summary>
    class Background
    {
        public byte fade = 10;
        const float scale=9;
        public Texture2D background_texture;
        public Vector2 position;

        public float depth;
        public float Width;
        public float Height;
        public bool isLit;
        public float timeLit;
        public Color background_Colour;
        public float rotation;
        
        public void Initialize(Vector2 startpos, ContentManager content)
        {
            background_texture = content.Load<Texture2D>("Game\\Objects\\Trap");
            position = startpos;
            background_Colour = new Color(255, 255, 255, (int)fade);
            // Width and Height hold the scaled size, so a 64-pixel texture gives 576.
            this.Width = background_texture.Width;
            this.Height = background_texture.Height;
            Width *= scale;
            Height *= scale;
            depth = 1;
            isLit = true;
            timeLit = 1;
        }
        public void Update(Player player)
        {
            rotation += 0.1f;
            // Following the player every frame means the start position from Initialize is only
            // used until the first Update.
            position = player.position;
            if (player.sonar.alive)
            {
                // Alpha climbs by one per frame up to 30, then drops by two per frame while above
                // 10.
                if (fade < 30)
                    fade++;
                if (fade > 30)
                    fade = 30;
            }
            else
                if (fade > 10)
                    fade -= 2;

            background_Colour = new Color(255, 255, 255, (int)fade);
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            // The origin is the texture centre, so the rotation pivots on the player's position.
            if (isLit==true)
            spriteBatch.Draw(background_texture, position, null, background_Colour, rotation, new Vector2(background_texture.Width / 2, background_texture.Height / 2 ),
                scale, SpriteEffects.None, depth);
        }
    }

    class BasicEnemy
    {
        ContentManager content;
        Texture2D enemy_texture;
        float Width;
        float Height;
        Color enemy_Colour;
        Color enemy_FadeColour;
        /// <summary>
        /// Maps the type string to the behaviour code held in Current_AI.
        /// </summary>
        Dictionary<string, int> AI = new Dictionary<string, int>();
        Vector2 position;
        Vector2 StartPosition;
        bool Alive;
        int Current_AI;
        float Scale;
        bool isLit;
        public byte fade;
        public Sonar sonar;
        Texture2D sonar_texture;
        Vector2 Speed;
        public bool helper_Collision;
        /// <summary>
        /// Cleared by a freeze pulse or by the helper touching the enemy, and restored by
        /// HelperCollision once the helper moves away.
        /// </summary>
        public bool canmove = true;
        Puzzle puzzle;


        public BasicEnemy(ContentManager tempContent, Vector2 Inital_Position, string enemyType, Puzzle puzzle)
        {
            AI.Add("Sonar_Enemy", 3);
            AI.Add("Slow_Enemy", 4);
            AI.Add("Reaper_Enemy", 5);

            // An unknown type leaves Current_AI at 0, so no colour is set and no behaviour ever
            // runs.
            AI.TryGetValue(enemyType, out Current_AI);
            if (Current_AI == 3)
                enemy_Colour = Color.LawnGreen;
            else if (Current_AI == 4)
                enemy_Colour = Color.CornflowerBlue;
            else if (Current_AI == 5)
                enemy_Colour = Color.Red;

            content = tempContent;
            position = Inital_Position;
            StartPosition = Inital_Position;
            this.puzzle = puzzle;
            // The textures must be loaded before their size is read below. With Scale 0.2, a
            // 100-pixel texture gives Width 20: the enemy lights up within 20 of the player and
            // kills within 10.
            LoadContent();
            Scale = 0.2f;
            Width = enemy_texture.Width;
            Width *= Scale;
            Height = enemy_texture.Height;
            Height *= Scale;
            Speed = new Vector2(0.3f, 0.3f);
            Alive = true;
            isLit = false;
            fade = 0;
            sonar = new Sonar();
            sonar.sonar_Colour = enemy_Colour;
        }

        private  void LoadContent()
        {
            enemy_texture = content.Load<Texture2D>("Game/Enemy/Enemy");
            sonar_texture = content.Load<Texture2D>("Game/Weapons/Sonar");
        }

        /// <summary>
        /// Used for the player's death burst, while an enemy's own death burst uses its colour.
        /// </summary>
        readonly static Color[] explosionColors = new Color[]{Color.White, Color.Transparent, Color.SteelBlue, Color.Snow, Color.SlateGray, Color.Gray};

        /// <summary>
        /// Takes the kill counter by ref so a kill made by a death pulse reaches the caller.
        /// </summary>
        public void Update(ref Player player, ref Helper helper, ref int enemykillcounter)
        {
      
            if (Alive)
            {
                                   
                // A frozen or blocked enemy still moves if the helper is dead and no freeze pulse
                // is active.
                if (canmove == true || (helper.alive == false && player.sonar.freezeSonar == false))
                {
                    if (Current_AI == 3)
                        Sonar_AI();
                    else if (Current_AI == 4)
                        Slow_AI(player);
                    else if (Current_AI == 5)
                        Reaper_AI(ref player);
                }

                PlayerCollision(ref player, ref helper);
                SonarCollision(ref player.sonar, ref enemykillcounter);
                // Enemies of code 3 test their pulse against the player's sonar. Those of code 4
                // test it against the player.
                if (Current_AI == 3)
                    sonar.CheckCollisionSonar(player.sonar);

                if (Current_AI == 4)
                    sonar.CheckCollisionPlayer(player, player.sonar);

                if (helper.alive)
                {
                    SonarCollision(ref helper.sonar, ref enemykillcounter);
                    sonar.CheckCollisionSonar(helper.sonar);
                    // While a freeze pulse is active, canmove is left as the freeze set it, so the
                    // helper cannot release the enemy.
                    if (player.sonar.freezeSonar == false)
                        canmove = HelperCollision(ref helper);
                  
                }
                // Built before this frame's fade step, so the drawn alpha trails the fade value by
                // one frame.
                enemy_FadeColour = new Color(enemy_Colour.R, enemy_Colour.G, enemy_Colour.B, fade);

                // Fading in 5 at a time from 0 reaches exactly 255 after 51 frames, which clears
                // isLit. Fading out in steps of 5 then returns exactly to 0.
                if (isLit)
                {
                    if (fade < 255)
                        fade += 5;
                    if (fade >= 255)
                        isLit = false;
                }
                else if (isLit == false && fade != 0)
                    fade -= 5;

                // Only HelperCollision sets helper_Collision, so the helper's colour is reset here
                // whenever it is not touching this enemy.
                if (helper_Collision == false)
                    helper.colour = Color.White;
            }
            // Runs outside the Alive check, so a pulse fired before death keeps moving.
            if (sonar.alive == true)
                sonar.Update();
        }

        private void PlayerCollision(ref Player player, ref Helper helper)
        {
            double distance_To = Vector2.Distance(position, player.position);
            double distance_To2 = Vector2.Distance(position, helper.position);
            // Either the player or the helper within a full width lights the enemy. Only the
            // player within half a width can be killed.
            if (distance_To < Width || distance_To2 < Width)
                isLit = true;

            if (player.invunerable == false && distance_To < (Width / 2))
            {
                if (player.alive == true)
                {
                    // Set player state to dead
                    player.alive = false;

                    // The first inactive slot gets the explosion. If every slot is busy, no burst
                    // appears.
                    for (int i = 0; i < puzzle.particleSystem.Length; i++)
                    {
                        if (!puzzle.particleSystem[i].IsActive)
                        {
                            puzzle.particleSystem[i] =
                                new ParticleSystem(player.position, Vector2.Zero, 128, 32, 128, 3, 0.3f,
                                    explosionColors
                                    );
                            break;
                        }
                    }
                }
            }
        }

        private void SonarCollision(ref Sonar Player_sonar, ref int enemykillcounter)
        {
            // A pulse counts when it is alive and either matches this enemy's colour or carries
            // the power-up, death or freeze flag.
            if ((Player_sonar.alive == true && Player_sonar.sonar_Colour == enemy_Colour) || (Player_sonar.alive == true && Player_sonar.powerUp == true)
                || (Player_sonar.alive == true && Player_sonar.deathSonar == true) || (Player_sonar.alive == true && Player_sonar.freezeSonar == true))
            {
                double distance_To = Vector2.Distance(position, Player_sonar.position);
                // Touching distance is the enemy's half width plus the pulse radius.
                double distance = (Width / 2) + Player_sonar.radius;
                if (distance_To < distance)
                {
                    isLit = true;
                    // Checking Alive keeps a pulse that overlaps for several frames from counting
                    // the same kill twice.
                    if (Player_sonar.deathSonar == true && Alive)
                    {
                        Alive = false;
                        enemykillcounter += 1;
                        for (int i = 0; i < puzzle.particleSystem.Length; i++)
                        {
                            if (!puzzle.particleSystem[i].IsActive)
                            {
                                puzzle.particleSystem[i] =
                                    new ParticleSystem(position, Vector2.Zero, 128, 32, 64, 3, 0.1f,
                                        enemy_Colour
                                        );

                                break;
                            }
                        }
                    }
                    if (Player_sonar.freezeSonar == true)
                    {
                        canmove = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false, and so stops the enemy, while the helper is within half the enemy's
        /// width.
        /// </summary>
        private bool HelperCollision(ref Helper helper)
        {
            double helper_distancefromenemy = Vector2.Distance(position, helper.position);
            if (helper_distancefromenemy < Width / 2)
            {
                helper_Collision = true; 
                return false; 
            
            }
            else
                helper_Collision = false; return true;

        }

        private void Sonar_AI()
        {
            // The refire counter grows only on frames without a live pulse. When it passes 180 it
            // returns to 0, and the next such frame fires again.
            if (sonar.alive == false)
            {
                if (sonar.refire == 0)
                    sonar.Initialize(sonar_texture, position, false, "enemy", 1);

                sonar.refire += 1;

                if (sonar.refire > 180)
                    sonar.refire = 0;
            }
        }

        private void Slow_AI(Player player)
        {
            if (sonar.alive == false)
            {
                if (sonar.refire == 0)
                    sonar.Initialize(sonar_texture, position, false, "enemy_Slow", 1);

                sonar.refire += 1;

                // Slow enemies wait longer between pulses, 240 frames instead of 180.
                if (sonar.refire > 240)
                    sonar.refire = 0;
            }
            else
                sonarAiUpdate(player);
        }

        private void sonarAiUpdate(Player player)
        {
            double distance_To = Vector2.Distance(sonar.position, player.position);
            // Freezes the player when the slow pulse reaches within the player's half width plus
            // the pulse radius.
            double distance = (player.Width / 2) + sonar.radius;
            if (sonar.alive == true && player.froze == false && distance_To < distance)
            {
                player.froze = true;
            }
        }

        private void Reaper_AI(ref Player player)
        {
            // Steps 0.3 toward the player on each axis separately, so the path is diagonal until
            // one axis lines up.
            if (position.X > player.position.X)
                position.X -= Speed.X;
            else if (position.X < player.position.X)
                position.X += Speed.X;

            if (position.Y > player.position.Y)
                position.Y -= Speed.Y;
            else if (position.Y < player.position.Y)
                position.Y += Speed.Y;
        }

        public bool Lit
        {
            get { return isLit; }
            set { isLit = value; }
        }

        /// <summary>
        /// The depth of 0.5 places enemies in front of the Background, which is drawn at depth 1.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (Alive)
            {
                spriteBatch.Draw(enemy_texture, position, null, enemy_FadeColour, 0,
                    new Vector2(enemy_texture.Width / 2, enemy_texture.Height / 2), Scale, SpriteEffects.None, 0.5f);
            }
            // A live pulse is still drawn after its enemy dies, and Update runs it on until it
            // dies too.
            if (sonar.alive)
                sonar.Draw(spriteBatch);
        }

    }

    struct Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Color Color;
    }

    enum TileCollision
    {
        Passable = 0,
        Impassable = 1
    }

    // the three states of a screen
    public enum ScreenState
    {
        /// <summary>
        /// ScreenManager treats TransitionOn and Active screens as active for input and covering,
        /// and does not draw Hidden screens.
        /// </summary>
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
