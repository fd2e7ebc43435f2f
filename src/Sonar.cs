/*
 * A sonar pulse that grows on each update, fades while lit, and dies when its time to live runs
 * out. Initialize sets the pulse's kind from the Owner string: "super", "death" and "freeze" each
 * set one flag, and any other owner sets none. Collision checks compare the distance between two
 * pulse centres with the sum of their radii. Draw shows the pulse only while it is lit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System;

namespace SYBETRO
{
	class Sonar
	{
		public Texture2D sonar_texture;
		public Vector2 position;
		public float depth;
		public float radius;
		public Color sonar_Colour;		
		public Color sonar_FadeColour;
		public float Width;
		public float Height;
		public float scale;
		public bool alive;
		public bool isLit;
		public byte fade;
		public String Owner;
		public float timetolive;
		public int refire;
		public bool powerUp;
		public bool deathSonar;
		public bool freezeSonar;
		public void Initialize(Texture2D texture, Vector2 startpos, bool Lit, string Who_Made, float TimeToLive)
		{

			position = startpos;
			alive = true;
			sonar_texture = texture;
			scale = 0.1f;
			Width = sonar_texture.Width;
			Height = sonar_texture.Height;
			depth = 0.2f;
			refire = 0;
			timetolive = TimeToLive;
			// Starts at the full texture width, then becomes (Width/2)*scale on the first Update;
			// for example, a 200-pixel texture gives 200 first, then 100*0.17 = 17.
			radius = Width;
			isLit = Lit;
			fade = 255;
			Owner = Who_Made;
			if (Owner == "super")
			{
				powerUp = true;				
			}
			else
			{
				powerUp = false;
			}
			if (Owner == "death")
			{
				deathSonar = true;				
			}
			else
			{
				deathSonar = false;
			}
			if (Owner == "freeze")
			{
				freezeSonar = true;				
			}
			else
			{
				freezeSonar = false;
			}
		}

		/// <summary>
		/// Clears the pulse's kind flag and resets the colour to white for the four named owners;
		/// any other owner keeps its colour.
		/// </summary>
		public void Die()
		{
			alive = false;
			isLit = false;
			if (Owner == "player")
			{
				sonar_Colour = Color.White;
			}

			if (Owner == "super")
			{
				powerUp = false;
				sonar_Colour = Color.White;
			}
			if (Owner == "death")
			{
				deathSonar = false;
				sonar_Colour = Color.White;
			}

			if (Owner == "freeze")
			{
				freezeSonar = false;
				sonar_Colour = Color.White;
			}
		}

		public void Update()
		{
			if (alive)
			{
				// Built from fade before this update's decrement, so drawing lags the fade by one
				// step.
				sonar_FadeColour = new Color(sonar_Colour.R, sonar_Colour.G, sonar_Colour.B, fade);

				if (isLit == true)
				{
					// fade is a byte, and the guard stops it wrapping from 0 to 255. From 255, the
					// pulse stays lit for 245 updates before it drops to 10.
					if (fade > 0)
					{
						fade--;
					}

					if (fade <= 10)
					{
						isLit = false;
					}
				}
				scale = scale + 0.07f;
				radius = (Width / 2) * scale;

				// Takes 1/60 off per update; for example, a TimeToLive of 2 lasts about 120
				// updates.
				timetolive = timetolive - 0.01666666666666f;
			}

			// Sits outside the alive check, so Die runs again on every update after the time is
			// spent.
			if (timetolive <= 0)
			{
				Die();
			}
		}

		public void CheckCollisionSonar(Sonar player_sonar)
		{
			double distance = Vector2.Distance(position, player_sonar.position);
			double Combined_Radius = (radius + player_sonar.radius);

			if (alive && player_sonar.alive)
			{
				// If the colours differ and the pulses overlap, the other pulse dies unless it is
				// super, death or freeze. The second branch already catches same-colour overlaps,
				// so the third fires only for an overlapping death or freeze pulse and also stops
				// this one.
				if (sonar_Colour != player_sonar.sonar_Colour && (distance) < Combined_Radius && !player_sonar.powerUp && !player_sonar.deathSonar && !player_sonar.freezeSonar)
				{
					player_sonar.Die();
				}
				else if (player_sonar.sonar_Colour == sonar_Colour && (distance) < Combined_Radius || (distance) < Combined_Radius && player_sonar.powerUp)
				{
					isLit = true;
				}
				else if ((player_sonar.sonar_Colour == sonar_Colour && (distance) < Combined_Radius) || (distance) < Combined_Radius && player_sonar.deathSonar || ((distance) < Combined_Radius && player_sonar.freezeSonar))
				{
					isLit = true;
					alive = false;
				}
			}
		}

		/// <summary>
		/// Only the sonar argument is read; this pulse lights when a live pulse of the same colour
		/// overlaps it.
		/// </summary>
		public void CheckCollisionPlayer(Player player, Sonar sonar)
		{
			double distance = Vector2.Distance(position, sonar.position);
			double Combined_Radius = (radius + sonar.radius);

			if (alive && sonar.alive &&
				sonar.sonar_Colour == sonar_Colour &&
				(distance) < Combined_Radius)
			{
				isLit = true;
			}
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			if (isLit)
				spriteBatch.Draw(sonar_texture, position, null, sonar_FadeColour, 0f, new Vector2(sonar_texture.Width / 2, sonar_texture.Height / 2), scale, SpriteEffects.None, depth);
		}
	}
}
