/*
 * A passive skill that, while the user has rage, grants resistances with duration 1, chosen by the
 * bits of param[0]. It also marks the skill as activated or not, so that the marker mirrors the
 * rage state.
 */
using System.Diagnostics;

namespace Dugen {
  public class ResistanceAuraSkillImpl : SkillImpl {
    public override bool Process( PassiveSkillData data, DungeonProcessor processor ) {
      bool rage = data.userStats.HaveRage();
      ActivatedSkills actvSkills = data.user.GetActivatedSkills();
      // Activation is updated before the rage check, so the marker is cleared when rage ends.
      if ( actvSkills != null ) {
        actvSkills.SetActivated( data.skill, rage );
      } // if
      if ( !rage ) {
        return false;
      } // if
      Stats mods = data.userStats;
      // The bits are 1 poison, 2 charm, 4 fire, 8 freeze and 16 lightning; for example, 5 = 1 + 4
      // gives poison and fire. Each set bit adds an absolute +1 with duration 1.
      int resistances = data.skill.param[0];
      if ( ( resistances & 1 ) == 1 ) {
        mods.AddTraitChange( Trait.RESISTANCE_POISON, StatsChangeType.CHANGE_ABSOLUTE, 1, 1, StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill );
      } // if
      if ( ( resistances & 2 ) == 2 ) {
        mods.AddTraitChange( Trait.RESISTANCE_CHARM, StatsChangeType.CHANGE_ABSOLUTE, 1, 1, StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill );
      } // if
      if ( ( resistances & 4 ) == 4 ) {
        mods.AddTraitChange( Trait.RESISTANCE_FIRE, StatsChangeType.CHANGE_ABSOLUTE, 1, 1, StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill );
      } // if
      if ( ( resistances & 8 ) == 8 ) {
        mods.AddTraitChange( Trait.RESISTANCE_FREEZE, StatsChangeType.CHANGE_ABSOLUTE, 1, 1, StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill );
      } // if
      if ( ( resistances & 16 ) == 16 ) {
        mods.AddTraitChange( Trait.RESISTANCE_LIGHTNING, StatsChangeType.CHANGE_ABSOLUTE, 1, 1, StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill );
      } // if
      return true;
    } // Process
  } // ResistanceAuraSkillImpl
} // Dugen
