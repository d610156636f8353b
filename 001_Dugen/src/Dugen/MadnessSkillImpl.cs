/*
 * Makes the target mad for param[0] turns when a param[1] dice roll succeeds, and tags the attack
 * as far magic charm. No target returns false. A failed roll returns true with no effect or event.
 */
using Dugen.Items;

namespace Dugen
{
	public class MadnessSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			if (data.target == null) {
				return false;
			}
			
			/* Roll for hit (in this case a "skilled hit") */
			if (! Dice.Occurs (data.skill.param [1])) {
				/* Missed */
				return true;
			}
			
			int duration = data.skill.param [0];
			data.targetStats.SetMadness (duration);
			
			data.effect = AttackEffectType.CHARM;
			data.SetFlag (SkillFlags.MAGIC);
			data.SetFlag (SkillFlags.FAR);
			
			processor.QueueSkillEvent (data);
			
			return true;
		}
		#endregion
	}
}
