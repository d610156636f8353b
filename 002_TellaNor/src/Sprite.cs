/*
 * Holds one animation strip: an image name, a fixed-size array of frames and a base scale. Frames
 * are filled by index through AddFrame. The texture is fetched lazily through ContentProxy, either
 * on Init or on the first draw. Update maps an elapsed tick count to a frame index, using each
 * frame's switchAt as a cumulative end time. Callers such as SpriteDrawer keep the current frame
 * and tick themselves, so one Sprite can be shared by many drawers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;

namespace TellaNor
{
    public class Sprite
    {
        String imageName;
        Texture2D texture;
        Texture2DWrapper textureWrapper;
        int allFrames;
        /// <summary>
        /// Sized once in the constructor to allFrames; slots not given through AddFrame keep their
        /// default value.
        /// </summary>
        SpriteFrameR[] frames;

        float baseScale = 1.0F;

        public Sprite(String imageName, int allFrames)
        {
            this.allFrames = allFrames;
            this.imageName = imageName;
            frames = new SpriteFrameR[allFrames];
        }

        /// <summary>
        /// Only the texture is dropped and the wrapper is kept, so the next Init asks that same
        /// wrapper for the texture instead of going back to ContentProxy.
        /// </summary>
        public void Invalidate()
        {
            texture = null;
        }

        /// <summary>
        /// Returns the last frame's switchAt, which under the cumulative timing read by Update is
        /// the animation's total length in ticks; returns 0 when there are no frames.
        /// </summary>
        public int GetMaxFrame()
        {
            if (allFrames == 0)
                return 0;
            return frames[allFrames - 1].switchAt;
        }

        public int GetEndFrameNumber()
        {
            return allFrames - 1;
        }

        /// <summary>
        /// Requires allFrames of at least 1.
        /// </summary>
        public SpriteFrameR GetFirstFrame()
        {
            return frames[0];
        }

        public Texture2DWrapper GetTextureWrapper()
        {
            return textureWrapper;
        }

        public Texture2DWrapper GetTextureWrapperSafe()
        {
            if (texture == null)
                Init();
            return textureWrapper;
        }

        /// <summary>
        /// Indices at or above allFrames are ignored.
        /// </summary>
        public void AddFrame(SpriteFrameR frame, int num)
        {
            if (num >= allFrames)
            {
                return;
            }
            frames[num] = frame;
        }

        public void Deinit()
        {
            texture = null;
        }

        /// <summary>
        /// The wrapper is requested from ContentProxy only once; after Invalidate or Deinit, only
        /// the texture is re-read from it.
        /// </summary>
        public void Init()
        {
            if (texture == null)
            {
                if (textureWrapper == null)
                {
                    textureWrapper = ContentProxy.GetTexture2D(imageName, false);
                }
                if (textureWrapper != null)
                    texture = textureWrapper.GetTexture();
            }
        }

        /// <summary>
        /// Steps forward from currentFrame while the tick has reached that frame's switchAt, so one
        /// call may skip several frames. Example: with switchAt values 100, 200 and 300, tick 250
        /// from frame 0 gives frame 2, while tick 300 passes the last frame and returns -1, which
        /// callers read as the end of the animation.
        /// </summary>
        public int Update(int currentFrame, int tick)
        {
            while (tick >= frames[currentFrame].switchAt)
            {
                currentFrame++;
                if (currentFrame == allFrames)
                {
                    return -1;
                }
            }
            return currentFrame;
        }

        [System.ObsoleteAttribute("unused", false)]
        public void Draw(SpriteBatch sb, Vector2 pos, float rotation, float scale, float depth, int currentFrame)
        {
            if (texture == null)
            {
                Init();
                if (texture == null) //we are asking to draw sprite that has not ben loaded 
                {
                    return;
                }
            }
            if (currentFrame == -1)
            {
                return; //sprite has ended drawing
            }
            SpriteFrameR frame = frames[currentFrame];
            if (frame.switchAt == 0)
            {
                return; //end frame
            }
            sb.Draw(texture, pos, frame.src, Color.White, rotation, frame.origin, scale, frame.effect, depth);
        }

        public void Draw(SpriteBatch sb, Vector2 pos, float rotation, float scale, float depth, int currentFrame, Color color)
        {
            if(texture == null)
            {
                Init();
                if(texture == null) //we are asking to draw sprite that has not ben loaded 
                {
                    return;
                }
            }
            if(currentFrame == -1)
            {
                return; //sprite has ended drawing
            }
            SpriteFrameR frame = frames[currentFrame];
            // A frame whose switchAt is 0 is treated as an end marker and is not drawn.
            if(frame.switchAt == 0)
            {
                return; //end frame
            }
            sb.Draw(texture, pos, frame.src, color, rotation, frame.origin, scale, frame.effect, depth);
        }

        /// <summary>
        /// Stretches the frame's source rectangle into dest; rotation, origin, scale, effect and
        /// depth are not applied in this overload.
        /// </summary>
        public void Draw(SpriteBatch sb, Rectangle dest, int currentFrame, Color color)
        {
            if(texture == null)
            {
                Init();
                if(texture == null) //we are asking to draw sprite that has not ben loaded 
                {
                    return;
                }
            }
            if(currentFrame == -1)
            {
                return; //sprite has ended drawing
            }
            SpriteFrameR frame = frames[currentFrame];
            if(frame.switchAt == 0)
            {
                return; //end frame
            }
            sb.Draw(texture, dest, frame.src, color);
        }

        /// <summary>
        /// SpriteDrawer.SetScale reads this value and multiplies its requested scale by it.
        /// </summary>
        public void SetBaseScale(float newBaseScale)
        {
            baseScale = newBaseScale;
        }

        public float GetBaseScale()
        {
            return baseScale;
        }

        /// <summary>
        /// Only registers the image for loading; the texture itself is still fetched by Init.
        /// </summary>
        public void ReportRequiredAssets()
        {
            if(imageName != null)
            {
                ContentProxy.RequireAsset(imageName, AssetType.ASSET_TEXTURE2D);
            }
        }
    }
}
