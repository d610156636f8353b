/*
 * Gives each weapon hit a param[0] chance to kill the target outright. Unlike DeathBlowSkillImpl,
 * it needs no rage and tracks no activation.
 */
namespace Dugen
{
    /**
     * スキル「保有者有利処刑」/ KILL_CHANCE「無属性防御確率一撃処刑」
     * ver 3.1.2
     */
    public class KillChanceSkillImpl : SkillImpl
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

                // A failed roll still returns true. A boss or miniboss gets the blue_shield effect
                // and a false result instead of dying.
                if (Dice.Occurs(data.skill.param[0]) == true)
                {
                    // HP0にする
                    if (data.target.IsBossOrMiniboss() == true)
                    {
                        // 今のところ発動条件はボスなので、ボスには効かないので完璧
                        processor.QueueEvent(
                            new EffectEvent(data.target.GetPos(), "blue_shield", true, false));
                        return false;
                    }

                    // Hitting for the target's current HP empties it, and the amount goes to
                    // data.data and the hit event.
                    int amount = data.target.GetTrait(Trait.HP);
                    data.target.Hit(amount);
                    data.data = amount;

                    processor.QueueHitEvent(data.target, data.user, amount);
                    processor.QueueSkillEvent(data);                    
                }

                return true;
            }

            return false;
        }
    }
}
