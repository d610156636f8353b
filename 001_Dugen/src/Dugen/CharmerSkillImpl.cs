using System.Xml.Linq;

using Dugen.Items;

namespace Dugen
{
	public class CharmerSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl
		
		public override bool Process (PassiveSkillData data, DungeonProcessor processor)
		{
			/* Should be active in red rage */
			bool active = data.userStats.HaveRage();
			
			/* Update activated skills list */
			ActivatedSkills skillist = data.user.GetActivatedSkills();
				
			if (skillist != null) {
				skillist.SetActivated(data.skill, active);
			}
			
			/* Return suppose it had done something otherwise - do nothing if not in rage */
			if (! active) {
				return false;
			}
			
			/* Examine 4 squares around source */
			Dungeon dungeon = processor.GetDungeon();
			DungeonPos pos = data.user.GetPos();
			DirectionDescriptor[] dirstor = DirectionDescriptor.directions;
			int count = 0;
			for (int i = 0; i < 4; i++) {
				DungeonPos testPos = new DungeonPos(pos.X+dirstor[i].dx, pos.Y+dirstor[i].dy);
			    DungeonTile tile = dungeon.GetTile(testPos);
				Monster monter = tile.occupied;
				if (monter != null && data.user.CanAttack(monter)) {
					Status stats = monter.GetStatus ();
					if (stats.IsCursed()) {
						/* Drain life from the cursed monster */
						SkillData moneData = new SkillData (data);
						moneData.UpdateTarget(monter);
						moneData.damage = data.skill.param[0];
					
						/* Hit the monster and heal self by the same amount */
						moneData.data = moneData.damage;
						monter.Hit(moneData.damage);

						data.userStats.HealRageIntact(moneData.damage);

						/* Healing effect */
						processor.QueueHealEvent(data.user, moneData.damage);
						/* Target effect */
						processor.QueueHitEvent(moneData.target, data.user, moneData.damage);
			
			
						/* Notify skill call for hud and animation effects */
				    	processor.QueueSkillEvent (moneData);
						count++;
					}
				}
			}
			
			return count > 0;
		}
		#endregion
	}
}
