/*
 * Puts a target that is neither a boss nor undead under mind control for WILL*param[0]/100 turns,
 * reduced by charm resistance. It then changes the target's MAX_HP by param[1] and SPEED by
 * param[2] as relative changes for the same time. Immune targets get a shield effect, and the call
 * returns false.
 */
using Dugen.Items;

namespace Dugen
{
	public class MindControlSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			
			if (data.target == null) {
				return false; 
			}
				
			/* Bosses and undead immune to this */
			if (data.target.IsBossOrMiniboss() || data.target.IsUndead()) {
				processor.QueueEvent(new EffectEvent(data.target.GetPos(), "blue_shield", true, false));
				return false;
			}
			
			int enthrallDuration = data.userStats.GetTrait(Trait.WILL) * data.skill.param[0] / 100;
			// A resisted duration of zero is not checked here, so the control and trait changes
			// are still applied with it.
			enthrallDuration = data.targetStats.ModifyDurationByResistance(Trait.RESISTANCE_CHARM, enthrallDuration);

			data.targetStats.SetMindControl(enthrallDuration);
			// Runs after SetMindControl, so the alignment update sees the control state just set.
			data.target.UpdateActiveAlignment();
			
			/* The monster also gets its max HP and SPEED changed */
			data.targetStats.AddTraitChange(Trait.MAX_HP, 
				StatsChangeType.CHANGE_RELATIVE, data.skill.param[1],
				enthrallDuration, StatsChangeSource.SOURCE_SKILL, data.skill);
			data.targetStats.AddTraitChange(Trait.SPEED, 
				StatsChangeType.CHANGE_RELATIVE, data.skill.param[2], 
				enthrallDuration, StatsChangeSource.SOURCE_SKILL, data.skill);
			
			processor.QueueSkillEvent(data);
			return true;
		}
		
		#endregion
		
	}
}
