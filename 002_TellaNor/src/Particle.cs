/*
 * Holds one particle's motion and age. Update advances it by dt: velocity first, then position
 * from the new velocity, then rotation and age. Active stays true while TimeSinceStart is below
 * Lifetime.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;
  
namespace TellaNor
{
	/// <summary>
	/// Represents a single particle that will be drawn.
	/// </summary>
	public class Particle
	{
		
		#region Properties
		
		public Vector2 Position;
		
		public Vector2 Velocity;
		
		public Vector2 Acceleration;
		
		float lifetime;
		
		public float Lifetime
		{
			get
			{
				return lifetime;
			}
			
			set
			{
				lifetime = value;
			}
		}
		
		float timeSinceStart;
		
		public float TimeSinceStart
		{
			get
			{
				return timeSinceStart;
			}
			
			set
			{
				timeSinceStart = value;
			}
		}
		
		float scale;
		
		public float Scale
		{
			get
			{
				return scale;
			}
			
			set
			{
				scale = value;
			}
		}

		float rotation;
		
		public float Rotation
		{
			get
			{
				return rotation;
			}
			
			set
			{
				rotation = value;
			}
		}
		
		float rotationSpeed;
		
		public float RotationSpeed
		{
			get
			{
				return rotationSpeed;
			}
			
			set
			{
				rotationSpeed = value;
			}
		}

		/// <summary>
		/// A lifetime of 0 makes the particle inactive right after Initialize.
		/// </summary>
		public bool Active
		{
			get
			{
				return TimeSinceStart < Lifetime;
			}
		}
		
		#endregion
		
		#region Methods
		
		public void Initialize( Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed )
		{
			Position = position;
			Velocity = velocity;
			Acceleration = acceleration;
			Lifetime = lifetime;
			Scale = scale;
			RotationSpeed = rotationSpeed;
			
			TimeSinceStart = 0.0f;
			// Each particle starts at a random angle between 0 and 2π, while the caller sets only
			// the spin speed.
			Rotation = Dice.FloatBetween( 0.0f, (float)( 2.0 * Math.PI ) );
		}
		
		public void Update( float dt )
		{
			// Velocity changes before position moves: with v = (0,0), a = (0,2) and dt = 0.5, v
			// becomes (0,1) and the position moves 0.5 this step.
			Velocity += Acceleration * dt;

			Position += Velocity * dt;
			
			Rotation += RotationSpeed * dt;

			TimeSinceStart += dt;
		}
		#endregion
	}

}
