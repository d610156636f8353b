/*
 * Shrinks the target's view range for some turns, scaled by its charm resistance. The skill event
 * is queued only when some duration remains.
 */
namespace Dugen
{
    /**
     * スキル「闇気」/ DARKNESS 「闇属性・魔法・視界阻害」
     * ver 1.0.0
     */
    public class DarknessSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            if (data.target == null)
            {
                return false;
            }

            int rank = data.targetStats.GetTrait(Trait.RESISTANCE_CHARM);

            // A resistance rank of 3 blocks the effect before any ratio is looked up.
            if (rank == 3)
            {
                return false;
            }

            float ratio = BattleLogics.GetResistanceValue(rank);            
            // The cast truncates, so a small param[1] or ratio gives 0 turns and the skill fails.
            // VIEW_RANGE is lowered by an absolute param[0].
            int duration = (int)(data.skill.param[1] * ratio);

            if (duration == 0)
            {
                return false;
            }

            data.targetStats.AddTraitChange(
                Trait.VIEW_RANGE, StatsChangeType.CHANGE_ABSOLUTE, -data.skill.param[0], duration,
                StatsChangeSource.SOURCE_SKILL, data.skill);

            processor.QueueSkillEvent(data);
            return true;
        }
    }
}
