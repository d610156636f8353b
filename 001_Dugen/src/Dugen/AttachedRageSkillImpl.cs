/*
 * Raises the user's rage as a follow-up to a non-magical triggering attack, if the chance roll
 * passes. The target takes no damage, and only the skill event is queued for display.
 */
namespace Dugen
{
    /**
     * スキル「闘志緩和」/ LESSEN_RAGE「精神・物理・怒り緩和」
     * ver 1.1.0
     */
    public class AttachedRageSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.target != null)
            {
                // 魔法・超自然攻撃は弾く
                if (data.originalData.IsFlagSet(SkillFlags.MAGIC))
                {
                    return false;
                }

               // 確率成分
                if (Dice.Occurs(data.skill.param[1]) == false)
                {
                    return false;
                }

                data.effect = AttackEffectType.CHARM;
                data.SetFlag(SkillFlags.MAGIC);
                data.SetFlag(SkillFlags.FAR); // 可変距離
                data.damage = 0;

                // スキル側で怒り強化値を決定可能であれば優先し、そうでなければProfileを使う
                int value =
                    data.skill.param[0] != 0 ? data.skill.param[0] :
                    data.userStats.GetTrait(Trait.RAGE_GROWTH);
                
                data.userStats.RageUp(value);

                processor.QueueSkillEvent(data);
                return true;
            }

            // ターゲットがいない
            return false;
        }
    }
}
