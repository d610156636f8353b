/*
 * Two follow-up fire skills that ride on another attack, held in data.originalData. Each one
 * rejects a triggering attack that is already magical, rolls its chance, and turns itself into a
 * ranged magical fire hit scaled from the user's WILL plus POWER. The second class adds one more
 * gate: the triggering attack must be ranged. Both may set a burn before the hit is resolved, then
 * queue the hit and skill events.
 */
namespace Dugen
{
    /**
     * スキル「燃突」/ BURNING_CLASH 「魔法・火属性攻撃追加・燃焼」
     * ver 1.1.3
     */
    public class AttachedFireSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            // Without a target the method falls through and returns false, so nothing is queued.
            if (data.target != null)
            {
                // 魔法は弾く
                if (data.originalData.IsFlagSet(SkillFlags.MAGIC))
                {
                    return false;
                }
                // 確率成分
                if (Dice.Occurs(data.skill.param[1]) == false)
                {
                    return false;
                }

                // param[0] is a percentage of WILL + POWER, in integer math. With WILL 30, POWER
                // 20 and param[0] 150, damage is 50 * 150 / 100 = 75.
                data.damage = (data.user.GetTrait(Trait.WILL) + data.user.GetTrait(Trait.POWER))
                    * data.skill.param[0] / 100;
                data.effect = AttackEffectType.FIRE;
                data.SetFlag(SkillFlags.MAGIC);
                data.SetFlag(SkillFlags.FAR);                                
                // A param[2] of zero turns burning off and avoids a divide by zero. Burn strength
                // is the damage before SkillAttack divided by param[2]. Damage 25 with param[2] 4
                // gives 6; damage 3 gives 0, and no burn is set.
                if (data.skill.param[2] != 0)
                {
                    int dot = data.damage / data.skill.param[2];
                    if (dot > 0)
                    {                        
                        data.targetStats.SetFired(data.skill.param[2], dot);
                    }
                }

                battleLogics.SkillAttack(data);
                processor.QueueHitEvent(data.target, data.user, data.damage);
                
                processor.QueueSkillEvent(data);
                return true;
            }

            // ターゲットがいない
            return false;
        }
    }

    /**
     * スキル「追加熱線」/ THERMAL_CLASH 「魔法・火属性攻撃予約追加・燃焼」
     * ver 1.1.3
     */
    public class AttachedFireFarSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.target != null)
            {
                // 魔法は弾く
                if (data.originalData.IsFlagSet(SkillFlags.MAGIC))
                {
                    return false;
                }
                // 飛び道具のみ
                if (data.originalData.IsFlagSet(SkillFlags.FAR) == false)
                {
                    return false;
                }
                // 確率成分
                if (Dice.Occurs(data.skill.param[1]) == false)
                {
                    return false;
                }

                data.damage = (data.user.GetTrait(Trait.WILL) + data.user.GetTrait(Trait.POWER))
                    * data.skill.param[0] / 100;
                data.effect = AttackEffectType.FIRE;
                data.SetFlag(SkillFlags.MAGIC);
                data.SetFlag(SkillFlags.FAR);
                if (data.skill.param[2] != 0)
                {
                    int dot = data.damage / data.skill.param[2];
                    if (dot > 0)
                    {                        
                        data.targetStats.SetFired(data.skill.param[2], dot);
                    }
                }

                battleLogics.SkillAttack(data);
                processor.QueueHitEvent(data.target, data.user, data.damage);
                processor.QueueSkillEvent(data);
                return true;
            }

            // ターゲットがいない
            return false;
        }
    }    
}
