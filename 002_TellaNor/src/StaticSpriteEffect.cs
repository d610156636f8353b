/*
 * Draws a named sprite at a fixed position, optionally coloured or rotated through its drawer.
 * Without SetMaxCounter, the effect finishes when the drawer's Update returns true; otherwise it
 * finishes once counter exceeds max·33 ms. Init resets the limit, so SetMaxCounter must follow
 * Init.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TellaNor;

namespace TellaNor
{
	class StaticSpriteEffect : GraphicsEffect
	{
		private Vector2 position;
		private int counter;
		private SpriteDrawer spriteDrawer;
		private bool finished;
		private int maxCounter;
		
		public void Init(Vector2 pos, string spriteName)
		{
			finished = false;
			counter = 0;
			maxCounter = 0;
			position = pos;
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
			spriteDrawer.SetScale(DrawingSettings.basicZoom);
		}
		
		public StaticSpriteEffect(Vector2 pos, string spriteName)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_STATIC_SPRITE;
			this.Init(pos, spriteName);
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
			// For example, 10 → 330 ms.
			maxCounter = max*33;
		}
		
		public override void Update(int msElapsed)
		{
			counter += msElapsed;
			// Zero means no limit, so the drawer's own end signal decides.
			if (maxCounter == 0)
			{
				finished = spriteDrawer.Update(msElapsed);
				return;
			}
			spriteDrawer.Update(msElapsed);
			finished = counter > maxCounter;
		}
		
		public override void	Draw(SpriteBatch sb)
		{
			if (!finished)
				spriteDrawer.Draw(sb, position);
		}

		public override bool	IsFinished()
		{
			return finished;
		}
	}
}
