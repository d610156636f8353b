/*
 * On a param[1] roll after a non-magic hit, poisons the target with a strength built from the
 * user's WILL and SPEED, and queues a zero-damage skill event.
 */
namespace Dugen {
  public class AttachedPoisonSkillImpl : SkillImpl {
    
    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      if ( data.target != null ) {
        if ( data.originalData.IsFlagSet( SkillFlags.MAGIC ) ) {
          return false;
        } // if
        if ( !Dice.Occurs( data.skill.param[1] ) ) {
          return false;
        } // if
        data.effect = AttackEffectType.POISON;
        data.SetFlag( SkillFlags.MAGIC );
        data.SetFlag( SkillFlags.FAR );
        data.damage = 0;
        // The strength is 1 plus a scaled sum: WILL 10, SPEED 5 and param[0] 30 give 1 + 15 × 30 /
        // 100 = 5.
        int power = 1 + ( data.user.GetTrait( Trait.WILL ) + data.user.GetTrait( Trait.SPEED ) ) * data.skill.param[0] / 100;
        // A zero param[2] skips the poison, yet the skill still reports success.
        if ( data.skill.param[2] != 0 ) {
          data.targetStats.SetPoisoned( data.skill.param[2], power );
        } // if
        processor.QueueSkillEvent( data );
        return true;
      } // if
      return false;
    } // Process

  } // AttachedPoisonSkillImpl
} // Dugen
