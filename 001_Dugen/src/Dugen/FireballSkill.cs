using System.Xml.Linq;

using Dugen.Items;

namespace Dugen
{
	/* Skill modifying the next attack of its user, increasing its damage */
	public class FireBoostSkillImpl: SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			/* Test if attack is fire */
			if (data.originalData.effect != AttackEffectType.FIRE) {
				return false; /* Done nothing here.. */
			}
			
			/* Calculate damage bonus and adjust damage */
			int damageBonus = data.originalData.damage * data.skill.param [0] / 100;
			data.originalData.damage += damageBonus;
			return true;
		}
		
		#endregion
	}
	
	/* Skill modifying the next attack of its user, increasing its damage */
	public class IceBoostSkillImpl: SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			/* Test if attack is freeze */
			if (data.originalData.effect != AttackEffectType.FREEZE) {
				return false; /* Done nothing here.. */
			}
			
			/* Calculate damage bonus and adjust damage */
			int damageBonus = data.originalData.damage * data.skill.param [0] / 100;
			data.originalData.damage += damageBonus;
			return true;
		}
		
		#endregion
	}
	
	/* Skill modifying the next attack of its user, increasing its damage */
	public class LightningBoostSkillImpl: SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			/* Test if attack is lightning */
			if (data.originalData.effect != AttackEffectType.LIGHTNING) {
				return false; /* Done nothing here.. */
			}
			
			/* Calculate damage bonus and adjust damage */
			int damageBonus = data.originalData.damage * data.skill.param [0] / 100;
			data.originalData.damage += damageBonus;
			return true;
		}
		
		#endregion
	}
	
	/* Hits the target and its neighbours in 5 directions, scaled by direction ratio */
	public class FireballSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		public override bool Process (SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
		{
			Dungeon dungeon = battleLogics.GetDungeon ();
			if (data.target != null) {
				data.effect = AttackEffectType.FIRE;
				data.SetFlag (SkillFlags.MAGIC);
				data.SetFlag (SkillFlags.FAR);
				data.SetFlag (SkillFlags.IGNORE_EVASION);
				
				/* Damage is scaled with own will */
				data.damage = data.user.GetTrait (Trait.WILL) * data.skill.param [0] / 100;
				DungeonPos targetPos = data.target.GetPos ();
				
				/* Hit all crosses neighbours */
				DirectionDescriptor[] directions = DirectionDescriptor.directions;
				int hitCount = 0;
				
				for (int i = 0; i < 5; i++) {
					DungeonPos aroundPos = new DungeonPos (targetPos.X + directions [i].dx, targetPos.Y + directions [i].dy);
					DungeonTile tile = dungeon.GetTile (aroundPos);
					if (tile.occupied != null && data.user.CanAttack (tile.occupied)) {
						SkillData aroundData = new SkillData(data);
						aroundData.UpdateTarget (tile.occupied);
						aroundData.damage = (int) (aroundData.damage * directions[i].ratio);
						
						battleLogics.SkillAttack (aroundData);
						/* Also queue events for hud update and animation */
						processor.QueueHitEvent (aroundData.target, data.user, aroundData.damage);
						processor.QueueSkillEvent (aroundData);
						hitCount++;
						
						/* Try burn */
						if (data.skill.param [2] != 0) {
							/* Calculate number of turns the target burns and check dice */
							int burnAmount = aroundData.damage / data.skill.param [2];
							if (burnAmount> 0 && Dice.Occurs (data.skill.param [1])) {
								aroundData.targetStats.SetFired (data.skill.param [2], burnAmount);
							
							}
						}
					}
				}
				
				if (hitCount > 0) {
					/* Normal hit was done - first issue common skill event on mid spot, then clear target so no second
					 * skill event is issued by the attack framework (here) */
					processor.QueueSkillEventAtPos (data, data.target.GetPos());
					
					data.UpdateTarget (null);
					data.user.ZeroAP ();
					
					/* true to signal message has been queued */
					return true;
				}
			}

			/* Far attack to closest non-passable position on direction */
			DungeonPos pos = data.user.GetPos ();
			pos = dungeon.GetNonPassablePos (pos, data.user.LookingTo(), 5);
			processor.QueueSkillEventAtPos (data, pos);
			
			/* false to signal mana shouldn't be subtracted and next turn may happen immediately (do not zero AP) */
			return false;
		}
		#endregion
	}
}
