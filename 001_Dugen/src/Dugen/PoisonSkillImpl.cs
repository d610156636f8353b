/*
 * Makes a POWER attack that always poisons the target, with strength taken from the user's speed.
 * Then it zeroes AP and queues events.
 */
namespace Dugen
{
    /*
     * 技能 / スキル「毒」/ POISON 
     * 「無属性・武器・毒攻撃」 
     *  poison_attack
     * 毒攻撃です。
     * ver 1.0.0 works fine
     * ver 3.0.1 - poison is surely working
     */
    // param[0] - 毒価値
    public class PoisonSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.target != null)
            {
                data.effect = AttackEffectType.POISON;                

                data.damage = data.user.GetTrait(Trait.POWER);
                battleLogics.SkillAttack(data);
                data.user.ZeroAP();

                // 使用者の速度を毒の強さに使う
                int speed = data.userStats.GetSpeed();
                // The poison is set after SkillAttack and needs no roll. SetPoisoned receives
                // param[0] and the user's speed.
                data.targetStats.SetPoisoned(data.skill.param[0], speed);
                    
                processor.QueueHitEvent(data.target, data.user, data.damage);
                processor.QueueSkillEvent(data);
                return true;
            }

            return false;
        }
    }
}
