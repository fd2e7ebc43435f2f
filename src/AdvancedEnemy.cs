/*
 * Runs one enemy that is drawn with alpha 0 until something lights it, then either patrols or
 * chases a sonar, and that can kill the player or be destroyed by sonar. The constructor turns a
 * behaviour string into a code, scales the texture to get the collision size and sets patrol
 * bounds around the spawn. Each frame Update moves the enemy with the chosen routine, then tests
 * player, helper and sonar contact, then steps the alpha fade. Draw uses the colour that Update
 * last built, so Update has to run before the first Draw to give that colour a value. The sonar
 * test and the movement routines share the wall flags, Destination and GoBack, and every wall
 * check goes through the four edge-collision helpers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SYBETRO
{
    /// <summary>
    /// Each instance has its own behaviour dictionary, position, patrol bounds and fade state.
    /// </summary>
    class AdvancedEnemy
    {
        /// <summary>
        /// Used both by Draw and by the constructor's size calculation, so the drawn sprite and the
        /// collision extents stay the same size.
        /// </summary>
        float Scale;

        /// <summary>
        /// Only a hit from a death sonar clears this. Once it is false, Update and Draw both do
        /// nothing, so the enemy neither moves nor is drawn again.
        /// </summary>
        bool Alive;
        /// <summary>
        /// While this is true, Update raises fade by 5 each frame. It is set by player or helper
        /// proximity and by matching or special sonar, and it is cleared once fade reaches 255.
        /// </summary>
        bool isLit;

        #region Type of Enemy Variables

        /// <summary>
        /// Maps the constructor's behaviour string to the code kept in Current_AI: 1 chases after
        /// sonar contact, 2 patrols along X, 3 patrols along Y.
        /// </summary>
        Dictionary<string, int> AI = new Dictionary<string, int>();
        /// <summary>
        /// Stays 0 when the string is not a key, because TryGetValue writes the default. With 0, no
        /// colour is assigned and Update runs no movement routine.
        /// </summary>
        int Current_AI;

        #endregion

        #region Sleeping Enemy Variables

        //enemy position
        public Vector2 position;
        /// <summary>
        /// Only used to centre the patrol bounds; position is the value that changes.
        /// </summary>
        Vector2 StartPosition; // Starting Spawn Position

        // enemy texture
        Texture2D enemy_Texture;

        // Enemy textures
        public float Width;
        /// <summary>
        /// Texture size times Scale. Draw puts the origin at the texture centre, so position is the
        /// sprite centre and half of Width and Height is the distance from it to each edge, which
        /// every collision test relies on.
        /// </summary>
        public float Height;

        //enemy colours
        public Color enemy_Colour;
        /// <summary>
        /// Rebuilt every Update from enemy_Colour with fade as alpha; Draw uses this colour rather
        /// than enemy_Colour.
        /// </summary>
        Color enemy_FadeColour;

        // Enemy speed
        Vector2 Speed;

        // AI Work around wall
        bool WallToTheRight;
        /// <summary>
        /// Each flag records that the matching edge test found a wall. Sleeping_AI uses them to
        /// choose a slide direction, and SonarCollision clears them all whenever it sets a new
        /// target.
        /// </summary>
        bool WallToTheLeft;
        bool WallToTheTop;
        bool WallToTheBottom;

        // Enemy Fade Variable
        public byte fade; // Start full dark   

        // Enemy AI Helper
        public bool canmove = true;
        /// <summary>
        /// Public flag that HelperCollision sets on every call: true while the helper is within
        /// half the enemy width.
        /// </summary>
        public bool helper_Collision;

        /// <summary>
        /// Set when Sleeping_AI finds walls below, left and right and cannot drop. The enemy then
        /// climbs one pixel per frame while trying to sidestep toward Destination.
        /// </summary>
        bool WorkAroundRightDown;

        /// <summary>
        /// Checked in the upward half of Sleeping_AI, where it makes the enemy step down one pixel
        /// per frame while trying to sidestep toward Destination.
        /// </summary>
        bool WorkAroundRightUp;

        #endregion

        #region Patrol Variables

        /// <summary>
        /// Spawn minus and plus Patrol_Ammount on both axes. The X parts bound the X patrol and the
        /// Y parts bound the Y patrol, and GoBack false means the enemy is heading toward the end
        /// bound.
        /// </summary>
        Vector2 PatrolStartPosition;
        Vector2 PatrolEndPostion;
        bool GoBack;

        #endregion

        #region Roam/Horizontal Variable

        // Sonar Destination
        Vector2 Destination;

        // Need to know that the enemy work around the wall
        bool Find;

        // Particulate System

        Puzzle puzzle;
       
        // Explosion colours for destroying enemy
        static readonly Color[] explosionColors = new Color[] { Color.White, Color.Transparent, Color.SteelBlue, Color.Snow, Color.SlateGray, Color.Gray };

        #endregion

        /// <summary>
        /// The texture is loaded through the content manager before the Width and Height lines that
        /// read its size. Patrol_Ammount is applied to both axes.
        /// </summary>
        public AdvancedEnemy(Vector2 Inital_Position, string What_to_Do, ContentManager content,ref Puzzle puzzle,float Patrol_Ammount)
        {
            AI.Add("Sleeping_Enemy", 1);
            AI.Add("RoamVertical_Enemy", 2);
            AI.Add("RoamHorizontal_Enemy", 3);
            
            AI.TryGetValue(What_to_Do, out Current_AI);

            // Gold marks the chasing kind and white the patrolling kinds. A plain sonar whose
            // colour equals this lights the enemy.
            if (Current_AI == 1)
            {
                enemy_Colour = Color.Gold;
            }
            else if (Current_AI == 2 || Current_AI == 3)
            {
                enemy_Colour = Color.White;
            }

            //load the content of the enemy texture
            enemy_Texture = content.Load<Texture2D>("Game/Enemy/Enemy");

            //set the original position - StartPosition = Original spawn point; position = enemy current position
            StartPosition = position = Inital_Position;

            // Example: a 100 by 80 texture gives Width 20 and Height 16, so the collision
            // half-extents are 10 and 8.
            Scale = 0.2f;
            Width = enemy_Texture.Width;
            Width *= Scale;
            Height = enemy_Texture.Height;
            Height *= Scale;

            Speed = new Vector2(4, 2);

            //texture is alive at the start of the game
            Alive = true;

            // Enemy isn't lit
            isLit = false;

            // Alpha starts at 0 and only rises while isLit is true.
            fade = 0;

            //enemy start moving in this direction
            GoBack = false;

            // Example: spawn (100, 50) with Patrol_Ammount 40 gives end (140, 90) and start (60,
            // 10). With 0, both bounds equal the spawn, so each patrol frame steps one pixel out
            // and straight back and the enemy stays in place.
            PatrolEndPostion = StartPosition + new Vector2(Patrol_Ammount, Patrol_Ammount);

            PatrolStartPosition = StartPosition - new Vector2(Patrol_Ammount, Patrol_Ammount);

            WallToTheLeft = false;
            WallToTheRight = false;
            WallToTheTop = false;
            WallToTheBottom = false;

            WorkAroundRightDown = false;
            WorkAroundRightUp = false;
            Find = false;

            // Kept so explosions can be placed in the puzzle's particle system array.
            this.puzzle = puzzle;
        }

        /// <summary>
        /// The order matters: movement comes first, then contact tests at the new position, then
        /// the fade step. enemykillcounter is passed by ref so the sonar test can increase the
        /// caller's count.
        /// </summary>
        public void Update(ref Player player, ref List<Wall> walls, ref Helper helper, ref int enemykillcounter)
        {

            if (Alive)
            {
                // Movement is allowed while canmove holds, or when the helper is gone and the
                // player's sonar is not a freeze sonar. canmove is cleared by a freeze sonar hit
                // or by helper overlap.
                if (canmove || (!helper.alive && !player.sonar.freezeSonar))
                {
                    // The chasing kind stays still until a sonar has touched it and set Find and
                    // Destination.
                    if (Current_AI == 1 && Find == true)
                    {
                        Sleeping_AI(ref walls);
                    }
                    else if (Current_AI == 2)
                    {
                        Vertical_AI(ref walls);
                    }
                    else if (Current_AI == 3)
                    {
                        Horizontal_AI(ref walls);
                    }
                }
                PlayerCollision(ref player, ref helper);
                SonarCollision(ref player.sonar, ref enemykillcounter);

                // The helper's sonar is tested after the player's, so if both overlap the enemy in
                // the same frame, the helper sonar's position ends up in Destination.
                if (helper.alive)
                {
                    SonarCollision(ref helper.sonar,ref enemykillcounter);
                   
                    // While player.sonar.freezeSonar is true, canmove is not recomputed here, so a
                    // freeze hit keeps the enemy still. Otherwise canmove becomes false only while
                    // the helper overlaps the enemy.
                    if(!player.sonar.freezeSonar)
                    canmove = HelperCollision(ref helper);
                }

                // Built before the fade step, so Draw shows the alpha from the previous frame's
                // fade value.
                enemy_FadeColour = new Color(enemy_Colour.R, enemy_Colour.G, enemy_Colour.B, fade);

                // If enemy is lit whiten it
                if (isLit)
                {
                    // fade only ever changes by 5 from 0, so it stays a multiple of 5 and hits 255
                    // and 0 exactly without wrapping. Rising from 0 to 255 takes 51 frames;
                    // reaching 255 clears isLit, and the alpha then falls back by 5 per frame.
                    if (fade < 255)
                    {
                        fade += 5;
                    }

                    if (fade >= 255)
                    {
                        isLit = false;
                    }
                }
                else if (!isLit && fade != 0)
                {
                    fade -= 5;
                }
            }          
        }

        /// <summary>
        /// The origin is the texture centre and the scale is Scale, so position is the drawn
        /// centre. The layer depth of 0.5 only matters if the batch sorts by depth.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (Alive)
            {
                spriteBatch.Draw(enemy_Texture, position, null, enemy_FadeColour, 0f, new Vector2(enemy_Texture.Width / 2, enemy_Texture.Height / 2),
                                 Scale, SpriteEffects.None, 0.5f);
            }
        }


        /// <summary>
        /// Lights the enemy when the player or the helper is within Width of its centre, and kills
        /// a player who is not invunerable and is within Width/2. Example: with Width 20, lighting
        /// happens under distance 20 and killing under 10.
        /// </summary>
        void PlayerCollision(ref Player player, ref Helper helper)
        {
            double distance = Vector2.Distance(position, player.position);
            double distance2 = Vector2.Distance(position, helper.position);

            if (distance < Width || distance2 < Width)
            {
                isLit = true;
            }

            if (!player.invunerable && distance < Width/2)
            {
                player.alive = false;

                // Explosion effect
                for (int e = 0; e < puzzle.particleSystem.Length; e++)
                {
                    if (!puzzle.particleSystem[e].IsActive)
                    {
                        puzzle.particleSystem[e] = new ParticleSystem(player.position, Vector2.Zero, 128, 32, 1
                                                                         * 128, 3,0.3f, explosionColors);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Contact means the two circles overlap: the distance between centres is under half the
        /// enemy width plus the sonar radius. Example: Width 20 and radius 50 give contact at any
        /// distance under 60.
        /// </summary>
        void SonarCollision(ref Sonar player_sonar, ref int enemyKillCounter)
        {
            // Every clause requires alive, so any sonar that is alive gets tested, whatever its
            // other flags are.
            if ((player_sonar.alive == true) || (player_sonar.alive == true && player_sonar.powerUp == true) 
                || (player_sonar.alive == true && player_sonar.deathSonar == true)||
                (player_sonar.alive == true && player_sonar.freezeSonar == true))
            {
                double distance = Vector2.Distance(position, player_sonar.position);
                double newDistance = Width / 2 + player_sonar.radius;

                if (distance < newDistance)
                {
                    //start moving to the player
                    Find = true;

                    Destination = new Vector2(0, 0);
                    // Destination is the sonar centre at the moment of contact, and it is
                    // refreshed on every frame the sonar still overlaps.
                    Destination = player_sonar.position;

                    // Any freeze or power-up sonar lights the enemy; a plain sonar lights it only
                    // when its colour equals enemy_Colour exactly.
                    if (player_sonar.sonar_Colour == enemy_Colour || ((player_sonar.alive == true && player_sonar.powerUp == true)) || player_sonar.freezeSonar)
                    {
                        isLit = true;
                    }

                        // The Alive check keeps the count from rising twice when both the player's
                        // and the helper's sonar are tested in one Update. After this, Update
                        // skips the enemy entirely.
                        if (player_sonar.deathSonar == true && Alive)
                        {
                            Alive = false;
                            enemyKillCounter++;
                            // Explosion effect
                            for (int e = 0; e < puzzle.particleSystem.Length; e++)
                            {
                                if (!puzzle.particleSystem[e].IsActive)
                                {
                                    // This explosion uses the enemy's own position and colour,
                                    // while the player's death uses explosionColors at the
                                    // player's position.
                                    puzzle.particleSystem[e] = new ParticleSystem(position, Vector2.Zero, 128, 32, 1
                                                                                     * 64, 3, 0.1f, enemy_Colour);
                                    break;
                                }
                            }
                        }
                        if (player_sonar.freezeSonar == true)
                        {
                            canmove = false;
                        }
                        
                        // Clearing every wall flag makes Sleeping_AI plan afresh toward the new
                        // Destination on each frame that a sonar overlaps.
                        WallToTheRight = false;
                        WallToTheLeft = false;
                        WallToTheTop = false;
                        WallToTheBottom = false;

                        WorkAroundRightDown = false;
                        WorkAroundRightUp = false;
                }
            }
        }

        /// <summary>
        /// Returns the new value for canmove: false while the helper's centre is within Width/2 of
        /// the enemy's, true otherwise. The same result is mirrored into helper_Collision.
        /// </summary>
        bool HelperCollision(ref Helper helper)
        {
            double distance = Vector2.Distance(position, helper.position);

            if (distance < Width / 2)
            {
                helper_Collision = true;
                return false;
            }
            else
            {
                helper_Collision = false;
                return true;
            }

        }

        /// <summary>
        /// Moves only X, one pixel per frame, between PatrolStartPosition.X and PatrolEndPostion.X,
        /// turning at a bound or when CollisionRight or CollisionLeft finds a wall. Both blocks can
        /// run in one frame, so the step that sets GoBack is followed at once by a step back.
        /// Example: with X at 139 and the bound at 140, the frame ends at 139.
        /// </summary>
        void Vertical_AI(ref List<Wall> walls)
        {
            if (position.X <= PatrolEndPostion.X && GoBack == false)
            {
                position.X += 1;

                if (CollisionRight(ref walls))
                {
                    GoBack = true;
                }
                // Reaching or passing the bound turns it back, also when the spawn X and the patrol
                // amount leave the bound part of a step away.
                if (position.X >= PatrolEndPostion.X)
                {
                    GoBack = true;
                }
            }

            // A wall on the left ends the return trip early, the same way a wall on the right ends
            // the outward one.
            if (position.X >= PatrolStartPosition.X && GoBack == true)
            {
                position.X -= 1;

                if (CollisionLeft(ref walls))
                {
                    GoBack = false;
                }
                if (position.X <= PatrolStartPosition.X)
                {
                    GoBack = false;
                }
            }
        }

        /// <summary>
        /// The same back-and-forth as Vertical_AI but on Y. It uses CollisionDown while moving
        /// toward the larger bound and CollisionUp on the way back.
        /// </summary>
        void Horizontal_AI(ref List<Wall> walls)
        {
            if (position.Y <= PatrolEndPostion.Y && GoBack == false)
            {
                position.Y += 1;

                if (CollisionDown(ref walls))
                {
                    GoBack = true;
                }
                if (position.Y >= PatrolEndPostion.Y)
                {
                    GoBack = true;
                }
            }

            if (position.Y >= PatrolStartPosition.Y && GoBack == true)
            {
                position.Y -= 1;

                if (CollisionUp(ref walls))
                {
                    GoBack = false;
                }
                if (position.Y <= PatrolStartPosition.Y)
                {
                    GoBack = false;
                }
            }

        }
        /// <summary>
        /// Moves one frame toward Destination and steers around walls by setting and clearing the
        /// wall flags. It has two independent if/else chains: the first handles a target below or
        /// level within 5 pixels, the second a target above or level. Both chains may move the
        /// enemy in the same frame.
        /// </summary>
        void Sleeping_AI(ref List<Wall> walls)
        {
            #region Need to know 3 in my straight line is free

            // Heading down: each free step also moves 2 pixels toward Destination.X if that side
            // is open, so the approach is diagonal. A blocked side sets its flag for the slide
            // branches.
            if (position.Y < Destination.Y && WallToTheBottom == false)
            {
                // if there's a wall don't move
                if (CollisionDown(ref walls) == false)
                {
                    position.Y += 1;
                    // A successful downward step clears the side flags, because walls met earlier
                    // may no longer be beside the enemy.
                    WallToTheLeft = WallToTheRight = false;

                    if (Destination.X > position.X)
                    {
                        //if there's a wall don't move
                        if (!CollisionRight(ref walls))
                        {
                            position.X += 2;
                        }
                        else
                        {
                            WallToTheRight = true;
                        }
                        
                    }
                    else if (Destination.X < position.X)
                    {
                        //if there's a wall don't move to the left
                        if (!CollisionLeft(ref walls))
                        {
                            position.X -= 2;
                        }
                        else
                        {
                            WallToTheLeft = true;
                        }
                    }
                }
                else
                    WallToTheBottom = true;
            }
            else if ((WallToTheBottom == true && WallToTheLeft == false) || (WallToTheRight == true && (WallToTheRight == false && WallToTheLeft == false)))
            {
                // Blocked below: slide left 2 pixels per frame. Each successful slide clears
                // WallToTheBottom so the next frame retries the downward step, and a left wall
                // sets WallToTheLeft so the next branch slides right instead.
                if (CollisionLeft(ref walls) == false && WallToTheLeft == false)
                {
                    position.X -= 2;
                    WallToTheBottom = false;
                }
                else
                {
                    WallToTheLeft = true;
                }
            }
            else if ((WallToTheBottom == true && WallToTheLeft == true && WallToTheRight == false) || (WallToTheLeft == true && (WallToTheRight == false && WallToTheLeft == false)))
            {
                // Blocked below and to the left: slide right the same way. A right wall as well
                // sets WallToTheRight, which leaves all three flags set.
                if (CollisionRight(ref walls) == false && WallToTheRight == false)
                {
                    position.X += 2;
                    WallToTheBottom = false;
                }
                else
                {
                    WallToTheRight = true;
                }
            }

            // this works around the right wall
            else if (WorkAroundRightDown == true)
            {
                // Escape mode: climb one pixel per frame and try a one-pixel sidestep toward
                // Destination.X. Once that side is free, the flags and the mode are cleared and
                // normal descent resumes.
                if (position.X < Destination.X)
                {
                    //if there's a wall above it, works round it
                    position.Y -= 1;
                    if (!CollisionRight(ref walls))
                    {
                        position.X += 1;
                        WallToTheRight = false;
                        WallToTheBottom = false;
                        WorkAroundRightDown = false;
                    }
                }
                if (position.X > Destination.X)
                {
                    //if there's a wall above it, works round it
                    position.Y -= 1;
                    if (!CollisionLeft(ref walls))
                    {
                        position.X -= 1;
                        WallToTheLeft = false;
                        WallToTheBottom = false;
                        WorkAroundRightDown = false;
                    }
                }
            }
            //else if there's wall to the bottom and on either side move down by 1
            else if (WallToTheBottom == true && WallToTheLeft == true && WallToTheRight == true && CollisionDown(ref walls) == false)
            {
                // All three sides are flagged but the way down has opened, so drop one pixel.
                position.Y += 1;
            }
            else if (WallToTheBottom == true && WallToTheLeft == true && WallToTheRight == true)
            {
                // Still boxed in below, so switch to the climbing escape mode from the next frame.
                WorkAroundRightDown = true;
            }
            #endregion

            #region Need to know 3 in my straight line is free
            else if (position.Y - 5 < Destination.Y && position.Y + 5 > Destination.Y)
            {
                //wall to the left, move to the right
                //wall to the right, move to left
                //wall to left & right, through the wall that is the smallest distance

                if ((position.X > Destination.X && WallToTheLeft == false) || (WallToTheRight == true && WallToTheLeft == false))
                {
                    // Within 5 pixels of Destination.Y, close in on X at 2 pixels per frame. Go
                    // left when the target is to the left or the right side is flagged, and right
                    // in the mirror case.
                    if (CollisionLeft(ref walls) == false)
                    {
                        position.X -= 2;
                    }
                    else
                    {
                        WallToTheLeft = true;
                    }
                }
                else if ((position.X < Destination.X && WallToTheRight == false) || (WallToTheLeft == true && WallToTheRight == false))
                {
                    if (CollisionRight(ref walls) == false)
                    {
                        position.X += 2;
                    }
                    else
                    {
                        WallToTheRight = true;
                    }
                }
                else if (WallToTheLeft == true && WallToTheRight == true)
                {
                    // With walls on both sides, shift one pixel up if the first wall in the list
                    // is nearer to Destination than the last, otherwise one pixel down. Then clear
                    // any side flag whose edge is now free.
                    if (Vector2.Distance(walls[0].Position, Destination) < Vector2.Distance(walls[walls.Count - 1].Position, Destination))
                    {
                        position.Y -= 1;
                    }
                    else
                    {
                        position.Y += 1;
                    }
                    if (CollisionLeft(ref walls) == false)
                    {
                        WallToTheLeft = false;
                    }
                    if (CollisionRight(ref walls) == false)
                    {
                        WallToTheRight = false;
                    }
                }
            }
            #endregion

            #region Need to know 3 spaces after the first free collum
            // If player is above the enemy
            if (position.Y > Destination.Y && WallToTheTop == false)
            {
                //if there is wall above it, don't go through it
                if (!CollisionUp(ref walls))
                {
                    // Heading up one pixel per frame. Unlike the downward step there is no
                    // sideways move here, and a top wall sets WallToTheTop for the slide branches.
                    position.Y -= 1;
                    WallToTheLeft = WallToTheRight = false;

                }
                else
                {
                    WallToTheTop = true;
                }
            }
            else if ((WallToTheTop == true && WallToTheLeft == false) || (WallToTheRight == true && (WallToTheRight == false && WallToTheLeft == false)))
            {
                // Blocked above: slide left 2 pixels, clearing WallToTheTop on each success so the
                // next frame retries upward. A left wall sends the enemy to the right-slide
                // branch.
                if (CollisionLeft(ref walls) == false && WallToTheLeft == false)
                {
                    position.X -= 2;
                    WallToTheTop = false;
                }
                else
                {
                    WallToTheLeft = true;
                }
            }
            else if ((WallToTheTop == true && WallToTheLeft == true && WallToTheRight == false) || (WallToTheLeft == true && (WallToTheRight == false && WallToTheLeft == false)))
            {
                // Blocked above and to the left: slide right; a right wall sets the last remaining
                // flag.
                if (CollisionRight(ref walls) == false && WallToTheRight == false)
                {
                    position.X += 2;
                    WallToTheTop = false;
                }
                else
                {
                    WallToTheRight = true;
                }
            }

            // If there is a wall to the top, left and right, move back first
            else if (WorkAroundRightUp == true)
            {
                // Downward escape: step one pixel down and try a one-pixel sidestep toward
                // Destination.X, clearing the side and bottom flags once the sidestep succeeds.
                if (position.X < Destination.X)
                {
                    position.Y += 1;
                    if (!CollisionRight(ref walls))
                    {
                        position.X += 1;
                        WallToTheRight = false;
                        WallToTheBottom = false;
                        WorkAroundRightDown = false;
                    }
                }
                if (position.X > Destination.X)
                {
                    position.Y += 1;
                    if (CollisionLeft(ref walls) == false)
                    {
                        position.X -= 1;
                        WallToTheLeft = false;
                        WallToTheBottom = false;
                        WorkAroundRightDown = false;
                    }
                }
            }
            else if (WallToTheTop == true && WallToTheLeft == true && WallToTheRight == true)
            {
                // Boxed in above, left and right: climb only once the way up is clear, and
                // otherwise wait.
                if (CollisionUp(ref walls) == false)
                {
                    position.Y -= 1;
                }
            }
            else if (WallToTheTop == true && WallToTheLeft == true && WallToTheRight == true)
            {
                WorkAroundRightUp = true;
            }
            #endregion

            #region Need to know 3 in my straight line is free
            else if (position.Y - 5 < Destination.Y && position.Y + 5 > Destination.Y)
            {
                //wall to the left, move to the right
                //wall to the right, move to left
                //wall to left & right, through the wall that is the smallest distance

                if ((position.X > Destination.X && WallToTheLeft == false) || (WallToTheRight == true && WallToTheLeft == false))
                {
                    // The same level-band steering as in the first chain, run when none of the
                    // upward branches matched.
                    if (CollisionLeft(ref walls) == false)
                    {
                        position.X -= 2;
                    }
                    else
                    {
                        WallToTheLeft = true;
                    }
                }
                else if ((position.X < Destination.X && WallToTheRight == false) || (WallToTheLeft == true && WallToTheRight == false))
                {
                    if (CollisionRight(ref walls) == false)
                    {
                        position.X += 2;
                    }
                    else
                    {
                        WallToTheRight = true;
                    }
                }
                else if (WallToTheLeft == true && WallToTheRight == true)
                {
                    if (Vector2.Distance(walls[0].Position, Destination) < Vector2.Distance(walls[walls.Count - 1].Position, Destination))
                    {
                        position.Y -= 1;
                    }
                    else
                    {
                        position.Y += 1;
                    }
                    if (CollisionLeft(ref walls) == false)
                    {
                        WallToTheLeft = false;
                    }
                    if (CollisionRight(ref walls) == false)
                    {
                        WallToTheRight = false;
                    }
                }
            }
        #endregion
        }

        /// <summary>
        /// True when a wall's vertical span strictly contains the enemy's bottom edge and its
        /// horizontal span reaches across the enemy's right or left edge. Walls are treated as
        /// centred on Position. Example: an enemy at (100, 100) of size 20 has its bottom edge at
        /// 110; a 40 by 20 wall at (105, 115) spans Y 105 to 125 and X 85 to 125, so the result is
        /// true.
        /// </summary>
        bool CollisionDown(ref List<Wall> walls)
        {
            for (int i = 0; i < walls.Count; i++)
            {
                if ((walls[i].Position.Y - walls[i].heightTexture / 2) < position.Y + Height / 2 && (walls[i].Position.Y + walls[i].heightTexture / 2) > position.Y + Height / 2)
                {
                    if ((walls[i].Position.X - walls[i].widthTexture / 2) < position.X - 1 + Width / 2 && (walls[i].Position.X + walls[i].widthTexture / 2) > position.X + Width / 2 ||
                        (walls[i].Position.X + walls[i].widthTexture / 2) > position.X + 1 - Width / 2 && (walls[i].Position.X - walls[i].widthTexture / 2) < position.X - Width / 2)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The same test as CollisionDown, but at the top edge, position.Y minus Height/2.
        /// </summary>
        bool CollisionUp(ref List<Wall> walls)
        {
            for (int i = 0; i < walls.Count; i++)
            {
                if ((walls[i].Position.Y + walls[i].heightTexture / 2) > position.Y - Height / 2 && (walls[i].Position.Y - walls[i].heightTexture / 2) < position.Y - Height / 2)
                {
                    if ((walls[i].Position.X - walls[i].widthTexture / 2) < position.X - 1 + Width / 2 && (walls[i].Position.X + walls[i].widthTexture / 2) > position.X + Width / 2 ||
                        (walls[i].Position.X + walls[i].widthTexture / 2) > position.X + 1 - Width / 2 && (walls[i].Position.X - walls[i].widthTexture / 2) < position.X - Width / 2)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The horizontal mirror of the vertical tests: the wall's X span must strictly contain the
        /// enemy's right edge, and its Y span must reach across the enemy's bottom or top edge. An
        /// empty list returns false, so with no walls every move is allowed.
        /// </summary>
        bool CollisionRight(ref List<Wall> walls)
        {
            for (int i = 0; i < walls.Count; i++)
            {
                if ((walls[i].Position.X - walls[i].widthTexture / 2) < position.X + Width / 2 && (walls[i].Position.X + walls[i].widthTexture / 2) > position.X + Width / 2)
                {
                    if ((walls[i].Position.Y - walls[i].heightTexture / 2) < position.Y - 1 + Height / 2 && (walls[i].Position.Y + walls[i].heightTexture / 2) > position.Y + Height / 2 ||
                        (walls[i].Position.Y + walls[i].heightTexture / 2) > position.Y + 1 - Height / 2 && (walls[i].Position.Y - walls[i].heightTexture / 2) < position.Y - Height / 2)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The same test as CollisionRight, but at the left edge, position.X minus Width/2. Each
        /// edge test scans the whole wall list, and Sleeping_AI may call several of them per frame.
        /// </summary>
        bool CollisionLeft(ref List<Wall> walls)
        {
            for (int i = 0; i < walls.Count; i++)
            {
                if ((walls[i].Position.X + walls[i].widthTexture / 2) > position.X - Width / 2 && (walls[i].Position.X - walls[i].widthTexture / 2) < position.X - Width / 2)
                {
                    if ((walls[i].Position.Y - walls[i].heightTexture / 2) < position.Y - 1 + Height / 2 && (walls[i].Position.Y + walls[i].heightTexture / 2) > position.Y + Height / 2 ||
                        (walls[i].Position.Y + walls[i].heightTexture / 2) > position.Y + 1 - Height / 2 && (walls[i].Position.Y - walls[i].heightTexture / 2) < position.Y - Height / 2)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
