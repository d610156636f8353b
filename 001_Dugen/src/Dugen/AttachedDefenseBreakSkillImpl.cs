/*
 * Rolls a chance to cut the target's defense and evasion for a time that its charm resistance
 * shortens, then queues a skill event. A false result means nothing was applied. param[0] is the
 * base duration, param[1] the chance and param[2] the size of the defense drop.
 */
namespace Dugen {
  public class AttachedDefenseBreakSkillImpl : SkillImpl {
    
    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      if ( data.target == null ) {
        return false;
      } // if
      if ( !Dice.Occurs( data.skill.param[1] ) ) {
        return false;
      } // if
      int duration = data.skill.param[0];
      // Resistance can shorten the duration down to zero, and zero counts as a full resist.
      int realDuration = data.targetStats.ModifyDurationByResistance( Trait.RESISTANCE_CHARM, duration );
      if ( realDuration == 0 ) {
        return false;
      } // if
      data.effect = AttackEffectType.CHARM;
      data.SetFlag( SkillFlags.MAGIC );
      data.SetFlag( SkillFlags.FAR );
      data.damage = 0;
      data.targetStats.AddTraitChange( Trait.DEFENSE, StatsChangeType.CHANGE_RELATIVE, -data.skill.param[2], realDuration, StatsChangeSource.SOURCE_SKILL, data.skill );
      data.targetStats.AddTraitChange( Trait.EVASION, StatsChangeType.CHANGE_RELATIVE, -100, realDuration, StatsChangeSource.SOURCE_SKILL, data.skill );
      processor.QueueSkillEvent( data );
      return true;
    } // Process

  } // AttachedDefenseBreakSkillImpl
} // Dugen
