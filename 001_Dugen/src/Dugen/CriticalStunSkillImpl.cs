/*
 * Upgrades a triggering hit that carries the STUNNED flag to CRITICAL, by editing
 * data.originalData in place.
 */
using System;

namespace Dugen
{
    /*
     * スキル「急所」/ CRITICAL_STUN 「無属性防御・気絶増強」
     * ver 1.2.0
     */
    [Obsolete("seems unused")]
    public class CriticalStunSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.originalData != null)
            {
                // 気絶判定で必ず首落とし
                if (data.originalData.IsFlagSet(SkillFlags.STUNNED) == true)
                {
                    data.originalData.SetFlag(SkillFlags.CRITICAL);
                }

                // Returns true whenever a triggering attack exists, even when no flag was changed.
                return true;
            }

            return false;
        }
    }
}
