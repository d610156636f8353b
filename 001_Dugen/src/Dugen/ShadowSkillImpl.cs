using Dugen.Items;

namespace Dugen
{
	public class ShadowSkillImpl: SkillImpl
	{
		#region implemented abstract members of SkillImpl

		public override bool Process (PassiveSkillData data, DungeonProcessor processor)
		{
			/* static integer is used to countdown number of ticks remaining until return back stealth ability */
			ActivatedSkills skilllist = data.user.GetActivatedSkills();			
			
			if (coolOff != 0) {
				coolOff--;
				if (skilllist != null) {
					skilllist.SetActivated(data.skill, false);
				}
				return false;
			}
			
			LastAction lastAction = data.user.GetLastAction();
			
			/* Shadow grant stealth always - except if unit is attacking or activating a skill */
			if ((lastAction == LastAction.IDLE) || (lastAction == LastAction.MOVE)) {
				/* No, can use passive skills */
				data.userStats.SetInvisible();
				if (skilllist != null) {
					skilllist.SetActivated(data.skill, true);
				}
				return true;
			} else {
				/* Yes, unit has attacked, disable invisible status and start the cool off countdown */
				coolOff = data.skill.param[0];
				data.userStats.SetVisible();
				if (skilllist != null) {
					skilllist.SetActivated(data.skill, false);
				}
				return false;
			}
			

		}
		#endregion
		
		public static int coolOff=0;
	}
}
