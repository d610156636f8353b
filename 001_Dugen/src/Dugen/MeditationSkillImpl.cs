/*
 * Restores param[0] percent of the user's maximum MP and records the amount in data.data.
 */
namespace Dugen
{
    /**
     * スキル「瞑想」/ MEDITATION
     * 「無属性・超自然・単発支援」
     * ver 1.0.0 
     */
    public class MeditationSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.user == null)
            {
                return false;
            }

            // 回復値を得る
            var actual = data.userStats.GetMaxMP() * data.skill.param[0] / 100;
                
            data.userStats.AddMana(actual);
            data.data = actual;

            processor.QueueSkillEvent(data);
            return true;
        }
    }
}
