using Dugen.Items;

namespace Dugen
{
	public class AngerSkillImpl: SkillImpl
	{
		/* Adds passive stat change to RAGE_GROWTH with infinite duration */
		#region implemented abstract members of SkillImpl

		public override bool Process (PassiveSkillData data, int[] istats)
				{
						
					/* Apply trait change with infinite duration */
					data.userStats.AddTraitChange(Trait.RAGE_GROWTH, 
						StatsChangeType.CHANGE_ABSOLUTE, data.skill.param[0], TraitChangeStruct.INFINITE,
						StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);
				
					return true;
				}
		#endregion
	}
}
