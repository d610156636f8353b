/*
 * Builds a name-to-sprite table from the Sprites XML the first time GetInstance runs, and serves
 * lookups from it afterwards. The table is static, but only the private constructor fills it. The
 * static lookup and invalidate methods therefore see an empty table until GetInstance has been
 * called once. Each Sprite element becomes one Sprite through LoadSprite, which reads the base
 * scale and the per-frame source rectangles, origins, timing and flip effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Dugen;

namespace TellaNor
{
    public class SpriteFactory
    {
        /// <summary>
        /// Keyed by each Sprite element's name attribute and shared by every caller; the only code
        /// shown that adds to it is LoadSprites.
        /// </summary>
        static Dictionary<string, Sprite> spriteData = new Dictionary<string, Sprite>();

        private SpriteFactory()
        {
            LoadSprites();
        }

        static SpriteFactory instance = null;
        /// <summary>
        /// Lazy single instance: the first call parses the XML and later calls reuse it, so the
        /// file is read only once.
        /// </summary>
        public static SpriteFactory GetInstance()
        {
            if (instance == null) 
                instance = new SpriteFactory();
            return instance;
        }

        public static void InvalidateTextures()
        {
            foreach (Sprite s in spriteData.Values)
                s.Invalidate();
        }

        public static void Destroy()
        {
            InvalidateTextures();
        }

        /// <summary>
        /// Returns null when the name is absent instead of throwing.
        /// </summary>
        public static Sprite GetSprite(string name)
        {
            Sprite s = null;
            spriteData.TryGetValue(name, out s);
            return s;
        }

        public static bool HaveSprite(string name)
        {
            return spriteData.ContainsKey(name);
        }

        /// <summary>
        /// Calls Init on every request, not just the first.
        /// </summary>
        public static Sprite GetInitializedSprite(string name)
        {
            Sprite s = null;
            spriteData.TryGetValue(name, out s);
            if (s != null) 
                s.Init();
            return s;
        }



        public void DeinitializeAll()
        {
            foreach (KeyValuePair<string, Sprite> entry in spriteData)
            {
                entry.Value.Deinit();
            }
        }

        public Sprite LoadSprite(XElement elem)
        {
            string imageName = XMLParser.GetStringValue(elem, "image", null);
            string image2Name = XMLParser.GetStringValue(elem, "image2", null);
            // Scale is a percentage in the XML, so 150 gives 1.5 and a missing value gives 1.0.
            float scale = 0.01f * XMLParser.GetIntValue(elem, "scale", 100);

            int numFrames = XMLParser.GetIntValue(elem, "frames", 0);
            Sprite sprite = new Sprite(imageName, numFrames);

            var frames = elem.Descendants("frame");

            int i = 0;

            sprite.SetBaseScale(scale);
            
            foreach (XElement framesElem in frames)
            {
                // Frame elements beyond the declared count are ignored.
                if (i == numFrames)
                    break;
                SpriteFrameR frameData = new SpriteFrameR();

                frameData.src.X = XMLParser.GetIntValue(framesElem, "x", 0);
                frameData.src.Y = XMLParser.GetIntValue(framesElem, "y", 0);
                frameData.src.Width = XMLParser.GetIntValue(framesElem, "width", 0);
                frameData.src.Height = XMLParser.GetIntValue(framesElem, "height", 0);

                frameData.origin.X = XMLParser.GetIntValue(framesElem, "ox", 0);
                frameData.origin.Y = XMLParser.GetIntValue(framesElem, "oy", 0);

                // The end value is multiplied by 33, so end="3" gives a switchAt of 99.
                frameData.switchAt = 33 * XMLParser.GetIntValue(framesElem, "end", 0);

                string effectStr = XMLParser.GetStringValue(framesElem, "effect", null);
                // A missing effect leaves the frame's default, and any unrecognised value sets
                // None.
                if (effectStr != null)
                {
                    if (effectStr.Equals("hflip"))
                    {
                        frameData.effect = SpriteEffects.FlipHorizontally;
                    }
                    else if (effectStr.Equals("vflip"))
                    {
                        frameData.effect = SpriteEffects.FlipVertically;
                    }
                    else
                        frameData.effect = SpriteEffects.None;
                }

                sprite.AddFrame(frameData, i);
                i++;
            }

            return sprite;
        }

        public void LoadSprites()
        {
            XDocument doc = XMLParser.OpenXML("Content/data/Sprites.xml");

            XName spriteStr = XName.Get("Sprite");
            var sprite = from i in doc.Document.Descendants(spriteStr) select i;

            foreach (XElement spriteElem in sprite)
            {
                Sprite spriteHolder = LoadSprite(spriteElem);
                // Every Sprite element needs a name attribute. Dictionary.Add throws on a repeated
                // name, so a second LoadSprites call on the filled table would throw.
                String name = spriteElem.Attribute("name").Value;
                spriteData.Add(name, spriteHolder);
            }
        }
    }
}
