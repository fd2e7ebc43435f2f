using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System;

namespace SYBETRO
{
    /// <summary>
    /// Companion controlled by the second gamepad; it moves, spins and fires a limited number of
    /// sonar pulses with rumble feedback.
    /// </summary>
    class Helper
    {
        const float SCALE = 0.3f;

        // Holds helpers texture
        public Texture2D helper_texture; 
        public Texture2D sonar_texture;

        // Holds Helpers current x,y position
        public Vector2 position;
        // Helper Rotation Attribute
        public float rotation;
        public float depth;

        // True if helper is alive
        public bool alive;    
        // True if Helper Object is being used for Gameplay    
        public bool connected;
        public bool startpressed;

        // Holds Helper current velocity
        public Vector2 velocity; 
        // Helpers speed attribute
        public Vector2 speed; 
        // Helpers origin
        public Vector2 origin; 

        /// <summary>
        /// Remaining sonar shots; once it reaches 0, Update clears canfire and neither trigger
        /// fires again.
        /// </summary>
        public int sonar_Counter = 3;

        public bool canmove;
        public bool canfire;

        public Sonar sonar = new Sonar();

        /// <summary>
        /// Last frame's pad state, so a trigger counts only on the frame it crosses 0.5, not every
        /// frame it is held.
        /// </summary>
        private GamePadState previousState;

        // Width and Height of the actual sprite with scale factors applied
        public float Width;
        public float Height;

        public float VibrationTime;
        public bool vibration;

        public Color colour;
        public Rectangle localBounds;

        // Use this method to initialize a Helper 
        public void Initialize(Vector2 startpos, bool cont, ContentManager content)
        {
            position = startpos;
            connected = cont;

            velocity = new Vector2(0.0f, 0.0f);
            // Y is negative because the thumbstick Y axis points up while screen Y grows downward;
            // stick (1, 1) gives velocity (2, -2).
            speed = new Vector2(2, -2);

            canmove = true;
            canfire = true;

            alive = true;

            // Load From Multiple Paths in Content Folder
            helper_texture = content.Load<Texture2D>(@"Game\Players\Helper");

            colour = Color.White;

            sonar_texture = content.Load<Texture2D>(@"Game\Weapons\Sonar");

            // Determine the origin of the Helper
            origin = new Vector2(helper_texture.Width / 2f, helper_texture.Height / 2f);

            sonar = new Sonar();
            sonar.alive = false;
            sonar.sonar_Colour = Microsoft.Xna.Framework.Color.White;

            // Width and Height are the scaled sprite size, e.g. a 100 px texture gives 30.
            Width = helper_texture.Width;
            Height = helper_texture.Height;
            Width = Width * SCALE;
            Height = Height * SCALE;

            depth = 0.1f;
        }

        // Use to disconnect helper etc.
        public void Disconnect()
        {
            helper_texture = null;

            connected = false;
            alive = false;
        }

        // Use to Update Helpers Movement
        public void Update(GamePadState gamePadState, Vector2 screenSize)
        {
            velocity.X = gamePadState.ThumbSticks.Left.X * speed.X;
            velocity.Y = gamePadState.ThumbSticks.Left.Y * speed.Y;

            if (sonar_Counter <= 0)
            {
                canfire = false;
            }			

            // Right Trigger == Fire (only when trigger first pressed)
			if (gamePadState.Triggers.Right >= 0.5f)
			{
				// Fires only if the trigger was at or below 0.5 last frame, no pulse is alive, and
				// shots remain; holding the trigger fires once.
				if (previousState.Triggers.Right <= 0.5f && canfire == true && sonar.alive == false && sonar_Counter > 0)
				{
					vibration = true;
					VibrationTime = 0;
                    sonar.Initialize(sonar_texture, position, true, "super", 2.0f);
                    sonar_Counter --;
				}
			}

			// Left Trigger == Fire (only when trigger first pressed)
			if (gamePadState.Triggers.Left >= 0.5f)
			{
				// Same rule as the right trigger, so both triggers share one counter and one live
				// pulse.
				if (previousState.Triggers.Left <= 0.5f && canfire == true && sonar.alive == false && sonar_Counter > 0)
				{
					vibration = true;
					VibrationTime = 0;
                    sonar.Initialize(sonar_texture, position, true, "super", 2.0f);
                    sonar_Counter --;
				}
			}


			if (vibration == true)
			{
				// Rumble runs for about 0.2 s, counted as 1/60 s per Update call, so it assumes 60
				// updates a second: 12 frames.
				if (VibrationTime < 0.2f)
				{
					VibrationTime += 1.0f / 60.0f;
					GamePad.SetVibration(CurrentPlayer.getHIndex(), 1f, 1f);

					if (VibrationTime >= 0.2f)
					{
                        vibration = false;
					}
				}
			}
			else
			{
				// Stops the motors once after a pulse's rumble ends; resetting VibrationTime keeps
				// this from running every frame.
				if (VibrationTime >= 0.2f)
				{
					VibrationTime = 0;
					GamePad.SetVibration(CurrentPlayer.getHIndex(), 0f, 0f);
				}
			}
            
            // Update Position
            position += velocity;

            // Update Helper Rotation
            rotation += 0.1f;

            if (sonar.alive == true)
            {
                sonar.Update();
            }

            // Must be stored last so the trigger edge checks above compare against the previous
            // frame.
            previousState = gamePadState;
        }

        // Bounding rectangle of the Helper in world space
        public Rectangle BoundingRectangle
        {
            get
            {
                // localBounds is relative to the drawn sprite's top-left corner, which is position
                // minus origin at the drawing scale.
                int left = (int)Math.Round(position.X - origin.X * SCALE) + localBounds.X;
                int top = (int)Math.Round(position.Y - origin.Y * SCALE) + localBounds.Y;

                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }

        // Use this Method to draw Helpers sprite
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(helper_texture, position, null, colour, rotation,
                new Vector2(helper_texture.Width / 2, helper_texture.Height / 2), SCALE, SpriteEffects.None, depth);
            

				if (sonar.alive == true)
				{
					sonar.Draw(spriteBatch);
				}
        }
    }
}
