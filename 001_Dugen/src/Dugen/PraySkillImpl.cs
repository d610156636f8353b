/*
 * Against an undead target, raises the triggering attack's damage by param[0] percent. Then, on a
 * param[1] dice roll, it queues a skill event and sets horror for param[2] turns. A missing or
 * non-undead target returns false. The damage bonus stays even if the roll fails.
 */
using Dugen.Items;

namespace Dugen
{
	public class PraySkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			/* Only works against undead */
			if (data.target == null) {
				return false; }
			
			if (! data.target.IsUndead ()) {
				return false; }
			
			/* Damage bonus */
			data.originalData.damage += (data.originalData.damage * data.skill.param [0] / 100); 
			
			/* Roll for effect */
			if ( ! Dice.Occurs ( data.skill.param [1]) ) {
				return true; }
			
			/* Sound event */
			processor.QueueSkillEvent(data);
			/* Horror cast */
			data.targetStats.SetHorror( data.skill.param [2]);
				
			return true;
		}
		
		#endregion
		
	}
}
