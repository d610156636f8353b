/*
 * Heals the user by param[0]. The amount Heal returns, not param[0], is stored in data.data and
 * used for the heal event.
 */
namespace Dugen
{
    /**
     * スキル「大治療の心得」/ MAJOR_HEAL「無属性・自分補助・回復のみ」
     * ver 3.0.2
     * ver 3.2.5
     */
    public class HealSkillImpl : SkillImpl
    {
        public override bool Process(
            SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            data.data = data.userStats.Heal(data.skill.param[0]);
            processor.QueueHealEvent(data.user, data.data);
            processor.QueueSkillEvent(data);
            return true;
        }
    }
}
