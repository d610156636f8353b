/*
 * Adds (WILL + POWER) * param[0] / 100 to the triggering attack's damage, but only when that
 * attack is flagged WEAPONRY; otherwise it returns false and changes nothing.
 */
using Dugen.Items;

namespace Dugen
{
	public class HolyWeaponSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			if (! data.originalData.IsFlagSet(SkillFlags.WEAPONRY)) {
				return false;
			}
			
			int addition = (data.user.GetTrait(Trait.WILL) + data.user.GetTrait (Trait.POWER)) 
				* data.skill.param [0] / 100;
			
			data.originalData.damage = data.originalData.damage + addition;
	
			return true;
		}
		
		#endregion
		
		
	}
}
