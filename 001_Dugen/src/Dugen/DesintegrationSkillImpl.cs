/*
 * Fires a ranged magical lightning attack that ignores evasion and ends the user's turn by zeroing
 * AP. It either removes a non-boss target's whole HP or deals WILL-scaled damage through normal
 * attack resolution.
 */
namespace Dugen
{
    /**
     * スキル「分解」/ DESINTEGRATE 「無属性・魔法・2択技」
     * ver 1.0.0
     */
    public class DesintegrationSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.target != null)
            {
                data.effect = AttackEffectType.LIGHTNING;
                data.SetFlag(SkillFlags.MAGIC);
                data.SetFlag(SkillFlags.FAR);
                data.SetFlag(SkillFlags.IGNORE_EVASION);

                // 一定の確率で、ボス以外は即死
                if ((Dice.Occurs(data.skill.param[1]) == true) && (data.target.IsBossOrMiniboss() == false))
                {
                    // HP0にする
                    int amount = data.target.GetTrait(Trait.HP);
                    // The instant kill bypasses SkillAttack, so data.damage equals the HP removed.
                    data.target.Hit(amount);
                    data.damage = amount;
                }
                else
                {
                    // 通常の魔法攻撃
                    data.damage = data.user.GetTrait(Trait.WILL) * data.skill.param[0] / 100;
                    battleLogics.SkillAttack(data);
                }

                data.user.ZeroAP();

                processor.QueueHitEvent(data.target, data.user, data.damage);
                processor.QueueSkillEvent(data);

                return true;
            }

            return false;
        }
    }
}
