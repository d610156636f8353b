/*
 * Holds parallel per-item arrays (item, position, graphics, name, traits), all sized by the
 * constructor argument. Row i's name sits at x 240, y 70 + 50·i, and its traits line sits 20
 * pixels lower. For example, row 2 is placed at y 170 with its traits at y 190.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
    public struct EquipmentDrawingStats
    {
	    public string[] item;
		public Vector2[] itemPos;
	    public ItemGraphics[] itemGraphics;
        public string[] name;
        public string[] traits;

        public Vector2[] pos;
        public Vector2[] posTraits;

        /// <summary>
        /// Starts at zero and is never set here. It is separate from the array length.
        /// </summary>
        public int allItems;

        public EquipmentDrawingStats( int size ) {
		    item = new string[size];
		    itemPos = new Vector2[size];
		    itemGraphics = new ItemGraphics[size];
            name = new string[size];
            traits = new string[size];

            pos = new Vector2[size];
            posTraits = new Vector2[size];

            // Rows are spaced 50 pixels apart. Traits go 20 pixels below each name, so 30 pixels
            // remain before the next row.
            for( int i = 0; i < size; i++) {
                pos[i].X = 240;
                pos[i].Y = 70 + 50 * i;

                posTraits[i].X = 240;
                posTraits[i].Y = 90 + 50 * i;
            }

            allItems = 0;
	    }
    }
}
