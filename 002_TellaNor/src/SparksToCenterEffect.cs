/*
 * Animates a burst of 80 sparks scattered around a point, each sliding toward that point while
 * stepping through the frames of a sprite sheet. Init scatters the particles with Dice, gives each
 * a velocity aimed at the center and a random starting frame, and refreshes the texture; Update
 * moves the particles and advances frames, and the effect finishes once every particle has passed
 * its last frame.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace TellaNor
{
    class SparksToCenterEffect : GraphicsEffect
    {

        #region Private routines

        public override void ReloadResources()
        {
            if (sparkWrapper != null)
            {
                // Refetches the texture from the wrapper; Init also calls this so a reused
                // instance draws with the current texture.
                spark = sparkWrapper.GetTexture();
            }
        }

        protected Texture2D spark;
        protected Texture2DWrapper sparkWrapper;
        private int frame;
        private Color color = Color.White;
        private Vector2 position;
        private bool finished;
        /// <summary>
        /// Particle_t entries are values held in a fixed array, so Init overwrites them in place on
        /// every reuse.
        /// </summary>
        private Particle_t [] particles = new Particle_t [80];
        private int elapsed;

        public void Init(Color color, Vector2 pos)
        {
            elapsed = 0;
            frame = 0;
            finished = false;
            this.color = color;
            position = pos;
            for (int i = 0; i < particles.Length; i++)
			{
                particles[i].pos.X = pos.X + 50.0f - Dice.RandomValue(90);
                particles[i].pos.Y = pos.Y + 100.0f - Dice.RandomValue(120);
                particles[i].src.Width = 16;
                particles[i].src.Height = 16;
                Vector2 score = particles[i].pos - pos;
                // Velocity covers the particle's offset in 16 steps of 33 ms: a particle 48 px
                // right of the center moves at -48/528 ≈ -0.091 px per ms and arrives after 528
                // ms, then keeps going past it.
                particles[i].vel.X = -score.X / (16 * 33.0f);
                particles[i].vel.Y = -score.Y / (16 * 33.0f);
                int frame = Dice.RandomValue(15);
                SetFrame(i, frame);
			}
            ReloadResources();
        }
        public SparksToCenterEffect(Color color, Vector2 pos)
            :base()
        {
            effectType = GraphicsEffectType.GEFFECT_SPARKS_TO_CENTER;
            // The wrapper has to be set before Init, whose ReloadResources call would otherwise
            // leave spark null.
            sparkWrapper = ContentProxy.GetTexture2D("effects/spark", true);
            Init(color, pos);
        }

        public void SetFrame(int num, int frame)
        {
             // The sheet is read as four 16 px tiles per row: frame 5 gives X 16, Y 16, and frames
             // 0 to 15 cover a 4 by 4 grid.
             particles[num].src.X = (frame % 4) * 16; // this is the frame in the sprite texture that we want to draw
             particles[num].src.Y = (frame / 4) * 16; // this is the frame in the sprite texture that we want to draw
             particles[num].frame = frame;
        }

        #endregion
        #region GraphicsEffect overrides
        public override void Update(int tm)
        {
            elapsed += tm;
            // The loop consumes whole 33 ms steps so one long update catches up on several steps,
            // keeping the remainder for the next call.
            while (elapsed >= 33)
            {
                elapsed -=33;
                frame++;
                // Every second step, about every 66 ms, all particles advance one frame; a
                // particle starting at frame 10 needs 6 advances, about 396 ms, to reach 16.
                if (frame == 2)
                {
                    frame = 0;
                    for (int i = 0; i < particles.Length; i++)
                    {
                        SetFrame(i, particles[i].frame + 1);
                    }
                }
            }
            int remaining = 0;
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].pos = particles[i].pos + particles[i].vel * tm;
                // Frame 16 is past the last tile, so such particles are neither counted nor drawn.
                if (particles[i].frame < 16)
                {
                    remaining++;
                }
            }
            finished = remaining == 0;
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch sb)
        {

            for (int i = 0; i < particles.Length; i++)
            {
                if (particles[i].frame < 16)
                {
                    sb.Draw(spark, particles[i].pos, particles[i].src, color);
                }
            }
        }
        public override bool IsFinished()
        {
            return finished;
        }
        #endregion
    }
}
