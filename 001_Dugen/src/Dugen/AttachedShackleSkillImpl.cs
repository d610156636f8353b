/*
 * After a non-magic hit and a param[1] roll, shackles the target with param[0] and records this
 * skill as the source. It then queues a zero-damage skill event; in every other case it returns
 * false.
 */
namespace Dugen {
  public class AttachedShackleSkillImpl : SkillImpl {
    
    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      if ( data.target != null ) {
        if ( data.originalData.IsFlagSet( SkillFlags.MAGIC ) ) {
          return false;
        } // if
        if ( !Dice.Occurs( data.skill.param[1] ) ) {
          return false;
        } // if
        // The effect type is set to CHARM for this zero-damage status.
        data.effect = AttackEffectType.CHARM;
        data.SetFlag( SkillFlags.MAGIC );
        data.SetFlag( SkillFlags.FAR );
        data.damage = 0;
        data.targetStats.SetShackled( data.skill.param[0], StatsChangeSource.SOURCE_SKILL, data.skill );
        processor.QueueSkillEvent( data );
        return true;
      } // if
      return false;
    } // Process

  } // AttachedShackleSkillImpl
} // Dugen
