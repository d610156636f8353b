/*
 * Gives a rage-gated chance to kill the target outright after one of the user's weapon attacks.
 * The activation flag in ActivatedSkills is updated on every call, before any gate, so it tracks
 * whether the user has rage right now. Bosses and minibosses resist and show a shield effect
 * instead.
 */
namespace Dugen
{
    /**
     * 技能習得技能 / スキル「会得確実処刑」/ DEATH_BLOW 「無属性・物理防御 確率一撃・怒り」
     * ver 1.0.2
     */
    public class DeathBlowSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            bool active = data.userStats.HaveRage();
            ActivatedSkills ps = data.user.GetActivatedSkills();
            if (ps != null)
            {
                ps.SetActivated(data.skill, active);
            }

            if (active == false)
            {
                return false;
            }
            
            if (data.originalData != null)
            {
                // 武器のみ
                if (data.originalData.IsFlagSet(SkillFlags.WEAPONRY) == false)
                {
                    return false;
                }

                // A failed roll still returns true; only a passed roll deals damage.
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

                    // Hitting for the target's current HP empties it. The same amount goes to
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
