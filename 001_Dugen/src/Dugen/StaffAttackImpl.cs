/*
 * Resolves a staff attack that counts as a ranged weapon hit, worth half of POWER plus WILL. Then
 * it zeroes AP and queues hit and skill events.
 */
using Dugen.Items;

namespace Dugen
{
    /*
     * 技能 / スキル「杖術」/ STAFF_STYLE
     * 「物理・武器・杖」
     * (力 + 意志)の50%。
     * ver 1.1.0
     */
    public class StaffAttackImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.target != null)
            {
                data.effect = AttackEffectType.PHYSICAL;
                data.SetFlag(SkillFlags.WEAPONRY);
                data.SetFlag(SkillFlags.FAR);

                // Integer halving drops the remainder: POWER 15 and WILL 8 give 11.
                data.damage = (data.user.GetTrait(Trait.POWER) + data.user.GetTrait(Trait.WILL)) / 2;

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
