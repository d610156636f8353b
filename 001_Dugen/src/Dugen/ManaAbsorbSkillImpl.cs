/*
 * Gives the user mana equal to param[0] percent of the damage from a triggering magical attack.
 */
namespace Dugen
{
    /**
     * 技能 / スキル「魔力吸収」/ MANA_ABSORB 「無属性・魔法防御・敵魔力吸収」
     * ver 1.0.0
     */
    public class ManaAbsorbSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.originalData != null)
            {
                // 魔法のみ
                if (data.originalData.IsFlagSet(SkillFlags.MAGIC) == false)
                {
                    return false;
                }

                // There is no +1 here, unlike the drain skills, so a small hit can give 0: damage
                // 9 with param[0] 10 gives 0.
                var actual = data.originalData.damage * data.skill.param[0] / 100;

                data.userStats.AddMana(actual);
                data.data = actual;

                processor.QueueSkillEvent(data);
                return true;                
            }

            return false;
        }
    }
}
