/*
 * A targeted skill that deals no damage. It gives the target's stats a weakness for a computed
 * duration and queues the skill as a far magic event with the charm effect; without a target it
 * returns false and queues nothing.
 */
using Dugen.Items;

namespace Dugen
{
	public class WeaknessSkillImpl: SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			// Integer maths: param[0]=3, param[1]=20 and WILL 50 give 3 + 1000/100 = 13.
			int duration = data.skill.param [0] + data.userStats.GetTrait (Trait.WILL) * data.skill.param [1] / 100;
			
			if (data.target == null) {
				return false;
			}
			
			data.effect = AttackEffectType.CHARM;
			data.SetFlag (SkillFlags.MAGIC);
			data.SetFlag (SkillFlags.FAR);
			
			/* No damage is made */
			data.damage = 0;

			data.targetStats.SetWeakness(duration);
			
			processor.QueueSkillEvent (data);
			
			return true;
		}
		#endregion
	}
}
