/*
 * Resolves a ranged weapon attack worth 70% of POWER plus SPEED, then zeroes the user's AP and
 * queues hit and skill events. Bits of param[0] turn off the evasion and critical checks.
 */
namespace Dugen
{
    /*
     * 遠距離攻撃
     * FAR_ATTACK
     * 遠距離攻撃です。(力 + 素早さ)の70%。
     * ver 1.0.0
     */
    // param[0]: bit0-ignore avoid, bit 1 - ignore critical
    public class FarAttackImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.target != null)
            {                
                // Multiplying before dividing keeps the integer result close: POWER 12 and SPEED 9
                // give 7 * 21 / 10 = 14.
                data.damage = (7 * (data.user.GetTrait(Trait.POWER) + data.user.GetTrait(Trait.SPEED))) / 10;
                data.effect = AttackEffectType.PHYSICAL;
                data.SetFlag(SkillFlags.FAR);
                data.SetFlag(SkillFlags.WEAPONRY);

                // The two bits are independent. param[0] 3 sets both IGNORE_EVASION and
                // IGNORE_CRITICAL; 2 sets only IGNORE_CRITICAL.
                if ((data.skill.param[0] & 1) == 1)
                {
                    data.SetFlag(SkillFlags.IGNORE_EVASION);
                }
                if ((data.skill.param[0] & 2) == 2)
                {
                    data.SetFlag(SkillFlags.IGNORE_CRITICAL);
                }
                
                battleLogics.SkillAttack(data);
                data.user.ZeroAP();

                processor.QueueHitEvent(data.target, data.user, data.damage);
                processor.QueueSkillEvent(data);
                return true;
            }

            return false;
        }
    }
}
