/*
 * Slows a poisoned target after a weapon hit, for exactly as many turns as the poison has left. A
 * target that is not poisoned is left alone.
 */
namespace Dugen
{
    /**
     * スキル「麻痺毒」/ PARALYZING_POISON「無属性・物理・毒強化」
     * 敵毒継続時間中だけ、敵速度低下
     * ver 3.1.2
     */
    public class ParalyzingPoisonSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            // 非武器攻撃 (魔法・近距離)は弾く
            if (data.originalData.IsFlagSet(SkillFlags.WEAPONRY) == false)
            {
                return false;
            }

            if (data.target != null)
            {
                Status ss = data.targetStats.GetStatus();
                int turns_left = ss.TurnsLeft(StateFlag.POISONED);
                if (turns_left <= 0)
                {
                    return false;
                }

                // 毒状態中は、速度を低下させて毒継続ターン含めてキャンセル
                data.targetStats.RemoveTraitChangesFor(data.skill);
                data.targetStats.AddTraitChange(
                    Trait.SPEED, StatsChangeType.CHANGE_RELATIVE, -data.skill.param[0], turns_left,
                    StatsChangeSource.SOURCE_SKILL, data.skill);

                return true;
            }

            return false;
        }
    }
}
