/*
 * Flies a named sprite in a straight line from from toward to over 396 ms. The start is shifted
 * down by half the full sprite height, then by half a tile toward dir, and the sprite is rotated
 * to face dir. The drawer is created once and renamed on later Init calls. Drawing stops once the
 * time is up.
 */
using System;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	class FlyingSpriteEffect : GraphicsEffect
	{
		private Vector2 origin;
		private int counter;
		private float rotate, deltax, deltay;
		private SpriteDrawer spriteDrawer;
		private bool finished;
		private Color color = Color.White;
		
		public void	Init(Direction dir, Vector2 from, Vector2 to, string spriteName)
		{
			finished = false;
			counter = 0;
			origin = from;
			// Divided by 33·12 = 396, so after 396 ms the sprite has covered to − from. The start
			// offsets below also carry over to the end point.
			deltax = (to.X - from.X)/(33*12);
			deltay = (to.Y - from.Y)/(33*12);
			origin.Y += DrawingSettings.spriteHeightFull/2;
			// For any other Direction value, rotate keeps its previous value and no side offset is
			// applied.
			switch (dir)
			{
				case Direction.EAST:
				origin.X += DrawingSettings.spriteWidth/2;
				rotate = (float)(Math.PI/2);
				break;
				
				case Direction.WEST:
				rotate = -(float)(Math.PI/2);
				origin.X -= DrawingSettings.spriteWidth/2;
				break;
				
				case Direction.NORTH:
				origin.Y -= DrawingSettings.spriteHeight/2;
				rotate = 0;
				break;
				
				case Direction.SOUTH:
				rotate = (float)(Math.PI);
				origin.Y += DrawingSettings.spriteHeight/2;
				break;
			}
			if (spriteDrawer == null)
			{
				spriteDrawer = new SpriteDrawer(spriteName);
			}
			else
			{
				spriteDrawer.SetSpriteName(spriteName);
			}
			spriteDrawer.SetPosition(origin);
			spriteDrawer.SetRotation(rotate);
			spriteDrawer.SetScale(1.0f);
			spriteDrawer.SetScale(DrawingSettings.basicZoom);
		}
		
		public FlyingSpriteEffect(Direction dir, Vector2 from, Vector2 to, string spriteName)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_FLYING_SPRITE;
			
			this.Init(dir, from, to, spriteName);
		}
		
		public override void Update(int tm)
		{
			counter += tm;
			origin.X += deltax*tm;
			origin.Y += deltay*tm;

			spriteDrawer.Update(tm);
			
			// 396 matches the 33·12 divisor above, so finishing coincides with arrival.
			finished = counter >= 396;
		}
		
		public override void	Draw(SpriteBatch sb)
		{
			if (!finished)
				spriteDrawer.Draw(sb, origin);
		}

		public override bool	IsFinished()
		{
			return finished;
		}
	}
}
