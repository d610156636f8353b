using Dugen.Items;

namespace Dugen
{
	public class MPBoostSkillImpl : SkillImpl
	{
		/* Adds "fake" passive stat change with infinite duration for BALL_BONUS_HP (and MP) */
		#region implemented abstract members of SkillImpl

		public override bool Process (PassiveSkillData data, int[] istats)
		{
			/* Apply HP change bonus */
			data.userStats.AddTraitChange(Trait.BALL_BONUS_HP, 
				StatsChangeType.CHANGE_ABSOLUTE, data.skill.param[0], TraitChangeStruct.INFINITE,
				StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);
			
			if (data.skill.param[1] != 0) {
			/* Apply MP change bonus */
				data.userStats.AddTraitChange(Trait.BALL_BONUS_MP, 
				  StatsChangeType.CHANGE_ABSOLUTE, data.skill.param[1], TraitChangeStruct.INFINITE,
				  StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);
				}
			
			return true;
		}
		#endregion
	}
}
