/*
 * Two follow-ups that may poison the target of a triggering attack. The first accepts only weapon
 * attacks and scales poison by speed plus WILL. The second rejects only ranged attacks and scales
 * by speed alone. Both set the POISON effect before rolling param[2], and queue the skill event
 * only on success.
 */
namespace Dugen
{
    /**
     * 技能 / スキル「毒撃ち」/ POISONING「無属性防御・武器攻撃に毒付加」
     * ver 3.0.1
     */
    // param[0] - 毒値
    public class PoisoningSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            // 非武器攻撃 (魔法攻撃)は弾く
            if (data.originalData.IsFlagSet(SkillFlags.WEAPONRY) == false)
            {
                return false;
            }

            if (data.target != null)
            {
                data.effect = AttackEffectType.POISON;
            
                // 確率成分
                if (Dice.Occurs(data.skill.param[2]) == false)
                {
                    return false;
                }

                // 速度と意志を使用する
                int amount = 1 +
                    (data.userStats.GetSpeed() + data.userStats.GetTrait(Trait.WILL)) *
                    data.skill.param[1] / 100;
                data.targetStats.SetPoisoned(data.skill.param[0], amount);
                processor.QueueSkillEvent(data);
                return true;
            }

            return false;
        }
    }

    /**
     * スキル「毒撃ちの近接」/ POISONING_NEAR「無属性防御武器攻撃に毒付加」
     * ver 3.1.3
     */
    // param[0] - 毒値, param[1] - 比率, param[2] - 発生確率
    public class PoisoningNearSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            // 遠距離攻撃は弾く
            if (data.originalData.IsFlagSet(SkillFlags.FAR) == true)
            {
                return false;
            }

            if (data.target != null)
            {
                data.effect = AttackEffectType.POISON;

                // 確率成分
                if (Dice.Occurs(data.skill.param[2]) == false)
                {
                    return false;
                }

                // Speed 12 with param[1] 25 gives 1 + 3 = 4.
                int amount = 1 + data.userStats.GetSpeed() * data.skill.param[1] / 100;
                data.targetStats.SetPoisoned(data.skill.param[0], amount);

                processor.QueueSkillEvent(data);
                return true;
            }

            return false;
        }
    }
}
