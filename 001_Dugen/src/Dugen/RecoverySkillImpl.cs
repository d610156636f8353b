using System.Collections;
using System.Collections.Generic;

using Dugen.Items;

namespace Dugen
{
	public class RecoverySkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			/* Test if skill is used by target, if not it will fail (target don't have it) */
			if (data.user != null)
			{
				/* Healing event for HUD */
				data.userStats.ClearBad ();
				
				data.data = data.userStats.Heal (data.skill.param[0]);
				data.userStats.AddMana (data.skill.param[1]);
	
				/* Queue animation effect */
				processor.QueueHealEvent (data.user, data.data);
				processor.QueueSkillEvent(data);
				return true;
			}
			return false;
		}
		
		#endregion
		
		
	}
}
