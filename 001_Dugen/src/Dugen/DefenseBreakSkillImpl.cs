/*
 * Lowers the target's DEFENSE by param[2] percent and blocks its EVASION for a time shortened by
 * its charm resistance, dealing no damage. With no target, or a resisted time of zero, it returns
 * false and queues no event.
 */
using Dugen.Items;

namespace Dugen
{
	public class DefenseBreakSkillImpl: SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			if (data.target == null) {
				return false;
			}
			
			// Example: param[0] 3, WILL 50 and param[1] 10 give 3 + 50*10/100 = 8 turns before
			// resistance.
			int time = data.skill.param [0] + data.userStats.GetTrait (Trait.WILL) * data.skill.param [1] / 100;
			
			/* Check effect duration at target first */
			int scaledTime = data.targetStats.ModifyDurationByResistance(Trait.RESISTANCE_CHARM, time);
			if (scaledTime == 0) {
				return false;
			}
			
			data.effect = AttackEffectType.CHARM;
			data.SetFlag (SkillFlags.MAGIC);
			data.SetFlag (SkillFlags.FAR);
			
			/* No damage is made */
			data.damage = 0;
			
			data.targetStats.AddTraitChange(Trait.DEFENSE, StatsChangeType.CHANGE_RELATIVE, -data.skill.param[2],
				scaledTime, StatsChangeSource.SOURCE_SKILL, data.skill);
			data.targetStats.AddTraitChange(Trait.EVASION, StatsChangeType.CHANGE_RELATIVE, -100, // block evasion
				scaledTime, StatsChangeSource.SOURCE_SKILL, data.skill);

			processor.QueueSkillEvent (data);
						
			return true;
		}
		#endregion
	}
}
