using Dugen.Items;

namespace Dugen
{
	public class StrongerSkillImpl: SkillImpl
	{
		/* Adds passive stat change to HP_MAX with infinite duration */
		#region implemented abstract members of SkillImpl

		public override bool Process (PassiveSkillData data, int[] istats)
		{			
			/* Apply trait change with infinite duration */
			data.userStats.AddTraitChange(Trait.MAX_HP, 
				StatsChangeType.CHANGE_RELATIVE, data.skill.param[0], TraitChangeStruct.INFINITE,
				StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);
			return true;
		}
		#endregion
	}
}
