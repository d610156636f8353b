/*
 * Shackles the target for param[0] turns, then attacks it as far magic charm for (WILL + POWER) *
 * param[1] / 100 damage through SkillAttack.
 */
using Dugen.Items;

namespace Dugen
{
	public class ShackleSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			if (data.target == null) {
				return false;
			}
			
			int duration = data.skill.param [0];
			data.targetStats.SetShackled (duration, StatsChangeSource.SOURCE_SKILL, data.skill);

			data.effect = AttackEffectType.CHARM;
			data.SetFlag (SkillFlags.MAGIC);
			data.SetFlag (SkillFlags.FAR);
			data.damage = (data.user.GetTrait(Trait.WILL) + data.user.GetTrait (Trait.POWER)) 
				* data.skill.param [1]/ 100;
			battleLogics.SkillAttack (data);
			// Damage is checked after SkillAttack has run, so the hit tag appears only for
			// positive damage; the skill event is queued either way.
			if (data.damage > 0) {
				processor.QueueHitEvent (data.target, data.user, data.damage);
			}
			processor.QueueSkillEvent (data);
			return true;
		}
		#endregion
		
		
		
	}
}
