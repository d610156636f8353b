/*
 * Moves mana from the target to the user after a weapon hit, by a share of that hit's damage. The
 * amount is recorded in data.data.
 */
namespace Dugen
{
    /**
     * 武具技能 / スキル「魔力吸収」/ DRAIN_MP 「無属性防御・敵魔力吸収」
     * ver 1.0.0
     */
    public class MPStealSkillImpl : SkillImpl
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

                // 比率は切り捨て
                int actual = 1 + data.originalData.damage * data.skill.param[0] / 100;

                // 0以上のマイナスに強制
                // limit to minus amount to zero
                if (data.skill.param[1] == 1)
                {
                    int max = data.targetStats.GetMP();
                    // 横取り禁止処理
                    if (actual > max)
                    {
                        actual = max;
                    }
                }

                data.userStats.AddMana(actual);
                data.targetStats.AddMana(-actual);

                data.data = actual;

                processor.QueueSkillEvent(data);
                return true;
            }

            return false;
        }
    }
}
