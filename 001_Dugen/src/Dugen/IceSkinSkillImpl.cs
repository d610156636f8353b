/*
 * Adds a permanent passive DEFENSE bonus equal to param[0] percent of the defense value in istats.
 */
namespace Dugen
{
    /**
     * 秘術 / スキル「氷皮」/ ICE_SKIN
     * 「無属性・物理防御・防御力UP」
     * ver 1.0.0 
     */
    public class IceSkinSkillImpl : SkillImpl
    {
        public override bool Process(PassiveSkillData data, int[] istats)
        {
            // 永続的に変化させるようにしている
            int defense = istats[(int)Trait.DEFENSE] * data.skill.param[0] / 100;

            data.userStats.AddTraitChange(
                Trait.DEFENSE, StatsChangeType.CHANGE_ABSOLUTE, defense, TraitChangeStruct.INFINITE,
                StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);

            return true;
        }
    }
}
