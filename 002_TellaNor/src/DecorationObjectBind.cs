/*
 * Turns a dungeon decoration's tile position into pixel coordinates for drawing. The constructor
 * stores the decoration, drawer and light, works out a center point from the decoration's
 * footprint and a top-left visual position, and scales the drawer to the map zoom.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TellaNor
{
    public class DecorationObjectBind
    {
        public DungeonDecoration decoration;
        public SpriteDrawer drawer;
        public Vector2 center;
        public float light;
        public Vector2 visualPos;

        public DecorationObjectBind(DungeonDecoration decoration,
                                     SpriteDrawer drawer, float light)
        {
            this.decoration = decoration;
            this.drawer = drawer;

            this.light = light;

            DungeonPos pos = decoration.GetPosition();

            // For pos (2,3) with 32-pixel sprites, a 2x2 decoration gets center (96,128), the
            // corner shared by its four tiles. A 1x2 gets (80,128), mid-column at the bottom edge
            // of its first tile, and a 1x1 gets (80,112), the tile's middle.
            switch (decoration.GetDecorationType())
            {
                case DecorationObjectType.DECOR_2x2:
                    center = new Vector2(
                                                (pos.X + 1) * DrawingSettings.spriteWidth,
                                                (pos.Y + 1) * DrawingSettings.spriteHeight);
                    break;
                case DecorationObjectType.DECOR_1x2:
                    center = new Vector2(
                                                pos.X * DrawingSettings.spriteWidth + DrawingSettings.spriteWidth / 2,
                                                (pos.Y + 1) * DrawingSettings.spriteHeight);
                    break;
                case DecorationObjectType.DECOR_1x1:
                // Any decoration type not listed falls through to the single-tile center.
                default:
                    center = new Vector2(
                                                pos.X * DrawingSettings.spriteWidth + DrawingSettings.spriteWidth / 2,
                                                pos.Y * DrawingSettings.spriteHeight + DrawingSettings.spriteHeight / 2);
                    break;
            }
            visualPos = new Vector2(pos.X * DrawingSettings.spriteWidth,
                                     pos.Y * DrawingSettings.spriteHeight);

            // A null drawer is accepted; the zoom scale is applied only when a drawer is given.
            if (drawer != null)
            {
                drawer.SetScale(DrawingSettings.zoom);
            }
        }
    }
}
