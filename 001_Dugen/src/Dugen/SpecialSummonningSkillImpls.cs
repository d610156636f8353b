/*
 * Area and necromantic skills that act on the monsters or corpses around the user. Most of them
 * zero the user's AP up front, build a copy of the incoming SkillData for each target with
 * UpdateTarget, and queue one skill event per affected monster. Plague kills or poisons nearby
 * foes and raises the kills for the user. The two resurrection skills raise a corpse, Vampirism
 * drains health, and Nemesis and Quake hit every attackable monster within five tiles on each
 * axis.
 */
namespace Dugen {
  public class PlagueSkillImpl : SkillImpl {
    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      Dungeon dungeon = battleLogics.GetDungeon();
      DungeonPos pos = data.user.GetPos();
      // The area is an 11 × 11 square centred on the user, reaching five tiles each way.
      DungeonObjectEnumerator<Monster> monsters = dungeon.GetMonstersInRectangle( pos.X - 5, pos.Y - 5, pos.X + 5, pos.Y + 5 );
      data.user.ZeroAP();
      // This is the base chance before resistance: param[0] 2 and WILL 25 give 50, which the charm
      // resistance factor then scales.
      int resValue = data.skill.param[0] * data.user.GetTrait( Trait.WILL );
      Monster m = monsters.Reset();
      int changed = 0;
      while ( ( m = monsters.Next() ) != null ) {
        if ( data.user.CanAttack( m ) ) {
          // Bosses, minibosses and undead get a shield effect and are not counted in changed.
          if ( m.IsBossOrMiniboss() || m.IsUndead() ) {
            processor.QueueEvent( new EffectEvent( m.GetPos(), "blue_shield", true, false ) );
            continue;
          } // if
          Stats stats = m.GetStats();
          int res = stats.GetResistance( AttackEffectType.CHARM );
          int chance = (int) ( BattleLogics.GetResistanceValue( res ) * resValue );
          changed++;
          SkillData newData = new SkillData( data );
          // A failed roll poisons the surviving monster instead, with param[2] and strength 1.
          if ( !Dice.Occurs( chance ) ) {
            newData.UpdateTarget( m );
            newData.targetStats.SetPoisoned( data.skill.param[2], 1 );
            processor.QueueSkillEvent( newData );
            continue;
          } // if
          // On success the monster is killed. If it can be resurrected, it comes back for the user
          // with param[1] added to its max HP; otherwise the event targets the dead monster.
          dungeon.KillMonster( m, false );
          if ( m.CanRessurect() ) {
            dungeon.RemoveFromDead( m );
            int newMaxHp = m.GetTrait( Trait.MAX_HP ) + data.skill.param[1];
            Monster m2 = dungeon.Ressurect( newMaxHp, data.user, m.GetPos() );
            if ( m2 == null ) {
              continue;
            } // if
            newData.UpdateTarget( m2 );
          } else {
            newData.UpdateTarget( m );
          } // if
          processor.QueueSkillEvent( newData );
        } // if
      } // while
      // True if any non-immune target was rolled against, whatever the outcome.
      return ( changed > 0 );
    } // Process

  } // PlagueSkillImpl

  public class DeadRisingSkillImpl : SkillImpl {
    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      Dungeon dungeon = battleLogics.GetDungeon();
      data.user.ZeroAP();
      DungeonPos pos = data.user.GetPos();
      Monster m = null;
      // Checks direction entries 4 down to 0 around the user and takes the first corpse that can
      // be resurrected.
      for ( int i = 4; i >= 0; i-- ) {
        DungeonPos pos2 = new DungeonPos( pos.X + DirectionDescriptor.directions[i].dx, pos.Y + DirectionDescriptor.directions[i].dy );
        m = dungeon.GetDeadMonster( pos2 );
        if ( m != null && m.CanRessurect() ) {
          pos = pos2;
          break;
        } // if
      } // for
      // This check is needed because the loop can end without a break, leaving m null or set to
      // the last, unusable corpse.
      if ( m == null || !m.CanRessurect() ) {
        return false;
      } // if
      dungeon.RemoveFromDead( m );
      int newMaxHp = data.skill.param[0];
      // The new max HP is a flat amount plus a percentage: param[0] 10, param[1] 50 and a corpse
      // MAX_HP of 40 give 10 + 20 = 30.
      newMaxHp += data.skill.param[1] * m.GetTrait( Trait.MAX_HP ) / 100;
      Monster m2 = dungeon.Ressurect( newMaxHp, data.user, pos );
      if ( m2 == null ) {
        return false;
      } // if
      SkillData newData = new SkillData( data );
      newData.UpdateTarget( m2 );
      processor.QueueSkillEvent( newData );
      return true;
    } // Process

  } // DeadRisingSkillImpl

  public class RessurectAreaSkillImpl : SkillImpl {
    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      Dungeon dungeon = battleLogics.GetDungeon();
      int width = dungeon.GetWidth();
      int height = dungeon.GetHeight();
      DungeonPos pos = data.user.GetPos();
      Monster m = null;
      data.user.ZeroAP();
      // Scans a 7 × 7 square clipped to the map. The break ends only the inner loop, so a match in
      // a later column replaces an earlier one.
      for (int x = pos.X - 3; x < pos.X + 4; x++) {
        for ( int y = pos.Y - 3; y < pos.Y + 4; y++ ) {
          if ( x < 0 || x >= width || y < 0 || y >= height ) {
            continue;
          } // if
          DungeonTile tile = dungeon.GetTile( x, y );
          if ( tile.IsFlagSet( TILE_FLAGS.HAVE_DEAD_MONSTER ) ) {
            Monster dead = dungeon.GetDeadMonster( new DungeonPos( x, y ) );
            if ( dead != null && dead.CanRessurect() ) {
              m = dead;
              break;
            } // if
          } // if
        } // for
      } // for
      if ( m == null ) {
        return false;
      } // if
      dungeon.RemoveFromDead( m );
      // The raised monster's max HP is param[0] alone, and it appears at the corpse's position.
      Monster m2 = dungeon.Ressurect( data.skill.param[0], data.user, m.GetPos() );
      if ( m2 == null ) {
        return false;
      } // if
      SkillData newData = new SkillData( data );
      newData.UpdateTarget( m2 );
      processor.QueueSkillEvent( newData );
      return true;
    } // Process

  } // RessurectAreaSkillImpl

  public class VampirismSkillImpl : SkillImpl {
    
    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      if ( data.user != null && data.target != null ) {
        data.user.ZeroAP();
        data.effect = AttackEffectType.CHARM;
        // Damage starts at (WILL + POWER) × param[0] / 100 and is then settled by MakeDamage.
        data.damage = ( data.user.GetTrait( Trait.WILL ) + data.user.GetTrait( Trait.POWER ) ) * data.skill.param[0] / 100;
        data.SetFlag( SkillFlags.IGNORE_CRITICAL );
        data.SetFlag( SkillFlags.IGNORE_EVASION );
        battleLogics.MakeDamage( data );
        if ( data.damage > 0 ) {
          // The heal is taken from the damage left after MakeDamage: 30 damage with param[1] 20
          // heals 1 + 6 = 7. The amount is also stored in data.data.
          int heal = 1 + data.damage * data.skill.param[1] / 100;
          data.userStats.Heal( heal );
          data.data = heal;
          processor.QueueHealEvent( data.user, heal );
        } // if
        // The hit event is queued even when no damage got through.
        processor.QueueHitEvent( data.target, data.user, data.damage );
        processor.QueueSkillEvent( data );
        return true;
      } // if
      return false;
    } // Process
  } // VampirismSkillImpl

  public class NemesisSkillImpl : SkillImpl {
    
    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      Dungeon d = battleLogics.GetDungeon();
      DungeonPos p = data.user.GetPos();
      var monsters = d.GetMonstersInRectangle( p.X - 5, p.Y - 5, p.X + 5, p.Y + 5 );
      data.effect = AttackEffectType.CHARM;
      data.SetFlag( SkillFlags.MAGIC );
      data.SetFlag( SkillFlags.FAR );
      data.SetFlag( SkillFlags.IGNORE_EVASION );
      // Computed once on the shared data, which each target's copy inherits.
      int damage = ( data.user.GetTrait( Trait.WILL ) + data.user.GetTrait( Trait.POWER ) ) * data.skill.param[0] / 100;
      data.damage = damage;
      data.user.ZeroAP();
      var mon = monsters.Reset();
      int counter = 0;
      while ( ( mon = monsters.Next() ) != null ) {
        if ( data.user.CanAttack( mon ) ) {
          SkillData newData = new SkillData( data );
          newData.UpdateTarget( mon );
          if ( mon.IsUndead() ) {
            // Undead take a percentage of the base damage: 40 damage with param[1] 150 gives 60.
            newData.damage = data.damage * data.skill.param[1] / 100;
          } // if
          battleLogics.SkillAttack( newData );
          processor.QueueHitEvent( newData.target, data.user, newData.damage );
          processor.QueueSkillEvent( newData );
          counter++;
        } // if
      } // while
      return ( counter > 0 );
    } // Process
  } // NemesisSkillImpl

  public class QuakeSkillImpl : SkillImpl {
    
    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      Dungeon d = battleLogics.GetDungeon();
      DungeonPos p = data.user.GetPos();
      var monsters = d.GetMonstersInRectangle( p.X - 5, p.Y - 5, p.X + 5, p.Y + 5 );
      data.effect = AttackEffectType.PHYSICAL;
      data.SetFlag( SkillFlags.PHYSICAL );
      data.SetFlag( SkillFlags.MAGIC );
      data.SetFlag( SkillFlags.FAR );
      data.SetFlag( SkillFlags.IGNORE_EVASION );
      data.SetFlag( SkillFlags.IGNORE_STUN );
      // Only POWER counts here: POWER 30 and param[0] 50 give 15 per target before SkillAttack.
      int damage = ( data.user.GetTrait( Trait.POWER ) ) * data.skill.param[0] / 100;
      data.damage = damage;
      data.user.ZeroAP();
      var mon = monsters.Reset();
      int counter = 0;
      while ( ( mon = monsters.Next() ) != null ) {
        if ( data.user.CanAttack( mon ) ) {
          counter++;
          SkillData newData = new SkillData( data );
          newData.UpdateTarget( mon );
          // Each target rolls param[1] separately. A successful roll passes param[2] to SetStunned
          // and marks that target's copy STUNNED.
          if ( Dice.Occurs( data.skill.param[1] ) ) {
            newData.targetStats.SetStunned( data.skill.param[2], 0 );
            newData.SetFlag( SkillFlags.STUNNED );
          } // if
          battleLogics.SkillAttack( newData );
          processor.QueueHitEvent( newData.target, data.user, newData.damage );
          processor.QueueSkillEvent( newData );
        } // if
      } // while
      return ( counter > 0 );
    } // Process
  } // QuakeSkillImpl
} // Dugen
