/*
 * Raises a critical triggering attack's damage by param[0] percent and returns false for
 * non-critical attacks. Example: damage 40 and param[0] 25 give 50.
 */
using Dugen.Items;

namespace Dugen
{
	public class IntuitionSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			if (! data.originalData.IsFlagSet(SkillFlags.CRITICAL)) {
				return false;
			}
			
			SkillData originalData = data.originalData;
			originalData.damage = originalData.damage + ((originalData.damage * data.skill.param [0] / 100));
			return true;
		}
		
		#endregion
		
		
	}
}
