using Dugen.Items;

namespace Dugen
{
	public class PowerAttackSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			if (data.target != null) {
				data.effect = AttackEffectType.PHYSICAL;
				data.damage = data.userStats.GetTrait(Trait.POWER) * data.skill.param [0] / 100;
				/* Don't allow this attack to be critical hit */
				data.SetFlag (SkillFlags.IGNORE_CRITICAL);
				/* Don't allow this skill to do stun */
				data.SetFlag (SkillFlags.IGNORE_STUN);
				data.SetFlag (SkillFlags.WEAPONRY);
				
				battleLogics.SkillAttack(data);
				
				/* Add an extra roll for possible stun */
				if (Dice.Occurs (data.skill.param [1])) {
					data.targetStats.SetStunned (3, 0);
					data.SetFlag(SkillFlags.STUNNED);
				}
				
				/* Place damage tag over target, called separately because it's done even if target has no hp left */
				processor.QueueHitEvent(data.target, data.user, data.damage);
				
				/* Do actual skill */
				processor.QueueSkillEvent(data);
				return true;
			}
			
			/* Failed, display skill at surronding position */
			DungeonPos pos = data.user.GetPos ();
			pos.Move (data.user.LookingTo());
			processor.QueueSkillEventAtPos (data, pos);
			
			return false;
		}
		
		#endregion
		
		
		
		
	}
}
