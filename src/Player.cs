/*
 * Models the player's ship on a tile level. Initialize loads textures, sets movement and timer
 * defaults and builds a central hit box, and it must run before Update or Draw. Each Update first
 * pushes the ship out of impassable tiles, then ticks the power-up, mine and trap timers and turns
 * the left stick into velocity. It then adds trail particles to the puzzle's shared pool, fires at
 * most one sonar, drives rumble, moves and turns the ship, and advances a live sonar. Timers
 * assume 60 updates per second. UpdateSonarCounter hands the accumulated shot counts to a caller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace SYBETRO
{
    class Player
    {
        Texture2D ship_texture;
        Texture2D sonar_texture;
        /// <summary>
        /// Draw scale of the ship; Width and Height are stored already multiplied by it.
        /// </summary>
        const float SCALE = 0.5f;

        public Vector2 position;
        public Vector2 originalPos;
        public Vector2 origin;
        public float rotation;
        public float depth;
        public bool alive;
        public bool connected;
        public Vector2 velocity;
        /// <summary>
        /// Per-axis multiplier for stick input. Y is negative because pushing the stick up gives
        /// positive Y while up the screen is negative Y. The speed power-up doubles both, to (8,
        /// -8).
        /// </summary>
        public Vector2 speed;
        public bool canmove;
        public bool canfire;
        public bool inverse;
        /// <summary>
        /// Seconds left before firing is re-enabled after canfire is cleared; it resets to 5 when
        /// it runs out.
        /// </summary>
        public float nosonar_trap_timer;
        /// <summary>
        /// Seconds left of inverted steering while inverse is set; it resets to 5 when it runs out.
        /// </summary>
        public float inverse_trap_timer;
        /// <summary>
        /// Pad state from the previous Update, so shots fire only on the frame a trigger or button
        /// goes down.
        /// </summary>
        GamePadState previousState;
        /// <summary>
        /// Shots fired since the last UpdateSonarCounter call.
        /// </summary>
        public int sonarCounter;
        public float Width;
        public float Height;
        /// <summary>
        /// Seconds of rumble so far; rumble runs while vibration is set and this value is under
        /// 0.2.
        /// </summary>
        public float VibrationTime;
        public bool vibration;
        float previousBottom;
        public bool triggerpressed;
        /// <summary>
        /// Set while a power-up sonar is out. It blocks the ordinary fire inputs and is cleared
        /// once that sonar is no longer alive.
        /// </summary>
        public bool superfired;
        /// <summary>
        /// Set by Puzzle when it builds the ship; nothing reads it yet.
        /// </summary>
        public int multiple;

        //POWER UP STUFF
        public int powerUp; // 4 = speed,5 = invunerable
        /// <summary>
        /// Seconds left of the speed power-up; it resets to 3 when the power-up ends.
        /// </summary>
        public float speed_Timer;
        /// <summary>
        /// Seconds left of invulnerability; it resets to 5 when the power-up ends.
        /// </summary>
        public float invunerable_Timer;
        public bool invunerable;
        /// <summary>
        /// Tint used by Draw: gold or green during power-ups 4 and 5, otherwise the colour of the
        /// last sonar fired.
        /// </summary>
        public Color player_Colour;

        //teleporter stuff
        public bool hitTeleporter;


        //MINE STUFF
        public bool froze;
        /// <summary>
        /// Updates spent frozen; the freeze ends on the 181st update.
        /// </summary>
        public int frozeCounter;
        public bool blind;
        /// <summary>
        /// Seconds spent blind, counted in 1/60 steps; blindness ends once this passes 5.
        /// </summary>
        public float blindCounter;
        public Sonar sonar;

        /// <summary>
        /// Hit box in unscaled texture pixels, offset from the texture's top-left corner.
        /// </summary>
        public Rectangle localBounds;

        /// <summary>
        /// Particle colours for the movement trail.
        /// </summary>
        private static readonly Color[] explosionColors =
                {
                    Color.White,
                    Color.AliceBlue
                };

        Level level;

        /// <summary>
        /// Holds the PlayerTrail particle pool that this ship writes into.
        /// </summary>
        Puzzle puzzle;

        public void Initialize(Level level, Vector2 startPos, ref Puzzle puzzle)
        {
            // Stops any rumble left running on the pad.
            GamePad.SetVibration(CurrentPlayer.getPIndex(), 0, 0);
            this.level = level;
            this.puzzle = puzzle;
            position = startPos;
            originalPos = startPos;
            rotation = 0;
            connected = true;
            velocity = new Vector2(0, 0);
            speed = new Vector2(4, -4);
            canmove = true;
            canfire = true;
            inverse = false;
            nosonar_trap_timer = 5.0f;
            inverse_trap_timer = 5.0f;
            alive = true;
            // Textures must be loaded here, because the size and origin below read ship_texture.
            LoadContent();
            sonar = new Sonar();
            sonar.sonar_Colour = Color.White;
            Width = ship_texture.Width;
            Height = ship_texture.Height;
            Width *= SCALE;
            Height *= SCALE;

            depth = 0.1f;

            //POWER UP STUFF
            powerUp = 0;
            speed_Timer = 3.0f;
            invunerable_Timer = 5.0f;
            player_Colour = Color.White;
            froze = false;
            frozeCounter = 0;

            //BB STUfF
            origin = new Vector2(ship_texture.Width / 2f, ship_texture.Height / 2f);

            // The hit box is the middle 30 percent of the texture on each axis. A 100 by 100
            // texture gives a 30 by 30 box at offset (35, 35).
            int width = (int)(ship_texture.Width * 0.3);
            int x = (ship_texture.Width - width) / 2;
            int height = (int)(ship_texture.Height * 0.3);
            int y = (ship_texture.Height - height) / 2;

            localBounds = new Rectangle(x, y, width, height);
        }

        void LoadContent()
        {
            ship_texture = level.Content.Load<Texture2D>("Game/Players/Ship");
            sonar_texture = level.Content.Load<Texture2D>("Game/Weapons/Sonar");
        }

        public void Disconnect()
        {
            ship_texture = null;
            connected = false;
        }

        public void Update(GamePadState gamePadState, Vector2 screenSize, GamePadState initalState)
        {
            // Collisions are resolved against the position from the previous update's move, before
            // this update's input moves the ship again.
            HandleCollisions();


            //PUW STUFF
            if (powerUp == 4)
            {
                // This is applied again on every update while the power-up lasts; 3 seconds at
                // 1/60 per update is 180 updates.
                speed = new Vector2(8, -8);
                speed_Timer -= 1.0f / 60.0f;
                player_Colour = Color.Gold;

                if (speed_Timer <= 0)
                {
                    speed = new Vector2(4, -4);
                    speed_Timer = 3.0f;
                    powerUp = 0;
                }
            }

            if (powerUp == 5)
            {
                // Invulnerability lasts 5 seconds, or 300 updates, and then clears along with the
                // power-up slot.
                invunerable = true;
                invunerable_Timer -= 1.0f / 60.0f;
                player_Colour = Color.LawnGreen;
                if (invunerable_Timer <= 0)
                {
                    invunerable = false;
                    invunerable_Timer = 5.0f;
                    powerUp = 0;
                }
            }

            //mine stuff
            if (froze)
            {
                frozeCounter += 1;
                if (frozeCounter > 180)
                {
                    froze = false;
                    frozeCounter = 0;
                }
            }


            if (blind)
            {
                blindCounter += 1.0f / 60.0f;
                if (blindCounter > 5)
                {
                    blind = false;
                    blindCounter = 0;
                }
            }

            if (!froze)
            {
                if (inverse == true)
                {

                    // Inverted controls negate both stick axes.
                    velocity.X = gamePadState.ThumbSticks.Left.X * speed.X * -1;
                    velocity.Y = gamePadState.ThumbSticks.Left.Y * speed.Y * -1;
                }
                else
                {
                    // A full stick deflection gives 4 pixels per update, or 8 with the speed
                    // power-up. Stick up is positive Y, and multiplied by -4 it moves the ship up
                    // the screen.
                    velocity.X = gamePadState.ThumbSticks.Left.X * speed.X;
                    velocity.Y = gamePadState.ThumbSticks.Left.Y * speed.Y;

                }

                if (velocity != Vector2.Zero)
                {
                    // Takes the first inactive slot of the shared trail pool, at most one per
                    // update; if every slot is active, no particle is added.
                    for (int i = 0; i < puzzle.PlayerTrail.Length; i++)
                    {
                        if (puzzle.PlayerTrail[i].IsActive == false)
                        {
                            puzzle.PlayerTrail[i] = new ParticleSystem(this.position, Vector2.Zero, 10, 32, 64, 2, 0.3f, this, explosionColors);
                            puzzle.PlayerTrail[i].position = this.position;
                            break;
                        }
                    }
                }
            }

            // Once the power-up sonar has died, the ordinary fire inputs work again.
            if (superfired && !sonar.alive)
            {
                superfired = false;
            }

            if (gamePadState.Triggers.Left >= .5)
            {
                // Fires only on the frame the trigger crosses 0.5, not while held. Power-ups 4 and
                // 5 are not sonar power-ups, so they fire nothing and stay set.
                if (previousState.Triggers.Left <= .5 && canfire)
                {
                    // A power-up sonar needs a stored power-up from 1 to 3 and no live sonar. Each
                    // kind fires at strength 2 and then empties powerUp.
                    if (powerUp > 0 && powerUp < 4 && !sonar.alive)
                    {
                        superfired = true;
                           //fire sonar wave
                           triggerpressed = true;
                           // The sonar starts ahead of the ship along its motion, offset by
                           // Width/3 times velocity. With Width 32 and velocity (4, 0) it spawns
                           // about 43 pixels to the right; when the ship is still, it spawns on
                           // the ship.
                           Vector2 pos = position + ((Width / 2) * (velocity - (velocity / 3)));
                           sonarCounter += 1;
                           if (powerUp == 1)
                           {
                               vibration = true;
                               VibrationTime = 0.0f;

                               sonar.Initialize(sonar_texture, pos, true, "death", 2);
                               sonar.sonar_Colour = Color.Red;
                               powerUp = 0;
                           }

                           if (powerUp == 2)
                           {
                               vibration = true;
                               VibrationTime = 0.0f;

                               sonar.Initialize(sonar_texture, pos, true, "super", 2);
                               sonar.sonar_Colour = Color.White;
                               powerUp = 0;
                           }

                           if (powerUp == 3)
                           {
                               vibration = true;
                               VibrationTime = 0.0f;

                               sonar.Initialize(sonar_texture, pos, true, "freeze", 2);
                               sonar.sonar_Colour = Color.CornflowerBlue;
                               powerUp = 0;
                           }
                    }
                    
                }
            }


            // Ordinary shots form one else-if chain, checked in the order right trigger, A, B, X,
            // Y, so at most one fires per update. Each calls Initialize on the same Sonar object
            // and differs only in colour and level gate: none for the trigger, Y above level 14, X
            // above 19, A above 24, B above 29.
            if (gamePadState.Triggers.Right >= .5 && previousState.Triggers.Right <= .5 && canfire && !superfired)
            {
                //fire sonar wave
                triggerpressed = true;
                sonar.sonar_Colour = Color.White;
                vibration = true;
                VibrationTime = 0.0f;
                Vector2 pos = position + ((Width / 2) * (velocity - (velocity / 3)));
                sonar.Initialize(sonar_texture, pos, true, "player", 0.8f);
                sonarCounter += 1;
            }
            else if (gamePadState.Buttons.A == ButtonState.Pressed && previousState.Buttons.A == ButtonState.Released
                && canfire && initalState.Buttons.A == ButtonState.Released && level.levelnumber > 24 && !superfired)
            {
                //fire sonar wave
                triggerpressed = true;
                // A and B also require that button to be released in initalState, the state the
                // caller passes in.
                sonar.sonar_Colour = Color.LawnGreen;
                vibration = true;
                VibrationTime = 0.0f;
                Vector2 pos = position + ((Width / 2) * (velocity - (velocity / 3)));
                sonar.Initialize(sonar_texture, pos, true, "player", 0.8f);
                sonarCounter += 1;
            }
            else if (gamePadState.Buttons.B == ButtonState.Pressed && previousState.Buttons.B == ButtonState.Released
                && canfire && initalState.Buttons.B == ButtonState.Released && level.levelnumber > 29 && !superfired)
            {
                //fire sonar wave
                triggerpressed = true;
                sonar.sonar_Colour = Color.Red;
                vibration = true;
                VibrationTime = 0.0f;
                Vector2 pos = position + ((Width / 2) * (velocity - (velocity / 3)));
                sonar.Initialize(sonar_texture, pos, true, "player", 0.8f);
                sonarCounter += 1;
            }
            else if (gamePadState.Buttons.X == ButtonState.Pressed && previousState.Buttons.X == ButtonState.Released
                && canfire && level.levelnumber > 19 && !superfired)
            {
                //fire sonar wave
                triggerpressed = true;
                sonar.sonar_Colour = Color.CornflowerBlue;
                vibration = true;
                VibrationTime = 0.0f;
                Vector2 pos = position + ((Width / 2) * (velocity - (velocity / 3)));
                sonar.Initialize(sonar_texture, pos, true, "player", 0.8f);
                sonarCounter += 1;
            }
            else if (gamePadState.Buttons.Y == ButtonState.Pressed && previousState.Buttons.Y == ButtonState.Released
                && canfire && level.levelnumber > 14 && !superfired)
            {
                //fire sonar wave
                triggerpressed = true;
                sonar.sonar_Colour = Color.Gold;
                vibration = true;
                VibrationTime = 0.0f;
                Vector2 pos = position + ((Width / 2) * (velocity - (velocity / 3)));
                sonar.Initialize(sonar_texture, pos, true, "player", 0.8f);
                sonarCounter += 1;
            }

            //player colour back to normal
            if (powerUp < 4)
            {
                // Without a timed power-up, the ship takes the colour of its last sonar and keeps
                // it until the next shot.
                player_Colour = sonar.sonar_Colour;
            }
              

            //changing shooting abilities
            if (canfire == false) //toggling of sonar
            {
                nosonar_trap_timer -= 1.0f / 60.0f;

                if (nosonar_trap_timer <= 0)
                {
                    nosonar_trap_timer = 5.0f;
                    canfire = true;
                }
            }

            if (inverse == true) //toggling of inverted controls
            {
                inverse_trap_timer -= 1.0f / 60.0f;

                if (inverse_trap_timer <= 0)
                {
                    inverse_trap_timer = 5.0f;
                    inverse = false;
                }
            }


            //vibration code
            if (vibration == true && VibrationTime < 0.2f)
            {
                // Rumble runs at full strength for 0.2 seconds, about 12 updates. A new shot sets
                // VibrationTime back to 0 and restarts it.
                VibrationTime += 1.0f / 60.0f;
                GamePad.SetVibration(CurrentPlayer.getPIndex(), 1f, 1f);
                if (VibrationTime >= 0.2f)
                {
                    vibration = false;
                }
            }
            else if (vibration == false && VibrationTime >= 0.2f)
            {
                // Runs on the update after rumble ends, turning the motors off and clearing the
                // timer.
                VibrationTime = 0.0f;
                GamePad.SetVibration(CurrentPlayer.getPIndex(), 0, 0);
            }


            // A frozen ship keeps its last velocity value but does not move.
            if (!froze)
                position = position + velocity;           


            // The heading changes only while the stick is off centre, so the ship keeps its last
            // facing when the stick is released, and GetAngle never gets a zero vector.
            if (gamePadState.ThumbSticks.Left.X != 0 || gamePadState.ThumbSticks.Left.Y != 0)
            {
                rotation = GetAngle(gamePadState.ThumbSticks.Left);
            }

            if (sonar.alive)
                sonar.Update();

            // Saved last, so the edge checks above always compare against the previous update.
            previousState = gamePadState;
        }

        /// <summary>
        /// Adds the shots since the last call to the caller's running total and restarts the count;
        /// a total of 3 with 2 new shots returns 5.
        /// </summary>
        public int UpdateSonarCounter(int challengeSonarCounter)
        {
            challengeSonarCounter += sonarCounter;
            sonarCounter = 0;

            return challengeSonarCounter;
        }
        // this code ensures that the ship sprite always points towards the direction it is going.
        float GetAngle(Vector2 ThumbStick)
        {
            float rotation = 0.0f;

            ThumbStick.Normalize();// Normalizes the direction the ship point, so that the angle can be calculated.

            // This test is false only when a component is NaN.
            if (ThumbStick.X >= 0 || ThumbStick.X <= 0 || ThumbStick.Y >= 0 || ThumbStick.Y <= 0)
            {
                // Gives the angle from straight up, clockwise positive: (0, 1) gives 0, (1, 0)
                // gives π/2, and (-1, 0) gives -π/2 because the result is mirrored for negative X.
                rotation = (float)Math.Acos(ThumbStick.Y);

                if (ThumbStick.X < 0)
                {
                    rotation = -rotation;
                }
            }
            return rotation;
        }

        //bounding box + collision stuff
        void HandleCollisions()
        {
            // Get the player's bounding rectangle and find neighboring tiles.
            Rectangle bounds = BoundingRectangle;
            // Tile indices covered by the hit box. Ceiling minus one keeps a right or bottom edge
            // that lies exactly on a tile boundary from reaching into the next tile.
            int leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            int rightTile = (int)Math.Ceiling(((float)bounds.Right / Tile.Width)) - 1;
            int topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            int bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / Tile.Height)) - 1;

            // For each potentially colliding tile,
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    // If this tile is collidable,
                    TileCollision collision = level.GetCollision(x, y);
                    if (collision != TileCollision.Passable)
                    {
                        // Determine collision depth (with direction) and magnitude.
                        Rectangle tileBounds = level.GetBounds(x, y);
                        // The push-out vector from GetIntersectionDepth; a zero result is skipped.
                        Vector2 depth = bounds.GetIntersectionDepth(tileBounds);

                        if (depth != Vector2.Zero)
                        {
                            // Only Impassable tiles move the ship. Other non-passable kinds are
                            // detected but left alone, and the push uses the axis with the smaller
                            // overlap, so the ship moves the least.
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // Resolve the collision along the shallow axis.
                            if (absDepthY < absDepthX)
                            {
                                
                                // Ignore platforms.
                                if (collision == TileCollision.Impassable)
                                {
                                    // Resolve the collision along the Y axis.
                                    position = new Vector2(position.X, position.Y + depth.Y);
                                    // Perform further collisions with the new bounds.
                                    bounds = BoundingRectangle;
                                }
                            }
                            else if (collision == TileCollision.Impassable) // Ignore platforms.
                            {
                                // Resolve the collision along the X axis.
                                position = new Vector2(position.X + depth.X, position.Y);
                                // Perform further collisions with the new bounds.
                                bounds = BoundingRectangle;
                            }
                        }
                    }
                }
            }

            // Save the new bounds bottom.
            previousBottom = bounds.Bottom;
        }

        public Rectangle BoundingRectangle
        {
            get
            {
                // Position minus the sprite origin gives the texture's top-left corner, and the
                // hit box offset is added to that; the box keeps localBounds' size.
                int left = (int)Math.Round(position.X - origin.X) + localBounds.X;
                int top = (int)Math.Round(position.Y - origin.Y) + localBounds.Y;

                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Drawn centred on position at half scale with layer depth 0.1; a live sonar is drawn
            // after it.
            spriteBatch.Draw(ship_texture, position, null, player_Colour, rotation, new Vector2(ship_texture.Width / 2, ship_texture.Height / 2), SCALE, SpriteEffects.None, depth);
            if (sonar.alive)
            {
                sonar.Draw(spriteBatch);

            }
        }

    }
}
