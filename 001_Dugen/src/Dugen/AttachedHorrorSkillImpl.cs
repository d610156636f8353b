/*
 * After a non-magic hit and a param[1] roll, puts the target into horror through
 * SetHorror(param[0]) and queues a zero-damage skill event. Bosses and minibosses are shielded
 * instead.
 */
namespace Dugen {
  public class AttachedHorrorSkillImpl : SkillImpl {
    
    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      if ( data.target != null ) {
        if ( data.originalData.IsFlagSet( SkillFlags.MAGIC ) ) {
          return false;
        } // if
        if ( !Dice.Occurs( data.skill.param[1] ) ) {
          return false;
        } // if
        // Immune targets get a "blue_shield" effect at their position, and the skill reports
        // failure.
        if ( data.target.IsBossOrMiniboss() ) {
          processor.QueueEvent( new EffectEvent( data.target.GetPos(), "blue_shield", true, false ) );
          return false;
        } // if
        data.effect = AttackEffectType.CHARM;
        data.SetFlag( SkillFlags.MAGIC );
        data.SetFlag( SkillFlags.FAR );
        data.damage = 0;
        data.targetStats.SetHorror( data.skill.param[0] );
        processor.QueueSkillEvent( data );
        return true;
      } // if
      return false;
    } // Process

  } // AttachedHorrorSkillImpl
} // Dugen
