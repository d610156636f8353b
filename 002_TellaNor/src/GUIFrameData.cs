/*
 * Maps panel type names to PanelType values, and stores the nine-slice source rectangles used to
 * draw each kind of panel from one GUI texture. GUIPanel calls GetSourceFor and indexes the
 * returned array by piece, so every table must keep the same order and nine entries.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
    /// <summary>
    /// Pairs a PanelType with the text name used to look it up.
    /// </summary>
    public class PanelTypeName
    {
        public PanelType ptype;
        public string name;
        public PanelTypeName(PanelType ptype, string name)
        {
            this.ptype = ptype;
            this.name = name;
        }

        public static PanelTypeName[] panelTypes = new PanelTypeName[] {
            new PanelTypeName(PanelType.BUTTON, "button"),
            new PanelTypeName(PanelType.BUTTON_FRAME, "button_frame"),
            new PanelTypeName(PanelType.WINDOW, "window"),
            new PanelTypeName(PanelType.WINDOW_FRAME, "window_frame"),
            new PanelTypeName(PanelType.BACKSIDE, "backside"),
            new PanelTypeName(PanelType.WHITE_FRAME, "whiteframe")
        };

        /// <summary>
        /// Linear, case-sensitive search of panelTypes.
        /// </summary>
        public static PanelType GetPanelType(string name)
        {
            int len = PanelTypeName.panelTypes.Length;
            for (int i = 0; i < len; i++)
            {
                if (PanelTypeName.panelTypes[i].name == name)
                {
                    return PanelTypeName.panelTypes[i].ptype;
                }
            }
            // Any name not in the table, including null, falls back to BUTTON.
            return PanelType.BUTTON;
        }
    }
    /// <summary>
    /// Every table lists, in order: top-left, bottom-left, top-right and bottom-right corners, then
    /// top edge, left edge, bottom edge, right edge, and body. This is the order GUIPanel.Draw
    /// reads them in.
    /// </summary>
    public class GUIFrameData
    {
        /// <summary>
        /// Corners are 48x48, with edges and body 32 across. The nine pieces tile one block from x
        /// 128 to 256 and y 0 to 128.
        /// </summary>
        private static Rectangle[] windowData = new Rectangle[] {
            new Rectangle( 128,0 , 48, 48),
            new Rectangle( 128, 80, 48, 48),
            new Rectangle( 208, 0, 48, 48),
            new Rectangle(208,80 , 48, 48),
            new Rectangle( 176,0 ,32 , 48),
            new Rectangle( 128, 48, 48,32 ),
            new Rectangle( 176, 80, 32, 48),
            new Rectangle( 208, 48, 48, 32),
            new Rectangle( 176, 48, 32, 32)
            };

        /// <summary>
        /// Corners are 32x32, with 14 px wide horizontal edges and 11 px tall vertical edges. Rows
        /// start at y 384, 416 and 427, so each row follows straight on from the one above.
        /// </summary>
        private static Rectangle[] buttonFrameData = new Rectangle[] {
            new Rectangle( 0,384 , 32, 32),
            new Rectangle( 0, 427, 32, 32),
            new Rectangle( 46, 384, 32,32),
            new Rectangle(46, 427, 32, 32),
            new Rectangle( 32,384 ,14, 32),
            new Rectangle( 0, 416, 32,11 ),
            new Rectangle( 32, 427, 14, 32),
            new Rectangle( 46, 416, 32, 11),
            new Rectangle( 32, 416, 14, 11)
            };
        private static Rectangle[] windowFrameData = new Rectangle[] {
            new Rectangle( 256,0 , 48, 48),
            new Rectangle( 256, 80, 48, 48),
            new Rectangle( 336, 0, 48,48),
            new Rectangle(336, 80, 48, 48),
            new Rectangle( 304,0 ,32, 48),
            new Rectangle( 256, 48, 48,32 ),
            new Rectangle( 304, 80, 32,48),
            new Rectangle( 336, 48, 48,32 ),
            new Rectangle( 304, 48, 32,32 )
            };

        private static Rectangle[] buttonData = new Rectangle[] {
            new Rectangle( 192, 386,32 ,32 ),
            new Rectangle( 192, 429, 32, 32),
            new Rectangle( 238,386 , 32,32 ),
            new Rectangle( 238, 429, 32,32 ),
            new Rectangle( 224, 386, 14, 32),
            new Rectangle( 192, 418, 32, 11),
            new Rectangle( 224, 429, 14, 32),
            new Rectangle(238 , 418,  32, 11),
            new Rectangle( 224, 418, 14, 11)
            };
        /// <summary>
        /// Small 8 px corners with 16 px edges and body, so stretching affects mostly the centre.
        /// </summary>
        private static Rectangle[] backsideData = new Rectangle[] {
            new Rectangle( 256, 128, 8, 8),
            new Rectangle(256 , 152, 8,8 ),
            new Rectangle(280 , 128, 8, 8),
            new Rectangle( 280, 152, 8, 8),
            new Rectangle( 264, 128,16, 8),
            new Rectangle( 256,136 , 8, 16),
            new Rectangle( 264, 152, 16, 8),
            new Rectangle( 280, 136, 8, 16),
            new Rectangle( 264, 136, 16, 16),

            };

        private static Rectangle[] whiteFrameData = new Rectangle[] {
            new Rectangle( 288, 128, 8, 8),
            new Rectangle( 288, 152, 8, 8),
            new Rectangle( 312, 128, 8, 8),
            new Rectangle( 312, 152, 8, 8),
            new Rectangle( 296, 128, 16, 8),
            new Rectangle( 288, 136, 8, 16),
            new Rectangle( 296, 152, 16, 8),
            new Rectangle( 312, 136, 8, 16),
            new Rectangle( 296, 136, 16, 16)

            };

        /// <summary>
        /// Returns the shared static array itself, so a change made by a caller affects every panel
        /// of that type.
        /// </summary>
        public static Rectangle[] GetSourceFor(PanelType panelType)
        {
            switch (panelType)
            {
                case PanelType.BUTTON:
                    return buttonData;
                case PanelType.WINDOW:
                    return windowData;
                case PanelType.BUTTON_FRAME:
                    return buttonFrameData;
                case PanelType.WINDOW_FRAME:
                    return windowFrameData;
                case PanelType.BACKSIDE:
                    return backsideData;
                case PanelType.WHITE_FRAME:
                    return whiteFrameData;
            }
            // Any other type yields null, which GUIPanel would then index.
            return null;
        }
    }
}
