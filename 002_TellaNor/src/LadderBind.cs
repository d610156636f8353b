/*
 * Pairs a ladder with its drawer and its pixel position, which is the map cell times the sprite
 * width and height, computed once at construction.
 */
using Microsoft.Xna.Framework;
using Dugen;

namespace TellaNor
{
	public class LadderBind
	{
		public Ladder ladder;
		public SpriteDrawer drawer;
		public Vector2 visualPos;

		public LadderBind(Ladder ladder, SpriteDrawer drawer)
		{
			this.ladder = ladder;
			this.drawer = drawer;

			DungeonPos pos = ladder.GetPos();
			visualPos = new Vector2(pos.X * DrawingSettings.spriteWidth,
			                        pos.Y * DrawingSettings.spriteHeight);
		}
	}
}
