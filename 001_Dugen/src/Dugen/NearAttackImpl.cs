/*
 * Resolves a melee weapon attack worth the user's POWER, then zeroes AP and queues hit and skill
 * events. Bits of param[0] turn off the evasion and critical checks.
 */
namespace Dugen
{
    // 近距離攻撃
    // param[0]: bit0-ignore avoid, bit 1 - ignore critical
    public class NearAttackImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.target != null)
            {
                data.damage = data.user.GetTrait(Trait.POWER) * 1;
                data.effect = AttackEffectType.PHYSICAL;
                // FAR is not set, unlike FarAttackImpl, so follow-ups that check FAR treat this as
                // a close-range attack.
                data.SetFlag(SkillFlags.WEAPONRY);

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
