/*
 * Draws a sprite at a fixed position, turning it by rotationSpeed radians per millisecond. Without
 * SetMaxCounter, the effect finishes when the drawer's Update returns true; with it, the effect
 * finishes once counter exceeds max·33 ms. Init resets the counter, the limit and the angle, so
 * setters must be called after Init.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TellaNor;

namespace TellaNor
{
	class RotatingSpriteEffect : GraphicsEffect
	{
		private Vector2 position;
		private int counter;
		private SpriteDrawer spriteDrawer;
		private bool finished;
		private int maxCounter;
		/// <summary>
		/// Equals 1/330 rad per ms, or 0.1 rad per 33 ms tick.
		/// </summary>
		private float rotationSpeed = 0.0030303030303030303030303030303f;
		private Color color = Color.White;
		private float angle;
		
		public void Init(Vector2 pos, Sprite sprite)
		{
			counter = 0;
			maxCounter = 0;
			finished = false;
			angle = 0;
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
			spriteDrawer.SetScale(DrawingSettings.basicZoom);
		}
		
		public RotatingSpriteEffect(Vector2 pos, Sprite sprite)
			: base()
		{
			effectType = GraphicsEffectType.GEFFECT_ROTATING_SPRITE;
			this.Init(pos, sprite);
		}
		
		public void SetColor(Color newColor)
		{
			color = newColor;
		}
		
		/// <summary>
		/// Replaces the accumulated angle; Update keeps adding to it from here.
		/// </summary>
		public void SetAngle(float angle)
		{
			this.angle = angle;
			spriteDrawer.SetRotation(angle);
		}
		
		public void SetRotationsSpeed(float rotation)
		{
			rotationSpeed = rotation;
		}
		
		public void SetMaxCounter(int max)
		{
			// For example, 30 → 990 ms.
			maxCounter = max*33;
		}
		
		public override void Update(int tm)
		{
			angle += rotationSpeed*tm;
			counter += tm;
			// Zero means no limit was set, so the drawer's own end signal decides.
			if (maxCounter == 0)
			{
				finished = spriteDrawer.Update(tm);
				return;
			}
			spriteDrawer.Update(tm);
			finished = (counter > maxCounter);
		}
		
		public override void	Draw(SpriteBatch sb)
		{
			if (!finished)
				spriteDrawer.Draw(sb, position, angle);
		}

		public override bool	IsFinished()
		{
			return finished;
		}
	}
}
