using Dugen.Items;

namespace Dugen
{
	public class StingerAttackSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			/* Damage is given by own speed, always critical */
			data.damage = data.user.GetTrait (Trait.SPEED);
			data.effect = AttackEffectType.PHYSICAL;
			data.SetFlag (SkillFlags.CRITICAL);
			data.SetFlag (SkillFlags.FAR);
			data.SetFlag (SkillFlags.WEAPONRY);
			
			if (data.target != null) {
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
