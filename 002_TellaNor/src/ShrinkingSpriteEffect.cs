/*
 * Draws one sprite whose scale changes linearly with elapsed milliseconds, growing for a positive
 * speed and shrinking for a negative one, in a color applied at draw time. Init resets all state,
 * so the factory can reuse a cached instance, and the effect ends when the sprite drawer's Update
 * reports it or after a limit set by SetMaxCounter.
 */
using Microsoft.Xna.Framework;

namespace TellaNor
{
    class ShrinkingSpriteEffect :GraphicsEffect
    {
        public void Init(Microsoft.Xna.Framework.Vector2 pos, Sprite sprite, float startScale, float speed, Color colorToSet)
        {
            counter = 0;
            // Init always clears the time limit, so SetMaxCounter has to be called after each Init
            // to apply one.
            maxCounter = 0;
            finished = false;
            currentScale = startScale;
            SetScaleSpeed(speed);
            color = colorToSet;
            if (spriteDrawer == null)
            {
                spriteDrawer = new SpriteDrawer(sprite);
            }
            else
            {
                spriteDrawer.SetSprite(sprite);
            }
            position = pos;
            spriteDrawer.SetPosition(position);
            spriteDrawer.SetRotation(0);
            // This scale only lasts until the first Update, which replaces it with currentScale.
            spriteDrawer.SetScale(DrawingSettings.basicZoom);

        }

        private Vector2 position;
        private int counter;
        private SpriteDrawer spriteDrawer;
        private bool finished;
        private Color color = Color.White;
        private int maxCounter;
        private float currentScale;
        /// <summary>
        /// The initial value never survives, since the constructor's Init call overwrites it
        /// through SetScaleSpeed.
        /// </summary>
        private float scaleSpeed =  1.0f / 330;
        public ShrinkingSpriteEffect(Vector2 pos, Sprite sprite, float startScale, float speed, Color colorToSet)
            : base()
        {
            effectType = GraphicsEffectType.GEFFECT_SHRINKING_SPRITE;
            Init(pos, sprite, startScale, speed, colorToSet);
        }

        public void SetColor(Color newColor)
        {
            color = newColor;
        }

        public void SetScaleSpeed(float speed)
        {
            // Speed is given per 33 ms step and stored per millisecond: -0.1 becomes about
            // -0.00303, so a start scale of 1.0 reaches 0 after 330 ms.
            scaleSpeed = speed / 33.0f;
        }
 

        public void SetMaxCounter(int max)
        {
            // Converts 33 ms steps into milliseconds: 30 becomes 990 ms.
            maxCounter = max * 33;
        }

        public override void Update(int tm)
        {
            currentScale += scaleSpeed * tm;
            counter += tm;
            if (maxCounter == 0)
            {
                finished = spriteDrawer.Update(tm);
            }
            else
            {
                spriteDrawer.Update(tm);
                finished = counter > maxCounter;
            }
            // Zero or negative scales are replaced by 0.01, so a fully shrunk sprite stays tiny
            // rather than flipping.
            spriteDrawer.SetScale(currentScale > 0 ? currentScale : 0.01f);


        }
        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch sb)
        {
            if (!finished)
            {
                spriteDrawer.Draw(sb, position, color);
            }
        }
        public override bool IsFinished()
        {
            return finished;
        }

    }
}
