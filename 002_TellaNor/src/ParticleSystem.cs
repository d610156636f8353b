/*
 * Keeps a fixed pool of particles and a queue of the free ones. AddParticles takes particles from
 * the queue, Update advances the active ones and returns each one that expires, and Draw renders
 * the active ones with a blend state built in LoadContent. LoadContent must run before Draw, which
 * otherwise finds no texture and draws nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;

namespace TellaNor
{
	// a pool of particles emitted in bursts by the rules of its settings
	public class ParticleSystem
	{
		/// <summary>
		/// Blend states are shared between systems and keyed by the settings object itself, so
		/// systems built from the same settings instance reuse one BlendState.
		/// </summary>
		private static Dictionary<ParticleSystemSettings, BlendState> blendStates = new Dictionary<ParticleSystemSettings, BlendState>();

		private ParticleSystemSettings settings;
		private Particle[] particles;
		private Queue<Particle> freeParticles;
		private Texture2DWrapper textureWrapper;
		private BlendState blendState;

		// room for howManyEffects bursts at a time
		public ParticleSystem(ParticleSystemSettings settings, int howManyEffects)
		{
			this.settings = settings;
			// Example: room for 3 effects with MaxNumParticles 20 gives 60 particles, all queued
			// as free.
			particles = new Particle[howManyEffects * settings.MaxNumParticles];
			freeParticles = new Queue<Particle>(particles.Length);
			for (int i = 0; i < particles.Length; i++)
			{
				particles[i] = new Particle();
				freeParticles.Enqueue(particles[i]);
			}
		}

		public void LoadContent()
		{
			textureWrapper = ContentProxy.GetTexture2D(settings.TextureFilename, false);
			if (!blendStates.TryGetValue(settings, out blendState))
			{
				blendState = new BlendState();
				blendState.ColorSourceBlend = blendState.AlphaSourceBlend = settings.SourceBlend;
				blendState.ColorDestinationBlend = blendState.AlphaDestinationBlend = settings.DestinationBlend;
				blendStates.Add(settings, blendState);
			}
		}

		public void AddParticles(Vector2 where, Vector2 velocity)
		{
			int count = Dice.IntBetween(settings.MinNumParticles, settings.MaxNumParticles);
			// A burst stops early when the pool runs out, so overlapping bursts may get fewer
			// particles than were rolled.
			for (int i = 0; i < count && freeParticles.Count > 0; i++)
			{
				InitializeParticle(freeParticles.Dequeue(), where, velocity);
			}
		}

		private void InitializeParticle(Particle p, Vector2 where, Vector2 emitterVelocity)
		{
			ParticleSystemSettings s = settings;
			float angle = Dice.FloatBetween(s.MinDirectionAngle, s.MaxDirectionAngle);
			Vector2 direction = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
			float lifetime = Dice.FloatBetween(s.MinLifetime, s.MaxLifetime);
			// The EndVelocity term spreads the change over the particle's life. With no other
			// acceleration, EndVelocity 0.5 and a lifetime of 2 add -0.25 times the velocity per
			// second, so the speed halves over the two seconds.
			Vector2 velocity = direction * Dice.FloatBetween(s.MinInitialSpeed, s.MaxInitialSpeed)
				+ emitterVelocity * s.EmitterVelocitySensitivity;
			// the factory fills only the fields of the chosen acceleration mode, the others add nothing
			Vector2 acceleration = direction * Dice.FloatBetween(s.MinAccelerationScale, s.MaxAccelerationScale)
				+ new Vector2(Dice.FloatBetween(s.MinAccelerationVector.X, s.MaxAccelerationVector.X),
				              Dice.FloatBetween(s.MinAccelerationVector.Y, s.MaxAccelerationVector.Y))
				+ velocity * (s.EndVelocity - 1.0f) / lifetime
				+ s.Gravity;
			p.Initialize(where, velocity, acceleration, lifetime,
			             Dice.FloatBetween(s.MinSize, s.MaxSize),
			             Dice.FloatBetween(s.MinRotationSpeed, s.MaxRotationSpeed));
		}

		public void Update(int msElapsed)
		{
			// Milliseconds to seconds; 16 ms gives 0.016.
			float dt = msElapsed / 1000.0f;
			foreach (Particle p in particles)
			{
				if (p.Active)
				{
					p.Update(dt);
					if (!p.Active)
					{
						// A particle returns to the free queue on the update in which it turns
						// inactive.
						freeParticles.Enqueue(p);
					}
				}
			}
		}

		public void Draw(SpriteBatch sb, Matrix transform)
		{
			Texture2D texture = textureWrapper != null ? textureWrapper.GetTexture() : null;
			if (texture == null)
			{
				return;
			}
			// The origin is the texture centre, so particles rotate and scale around it.
			Vector2 origin = new Vector2(texture.Width / 2, texture.Height / 2);

			sb.Begin(SpriteSortMode.Deferred, blendState, null, null, null, null, transform);
			foreach (Particle p in particles)
			{
				if (!p.Active)
				{
					continue;
				}
				// fades in and out over the particle's life and grows a little
				float t = p.TimeSinceStart / p.Lifetime;
				// t runs from 0 to 1. 4t(1-t) is 0 at birth and at death and 1 at t=0.5, and
				// t=0.25 gives 0.75. The scale grows from 0.75 to 1 times the particle's own.
				Color c = settings.color * (4.0f * t * (1.0f - t));
				sb.Draw(texture, p.Position, null, c, p.Rotation, origin, p.Scale * (0.75f + 0.25f * t), SpriteEffects.None, 0.0f);
			}
			sb.End();
		}

		public bool IsFinished()
		{
			// True when every particle is in the free queue, which also holds before the first
			// burst.
			return freeParticles.Count == particles.Length;
		}
	}
}
