#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace SYBETRO
{
    /// <summary>
    /// A burst of particles flying out from one point: explosions, wall sparks and the ship's
    /// trail. The particles fade as the system's life runs down and stop when it runs out.
    /// Positions are world positions; drawing subtracts the camera.
    /// </summary>
    class ParticleSystem
    {
        #region Fields

        static Random random = new Random();

        Particle[] particles;
        float life;
        float size;

        /// <summary>
        /// Where the particles started, in world space.
        /// </summary>
        public Vector2 position;

        /// <summary>
        /// Seconds left; at 0 the system is free for reuse.
        /// </summary>
        public float lifeRemaining;

        #endregion

        #region Properties

        /// <summary>
        /// True while the particles are still alive.
        /// </summary>
        public bool IsActive
        {
            get { return lifeRemaining > 0; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// A burst of count particles flying out at between minSpeed and maxSpeed pixels a second,
        /// plus direction, each given one of the colours; size is how many seconds of movement each
        /// particle's streak shows.
        /// </summary>
        public ParticleSystem(Vector2 position, Vector2 direction, int count, float minSpeed, float maxSpeed,
                              float life, float size, params Color[] colors)
        {
            this.position = position;
            this.life = life;
            this.size = size;
            lifeRemaining = life;

            particles = new Particle[count];

            for (int i = 0; i < count; i++)
            {
                float angle = (float)(random.NextDouble() * MathHelper.TwoPi);
                float speed = minSpeed + (float)random.NextDouble() * (maxSpeed - minSpeed);

                particles[i].Position = position;
                particles[i].Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed + direction;
                particles[i].Color = colors[random.Next(colors.Length)];
            }
        }

        /// <summary>
        /// The ship's trail: the burst starts where the ship is and drifts back the way it came.
        /// </summary>
        public ParticleSystem(Vector2 position, Vector2 direction, int count, float minSpeed, float maxSpeed,
                              float life, float size, Player player, params Color[] colors)
            // The ship's velocity is in pixels a frame; half of it, a second, drifts the trail back.
            : this(player.position, direction - player.velocity * 30, count, minSpeed, maxSpeed, life, size, colors)
        {
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Moves the particles on and runs the life down.
        /// </summary>
        public void Update(float seconds)
        {
            lifeRemaining = Math.Max(lifeRemaining - seconds, 0);

            for (int i = 0; i < particles.Length; i++)
                particles[i].Position += particles[i].Velocity * seconds;
        }

        /// <summary>
        /// Draws each particle as a short streak in its colour, fading with the life left.
        /// </summary>
        public void Draw(LineBatch lineBatch, Vector2 camera)
        {
            float alpha = lifeRemaining / life;

            for (int i = 0; i < particles.Length; i++)
            {
                Color color = particles[i].Color;
                Vector2 head = particles[i].Position - camera;
                Vector2 tail = head - particles[i].Velocity * size;

                lineBatch.DrawLine(head, tail, new Color(color.R, color.G, color.B, (byte)(color.A * alpha)));
            }
        }

        #endregion
    }
}
