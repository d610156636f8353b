using Dugen.Items;

namespace Dugen
{
	public class BackstabSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			if (data.target != null) {
				/* Damage is scaled with own power and speed */
				data.damage = (data.user.GetTrait (Trait.POWER) + data.user.GetTrait (Trait.SPEED)) 
					* data.skill.param [0] / 100;
				data.effect = AttackEffectType.PHYSICAL;
				/* Don't allow this attack to be critical hit, nor to be evaded */
				data.SetFlag (SkillFlags.IGNORE_CRITICAL);
				data.SetFlag (SkillFlags.IGNORE_EVASION);
				data.SetFlag (SkillFlags.WEAPONRY);
				
				battleLogics.SkillAttack (data);
				data.user.ZeroAP ();
				
				/* Place damage tag over target and do actual skill */
				processor.QueueHitEvent (data.target, data.user, data.damage);
				processor.QueueSkillEvent (data);
				return true;
			}
			
			/* Failed, display skill at surrounding position */
			DungeonPos pos = data.user.GetPos ();
			pos.Move (data.user.LookingTo ());
			processor.QueueSkillEventAtPos (data, pos);
			
			return false;
		}
		
		#endregion
	}
}
