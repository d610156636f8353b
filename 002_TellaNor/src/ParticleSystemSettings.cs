using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	// parameters of one particle effect; speeds in pixels per second, angles in radians, times in seconds
	public class ParticleSystemSettings
	{
		public string name;
		public string TextureFilename;

		public int MinNumParticles;
		public int MaxNumParticles;

		public float MinDirectionAngle = 0.0f;
		public float MaxDirectionAngle = (float)(2.0 * Math.PI);

		public float MinInitialSpeed;
		public float MaxInitialSpeed;

		public float MinAccelerationScale;
		public float MaxAccelerationScale;
		// velocity at the end of life as a share of the initial one
		public float EndVelocity = 1.0f;
		public Vector2 MinAccelerationVector;
		public Vector2 MaxAccelerationVector;

		public float EmitterVelocitySensitivity;

		public float MinRotationSpeed;
		public float MaxRotationSpeed;

		public float MinLifetime = 1.0f;
		public float MaxLifetime = 1.0f;

		public float MinSize = 1.0f;
		public float MaxSize = 1.0f;

		public Vector2 Gravity;

		public Blend SourceBlend = Blend.SourceAlpha;
		public Blend DestinationBlend = Blend.InverseSourceAlpha;

		public Color color = Color.White;
	}
}
