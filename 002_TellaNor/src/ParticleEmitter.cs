using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
  
namespace TellaNor
{
	/// <summary>
	/// Given a particle system, this class periodically emits new particles into
 	/// that system at a specified location.
	/// </summary>
	public class ParticleEmitter
	{
		#region Fields
		
		ParticleSystem particleSystem;
		
		float timeBetweenParticles;
		
		public Vector2 Position
		{
			get
			{
				return position;
			}
		}

		Vector2 position;
		
		/// Any time passed that wasn't enough to create a new particle
		/// is saved for the next frame
		float timeLeftOver;
		#endregion
		
		#region Constructor
		
		public ParticleEmitter( ParticleSystem particleSystem, float particlesPerSecond, Vector2 initialPosition ) {
			this.particleSystem = particleSystem;
			this.timeBetweenParticles = 1.0f / particlesPerSecond;
			this.position = initialPosition;
		}
		#endregion
		#region Methods
		
		/// <summary>
		/// Update should be called each frame. It emits as many new particles
		/// as the elapsed time allows, spread along the path from the previous
		/// position to the new one, and keeps the remaining time for the next frame.
		/// </summary>
		public void Update( GameTime gameTime, Vector2 newPosition )
		{
			if ( gameTime == null ){
				throw new ArgumentNullException( "gameTime" );
			}
			
			float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;

			if( timeDelta > 0 )
			{
				Vector2 velocity = ( newPosition - this.position ) / timeDelta;

				float timeToSpend = timeLeftOver + timeDelta;
				float currentTime = -timeLeftOver;
				
				while( timeToSpend > timeBetweenParticles )
				{
					currentTime += timeBetweenParticles;
					timeToSpend -= timeBetweenParticles;
					float mu = currentTime / timeDelta;
					
					Vector2 newParticlePos = Vector2.Lerp( this.position, newPosition, mu );
					
					particleSystem.AddParticles( newParticlePos, velocity );
				}
				
				this.timeLeftOver = timeToSpend;
			}
			
			this.position = newPosition;
	  	}
		#endregion
	}
}
