/*
 * Applies weakness for param[0] + WILL*param[1]/100 turns to each attackable monster in the
 * rectangle five tiles around the user, dealing no damage. It queues one skill event per monster
 * on a copied SkillData. It needs a selected target and a nonzero duration; otherwise it returns
 * false before anything changes.
 */
using System.Xml.Linq;

using Dugen.Items;

namespace Dugen
{
	public class WeaknessAllSkillImpl: SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			if (data.target == null) {
				return false;
			}
			
			int duration = data.skill.param [0] + data.userStats.GetTrait (Trait.WILL) * data.skill.param [1] / 100;
			
			if (duration == 0) {
				return false;
			}
			
		    
			Dungeon dungeon = battleLogics.GetDungeon();
			DungeonPos pos = data.user.GetPos ();
			DungeonObjectEnumerator<Monster> monsters = dungeon.GetMonstersInRectangle (pos.X-5, pos.Y-5, pos.X+5, pos.Y+5);
			
			data.effect = AttackEffectType.CHARM;
			data.SetFlag (SkillFlags.MAGIC);
			data.SetFlag (SkillFlags.FAR);
			data.SetFlag (SkillFlags.IGNORE_EVASION);
			
			/* No damage is made */
			data.damage = 0;
			// AP is zeroed before the loop, so the user's turn is spent even when no monster is
			// affected and false is returned.
			data.user.ZeroAP();
			
			Monster m = monsters.Reset ();
			int count = 0;
			while ((m = monsters.Next ()) != null) {
				if (data.user.CanAttack (m)) {
				 
				    Stats mstats = m.GetStats ();
					mstats.SetWeakness(duration);
	
					/* Duplicate skill event */
					SkillData nextData = new SkillData(data);
					nextData.UpdateTarget(m);
					processor.QueueSkillEvent (nextData);
					count++;
				}
			}		
			return count > 0;
		}
		#endregion
	}
}
