/*
 * Adds a magic frost strike to a hit. On a param[1] roll it deals (WILL + POWER) × param[0] / 100
 * damage, may freeze the target on a param[2] roll, resolves the attack and queues hit and skill
 * events.
 */
namespace Dugen {
  public class AttachedFrostSkillImpl : SkillImpl {
    
    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      if ( data.target != null ) {
        // Magic triggers are skipped, and the data built here is itself flagged MAGIC.
        if ( data.originalData.IsFlagSet( SkillFlags.MAGIC ) ) {
          return false;
        } // if
        if ( !Dice.Occurs( data.skill.param[1] ) ) {
          return false;
        } // if
        data.effect = AttackEffectType.FREEZE;
        data.SetFlag( SkillFlags.MAGIC );
        data.SetFlag( SkillFlags.FAR );
        // Integer maths: WILL 20, POWER 30 and param[0] 40 give 50 × 40 / 100 = 20.
        data.damage = ( data.user.GetTrait( Trait.WILL ) + data.user.GetTrait( Trait.POWER ) ) * data.skill.param[0] / 100;
        if ( Dice.Occurs( data.skill.param[2] ) ) {
          data.targetStats.SetFrozen( 10, 50 );
        } // if
        battleLogics.SkillAttack( data );
        processor.QueueHitEvent( data.target, data.user, data.damage );
        processor.QueueSkillEvent( data );
        return true;
      } // if
      return false;
    } // Process
  } // AttachedFrostSkillImpl
} // Dugen
