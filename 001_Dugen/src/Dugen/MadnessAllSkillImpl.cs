/*
 * Applies madness for param[0] + WILL*param[1]/100 turns to each attackable monster in the
 * rectangle five tiles around the user. Bosses and minibosses are skipped with a shield effect.
 * Each affected monster gets its own copied SkillData, so a separate skill event targets it.
 * Returns true if any monster was affected.
 */
using System.Xml.Linq;

using Dugen.Items;

namespace Dugen
{
	public class MadnessAllSkillImpl: SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			Dungeon dungeon = battleLogics.GetDungeon();

			int duration = data.skill.param [0] + data.userStats.GetTrait(Trait.WILL) 
				* data.skill.param [1] / 100;
				
			DungeonPos pos = data.user.GetPos ();
			
			
			DungeonObjectEnumerator<Monster> monsters = dungeon.GetMonstersInRectangle (pos.X-5, pos.Y-5, pos.X+5, pos.Y+5);
		
			Monster m = monsters.Reset ();
			int count = 0;
			while ((m = monsters.Next ()) != null) {
				if (data.user.CanAttack (m)) {
					/* Immune bosses */
					if (m.IsBossOrMiniboss()) {
						processor.QueueEvent( new EffectEvent(m.GetPos(), "blue_shield", true, false));
						continue;	
					}
					
				    Stats mstats = m.GetStats ();
					mstats.SetMadness(duration);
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
