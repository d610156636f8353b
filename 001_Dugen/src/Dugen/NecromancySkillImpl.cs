using System.Collections;
using System.Collections.Generic;

using Dugen.Items;

namespace Dugen
{
	public class NecromancySkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			/* Test if skill is used by target, if not it will fail (target don't have it) */
			if (data.user != null)
			{
				/* Heal and restore mana */
				
				data.userStats.Heal (data.skill.param[0]);
				data.userStats.AddMana (data.skill.param[1]);
				data.data = data.skill.param[0];
	
				/* Queue animation effect */
				processor.QueueSkillEvent(data);
				return true;
			}
			return false;
		}
		
		#endregion
		
		
	}
}
