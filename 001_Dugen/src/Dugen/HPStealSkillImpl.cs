/*
 * Heals the user by a share of the damage from a triggering weapon attack, then queues heal and
 * skill events.
 */
namespace Dugen
{
    /**
     * 技能 / スキル「体力吸収」/ DRAIN_HP
     * 「無属性・物理防御・敵体力吸収」
     * ver 1.0.0
     */
    public class HPStealSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.originalData != null)
            {
                // 武器のみ
                if (data.originalData.IsFlagSet(SkillFlags.WEAPONRY) == false)
                {
                    return false;
                }

                // 小数点以下切り捨てだと、回復が 0になる。 
                int actual = 1 + data.originalData.damage * data.skill.param[0] / 100;

                data.userStats.Heal(actual);
                data.data = actual;

                processor.QueueHealEvent(data.user, actual);
                processor.QueueSkillEvent(data);

                return true;
            }

            return false;
        }
    }
}
