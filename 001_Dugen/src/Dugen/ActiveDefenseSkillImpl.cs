using Dugen.Items;

namespace Dugen
{
	/* This is a "side" skill - that is, it will be performed in "response" to a player attack and will hurt the enemy
	 * that was doing the attack if successful */
	public class ActiveDefenseSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			/* Side attack is only counted if users and target are in place */
			if (data.user != null && data.target != null) {
				/* Can't do this skill if attacked from far away or magic */
				if (data.originalData.IsFlagSet(SkillFlags.FAR) || data.originalData.IsFlagSet(SkillFlags.MAGIC)) {
					return false;
				}
				
				/* Try hurting target, ignore evasion */
				data.effect = AttackEffectType.PHYSICAL;
				data.damage = data.userStats.GetTrait (Trait.DEFENSE) * data.skill.param [0] / 100 ;
				/* Don't allow this skill to do stun */
				data.SetFlag(SkillFlags.IGNORE_STUN);
				data.SetFlag(SkillFlags.IGNORE_EVASION);
				battleLogics.MakeDamage (data);
				
				if (data.damage > 0) {
					/* Hit the target - the user emits the effect */
					processor.QueueHitEvent (data.target, data.user, data.damage);
					processor.QueueSkillEvent (data);
				}
				return true;
			}
			return false;
		}
		
		#endregion
	}
}
