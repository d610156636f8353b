/*
 * Deals WILL-scaled damage to each attackable, cursed monster in the rectangle five tiles either
 * side of the user. Uncursed monsters only get a shield effect. Each hit runs through
 * BattleLogics.SkillAttack on its own copy of the SkillData, then queues hit and skill events.
 * Returns true when at least one monster was hit.
 */
using System.Xml.Linq;

using Dugen.Items;

namespace Dugen
{
	public class CallOfDeathSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			Dungeon dungeon = battleLogics.GetDungeon();
			
			// Example: WILL 40 and param[0] 150 give 40*150/100 = 60; integer division truncates.
			int damage = data.userStats.GetTrait(Trait.WILL) * data.skill.param [0] / 100;
			
			DungeonPos pos = data.user.GetPos ();
			DungeonObjectEnumerator<Monster> monsters = dungeon.GetMonstersInRectangle (pos.X-5, pos.Y-5, pos.X+5, pos.Y+5);
		
			Monster m = monsters.Reset ();
			int count = 0;
			while ((m = monsters.Next ()) != null) {
				if (data.user.CanAttack (m)) {
				    Status stats = m.GetStatus ();
					if (! stats.IsCursed()) {
						processor.QueueEvent( new EffectEvent(m.GetPos(), "blue_shield", true, false));
						continue;
					}
					SkillData moneData = new SkillData (data);
				    moneData.damage = damage;
					moneData.UpdateTarget(m);
						
					battleLogics.SkillAttack (moneData);
					/* Also queue events for hud update and animation */
					processor.QueueHitEvent (moneData.target, data.user, moneData.damage);
					processor.QueueSkillEvent (moneData);
					count++;
				}
			}
			
			return count > 0;
		}
		#endregion
		
		
	}
}
