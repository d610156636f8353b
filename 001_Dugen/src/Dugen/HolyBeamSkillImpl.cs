/*
 * Deals WILL-scaled magical fire damage that ignores evasion and zeroes the user's AP. Then two
 * separate rolls may add effects before the hit and skill events are queued.
 */
using System;

namespace Dugen
{
    /**
     * 神通力 / スキル「神のきらめき」/ HOLY_BEAM
     * 「無属性・魔法・燃焼・気絶」
     * ver 1.0.0 
     */
    [Obsolete("Seems unused")]
    public class HolyBeamSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.target != null)
            {           
                data.effect = AttackEffectType.FIRE;
                data.SetFlag(SkillFlags.MAGIC);
                data.SetFlag(SkillFlags.IGNORE_EVASION);

                data.damage =
                    data.user.GetTrait(Trait.WILL) * data.skill.param[0] / 100;

                battleLogics.SkillAttack(data);
                data.user.ZeroAP();

                // A passed param[1] roll burns with SetFired(2, damage / 2), using the damage
                // after SkillAttack; damage 15 gives 7.
                if (Dice.Occurs(data.skill.param[1]))
                {
                    data.targetStats.SetFired(2, data.damage / 2);
                }

                // The param[2] stun roll is separate from the burn roll, so both can land on one
                // cast.
                if (Dice.Occurs(data.skill.param[2]))
                {
                    data.targetStats.SetStunned(3,0);
                }
                 
                processor.QueueHitEvent(data.target, data.user, data.damage);
                processor.QueueSkillEvent(data);

                return true;
            }

            return false;
        }
    }
}
