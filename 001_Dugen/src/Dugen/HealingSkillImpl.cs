/*
 * Heals the user by param[0] + WILL*param[1]/100, queues heal and skill events, and always returns
 * true.
 */
using System.Collections;
using System.Collections.Generic;

using Dugen.Items;

namespace Dugen
{
	public class HealingSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			/* Healing is scaled with own will */
			int healAmount = data.skill.param[0] + data.userStats.GetTrait(Trait.WILL) 
				* data.skill.param[1] / 100;
			
			
			// data.data stores the value Heal returns, not healAmount, so the heal event shows
			// that returned figure.
			data.data = data.userStats.Heal (healAmount);

			/* Queue animation effect */
			processor.QueueHealEvent (data.user, data.data);
			processor.QueueSkillEvent(data);
			return true;
		}
		
		#endregion
		
		
	}
}
