/*
 * Draws a sprite over a dark smoke cloud at one position, both growing and fading as time passes.
 * Init resets all per-use state so a cached instance can be reused, and Update, fed elapsed
 * milliseconds, advances both drawers, grows them and gives both the same fading color before Draw
 * paints the cloud and then the sprite on top.
 */
using Microsoft.Xna.Framework;

namespace TellaNor
{
    class DarkCloudEffect:GraphicsEffect
    {
        public void Init(Microsoft.Xna.Framework.Vector2 pos, string spriteName, int maxCounter)
        {
            // The lifetime comes in 33 ms steps and is kept in milliseconds, so 30 becomes 990 ms;
            // a value of 0 ties the end to the sprite drawer's own Update result instead.
            this.maxCounter = maxCounter * 33;
            position = pos;
            finished = false;
            counter = 0;
            // A reused instance keeps its drawer and only switches the sprite name, so no new
            // drawer is built per use.
            if (spriteDrawer == null)
            {
                spriteDrawer = new SpriteDrawer(spriteName);
            }
            else
            {
                spriteDrawer.SetSpriteName(spriteName);
            }
            spriteDrawer.SetPosition(position);
            spriteDrawer.SetRotation(0);
            spriteDrawer.SetScale(0.5f);
            cloudDrawer.SetScale(1.0f);

        }

        private Vector2 position;
        private int counter;
        private SpriteDrawer spriteDrawer;
        private SpriteDrawer cloudDrawer;
        private bool finished;
        private Rectangle dst = new Rectangle(0, 0, 32, 32);

        private int maxCounter;
        private float baseDelta = 0.5f / 660;
        public DarkCloudEffect(Vector2 pos, string spriteName, int maxCounter)
            : base()
        {
            effectType = GraphicsEffectType.GEFFECT_DARK_CLOUD;
            // cloudDrawer has to be assigned before Init runs, because Init sets its scale and
            // would otherwise hit a null reference.
            cloudDrawer = new SpriteDrawer("effects/small_dark_smoke");
            Init(pos, spriteName, maxCounter);
        }

        public void SetColor(Color newColor)
        {
            spriteDrawer.SetColor(newColor);
        }

        public void SetAngle(float angle)
        {
            spriteDrawer.SetRotation(angle);
        }

        public void SetMaxCounter(int max)
        {
            maxCounter = max;
        }

        public override void Update(int tm)
        {
            counter += tm;
            if (maxCounter == 0)
            {
                finished = spriteDrawer.Update(tm);
                cloudDrawer.Update(tm);
            }
            else
            {
                cloudDrawer.Update(tm);
                spriteDrawer.Update(tm);
                finished = counter > maxCounter;
            }
            // baseDelta is scale per millisecond: over 660 ms the sprite grows by 0.5, from its
            // start of 0.5 to 1.0.
            float delta = baseDelta * tm;
            cloudDrawer.IncreaseScaleAngle(delta);
            spriteDrawer.IncreaseScale(delta);
            // Fades 5 color steps per 33 ms, multiplying before the integer division: at 660 ms
            // the value is 255 - 3300/33 = 155, and it reaches 0 at 1683 ms; the clamp keeps it a
            // valid index into the 0..255 table.
            int color = 255 - 5 * counter / 33;
            if (color < 0)
            {
                color = 0;
            } else if (color > 255)
            {
                color = 255;
            }
            spriteDrawer.SetColor(StaticData.transparent256[color]);
            cloudDrawer.SetColor(StaticData.transparent256[color]);

        }
        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch sb)
        {
            cloudDrawer.Draw(sb, position);
            spriteDrawer.Draw(sb, position);
        }
        public override bool IsFinished()
        {
            return finished;
        }


    }
}
