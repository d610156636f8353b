using Dugen.Items;

namespace Dugen
{
	public class FinishAttackSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			/* Test if target exist */
			if (data.target != null) {
				
				/* Rage grows after finishing an attack */
			    data.userStats.ModifyCharacteristic(Trait.RAGE, data.skill.param[0]);
				return true;
			}
			return false;
			
		}
		
		#endregion
		
		
	}
}
