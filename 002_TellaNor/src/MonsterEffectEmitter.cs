/*
 * Lets a monster spawn extra visual effects while it is drawn. MonsterDrawer calls Update then
 * Emit on every draw; the base class does nothing. The golden shine subclass counts Update calls
 * and, once the count passes 30, resets it and may spawn a spark near the monster.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

namespace TellaNor
{
	public class MonsterEffectEmitter
	{
		public virtual void Emit(Dugen.Direction dir, Dugen.Monster monster){
		}
		public virtual void Update(){
		}
	}

	public class GoldenManShineEmitter:MonsterEffectEmitter{
		int counter = 0;
		public override void Emit (Dugen.Direction dir, Dugen.Monster monster)
		{
			// The count must exceed 30, so checks happen every 31st Update at most, and each
			// passes only when Dice.Occurs(50) does.
			if (counter > 30) {
				counter = 0;
				if (Dugen.Dice.Occurs (50)) {
					Dugen.DungeonPos pos = monster.GetValidPos ();
					// x is the middle of the monster's tile and y its top edge, before the random
					// offsets from RandomValue(48) below.
					int x = pos.X * DrawingSettings.spriteWidth + DrawingSettings.spriteWidth/2;
					int y = pos.Y * DrawingSettings.spriteHeight;
					Vector2 v = new Vector2 (x + Dugen.Dice.RandomValue (48) - 48, y + Dugen.Dice.RandomValue (48));
					GraphicsEffectFactory.GetStaticSpriteEffect (v, "effects/spark");
				}
			}
		}
		public override void Update ()
		{
			counter++;
		}
	}
}
