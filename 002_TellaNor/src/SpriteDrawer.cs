/*
 * Holds the per-instance drawing and animation state for one Sprite: position, rotation, scale,
 * depth, color, current frame and accumulated ticks. The Sprite comes from SpriteFactory by name
 * or is passed in, and it may be shared with other drawers. Update moves this drawer's own frame
 * forward and loops it back to the start when the Sprite reports the end. Every Draw overload
 * returns early when no sprite is set; otherwise it forwards the stored state, or the overriding
 * arguments, to Sprite.Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
    //sprite instance used on map
    public class SpriteDrawer
    {
        Sprite sprite;
        float rotation;
        Vector2 pos;
        /// <summary>
        /// tick is the sum of elapsed milliseconds since the animation last restarted, and it is
        /// compared against each frame's cumulative switchAt.
        /// </summary>
        int currentFrame, tick;
        float depth;
        String spriteName;
        /// <summary>
        /// Already includes the sprite's base scale once SetScale has run.
        /// </summary>
        float scale = 1.0F;
        Color color = Color.White;

        public SpriteDrawer(String name)
        {
            spriteName = name;
            sprite = SpriteFactory.GetSprite(name);
            SetScale(1.0F);
        }

        public SpriteDrawer(String name, float scaleX)
        {
            spriteName = name;
            sprite = SpriteFactory.GetSprite(name);
            SetScale(scaleX);
        }

        public SpriteDrawer(Sprite sprite)
        {
            this.sprite = sprite;
            SetScale(1.0F);
            this.spriteName = null;
        }

        /// <summary>
        /// Copies only the Sprite reference. Position, rotation, color, frame and tick start from
        /// their defaults, and spriteName stays null, so a later SetSpriteName with any non-null
        /// name reloads.
        /// </summary>
        public SpriteDrawer(SpriteDrawer spriteDrawer)
        {
            this.spriteName = null;
            this.sprite = spriteDrawer.sprite;
            SetScale(1.0F);


        }
        //needed in rare cases when it has 0 frame
        public void SetSprite(Sprite sprite)
        {
            // Resets only currentFrame; tick keeps its value, so the next Update may jump forward
            // to the frame that matches the kept tick.
            this.sprite = sprite;
            currentFrame = 0;
        }

        public Sprite GetSprite()
        {
            return sprite;
        }

        public void SetSpriteName(String name)
        {
            // Comparing with the stored name skips the factory lookup and keeps the running
            // animation when the same name is set again.
            if (name != spriteName)
            {
                sprite = SpriteFactory.GetSprite(name);
                spriteName = name;
                currentFrame = 0;
            }
        }

        public void Reset()
        {
            // tick is not reset here, unlike the end-of-animation path in Update.
            currentFrame = 0;
        }

        public void SetRotation(float rotation)
        {
            this.rotation = rotation;
        }

        public void IncreaseAngle(float value)
        {
            rotation += value;
        }

        public void SetScale(float scale)
        {
            // Multiplies by the sprite's base scale; for example, 2.0 on a sprite with base 0.5
            // stores 1.0. Without a sprite, the value is stored as given.
            this.scale = sprite != null ? scale * sprite.GetBaseScale() : scale;
        }

        public void IncreaseScale(float increaseScale)
        {
            // Adds directly to the stored scale, which already contains the base scale, so the
            // increase is not multiplied by it.
            this.scale += increaseScale;
        }

        public void IncreaseScaleAngle(float increaseScale, float angle)
        {
            this.scale += increaseScale;
            this.rotation += angle;
        }

        public void IncreaseScaleAngle(float delta)
        {
            // The same delta is added to both scale and rotation.
            this.scale += delta;
            this.rotation += delta;
        }


        public void SetPosition(Vector2 newPos)
        {
            pos = newPos;
        }

        public void SetPosition(int x, int y)
        {
            pos.X = x;
            pos.Y = y;
        }

        public void SetPosition(float x, float y)
        {
            pos.X = x;
            pos.Y = y;
        }

        public void SetDepth(float newDepth)
        {
            depth = newDepth;
        }

        public void SetColor(Color toSet)
        {
            this.color = toSet;
        }

        public void UpdateTransparency(byte t)
        {
            // Changes only the alpha of the stored color, which is used by the Draw overloads that
            // take no color argument.
            this.color.A = t;
        }

        public void Draw(SpriteBatch sb, Color useColor)
        {
            if (sprite == null)
                return;
            sprite.Draw(sb, pos, rotation, scale, depth, currentFrame, useColor);
        }

        public void Draw(SpriteBatch sb, Vector2 posToUse, Color useColor)
        {
            if (sprite == null)
                return;
            sprite.Draw(sb, posToUse, rotation, scale, depth, currentFrame, useColor);
        }

        public void Draw(SpriteBatch sb)
        {
            if (sprite == null)
                return;
            sprite.Draw(sb, pos, rotation, scale, depth, currentFrame, color);
        }

        public void Draw(SpriteBatch sb, Vector2 posToDraw)
        {
            if(sprite == null)
                return;
            sprite.Draw(sb, posToDraw, rotation, scale, depth, currentFrame, color);
        }

        public void Draw(SpriteBatch sb, Vector2 posToDraw, float rotationToUse)
        {
            if (sprite == null)
                return;
            sprite.Draw(sb, posToDraw, rotationToUse, scale, depth, currentFrame, color);
        }

        public void Draw(SpriteBatch sb, Rectangle dest, Color colorToUse)
        {
            if (sprite == null)
                return;
            sprite.Draw(sb, dest, currentFrame, colorToUse);
        }


        public void Draw(SpriteBatch sb, Rectangle dest)
        {
            if (sprite == null)
                return;
            sprite.Draw(sb, dest, currentFrame, color);
        }

        //Update returns true when animation of sprite ends and false otherwise
        public bool Update(int msElapsed)
        {
            bool retVal = false;
            tick += msElapsed;
            // With no sprite, the frame stays 0 while tick keeps growing.
            int tempFrame = sprite != null ? sprite.Update(currentFrame, tick) : 0;
            // A return of -1 means the last frame was passed. Resetting tick and frame to 0
            // restarts the animation, and true tells the caller it finished. Example: with frames
            // ending at 100 and 200, tick 150 and msElapsed 60 give tick 210, which passes both
            // frames, so this returns true and starts over at frame 0 with tick 0, dropping the
            // extra 10 ms.
            if (tempFrame == -1)
            {
                tick = 0;
                currentFrame = 0;
                retVal = true;
            }
            else
            {
                currentFrame = tempFrame;
            }
            return retVal;
        }

        /// <summary>
        /// Loads the shared sprite's texture ahead of drawing; otherwise Draw does it on first use.
        /// </summary>
        public void Init()
        {
            if (sprite == null)
                return;
            sprite.Init();
        }

        public void ReportRequiredAssets()
        {
            if (sprite != null)
                sprite.ReportRequiredAssets();
        }
    }
}
