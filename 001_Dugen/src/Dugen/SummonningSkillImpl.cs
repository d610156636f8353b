/*
 * Summon skills that create a monster, drop it at the user's position, activate it and queue a
 * skill event targeting it. The slime and golden variants refuse player-aligned users and cap how
 * many monsters exist. The generic variant picks one of three monster indices from its params. A
 * failed create or drop returns false.
 */
namespace Dugen {
  public class SummonSlimeSkillImpl : SkillImpl {
    /// <summary>
    /// Indexed by param[0]; the strings are passed to CreateMonster as they are.
    /// </summary>
    public static string[] slimes = { "slime_summon_small", "slime_summon", "slime_1", "slime_2" };

    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      Dungeon dungeon = battleLogics.GetDungeon();
      DungeonPos pos = data.user.GetPos();
      if ( data.user.GetBaseAlignment() == Alignment.PLAYER ) {
        return false;
      } // if
      // param[1] caps how many of this slime may already exist, and zero means no cap. For
      // example, a cap of 3 with 3 present refuses the summon.
      if ( data.skill.param[1] != 0 && dungeon.GetMonsterCount( slimes[data.skill.param[0]] ) >= data.skill.param[1] ) {
        return false;
      } // if
      Monster m = dungeon.CreateMonster( slimes[data.skill.param[0]], false, false );
      if ( m == null ) {
        return false;
      } // if
      if ( !dungeon.DropMonster( m, pos ) ) {
        return false;
      } // if
      Stats stats = m.GetStats();
      stats.SetActive( true );
      SkillData newData = new SkillData( data );
      newData.UpdateTarget( m );
      processor.QueueSkillEvent( newData );
      return true;
    } // Process

  } // SummonSlimeSkillImpl

  public class GoldenmanSummonSkillImpl : SkillImpl {
    public static string[] monsters = { "ghoul_gold", "bat_gold", "ghost_gold", "slime_gold" };

    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      Dungeon dungeon = battleLogics.GetDungeon();
      DungeonPos pos = data.user.GetPos();
      if ( data.user.GetBaseAlignment() == Alignment.PLAYER ) {
        return false;
      } // if
      // param[0] caps the dungeon's total monster count, with zero meaning no cap.
      if ( data.skill.param[0] != 0 && dungeon.GetMonsterCount( ) >= data.skill.param[0] ) {
        return false;
      } // if
      // Random index into monsters.
      int ind = Dice.RandomValue( monsters.Length );
      Monster m = dungeon.CreateMonster( monsters[ind], false, false );
      if ( m == null ) {
        return false;
      } // if
      if ( !dungeon.DropMonster( m, pos ) ) {
        return false;
      } // if
      Stats stats = m.GetStats();
      stats.SetActive( true );
      SkillData newData = new SkillData( data );
      newData.UpdateTarget( m );
      processor.QueueSkillEvent( newData );
      return true;
    } // Process

  } // GoldenmanSummonSkillImpl

  public class SummonSkillImpl : SkillImpl {
    public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
      Dungeon dungeon = battleLogics.GetDungeon();
      DungeonPos pos = data.user.GetPos();
      // Equal weights pick one of param[0..2]; a -1 in the chosen slot marks an empty choice, and
      // the summon fails.
      int ind = Dice.RandomChoice3( 33, 33, 33 );
      int monsterInd = data.skill.param[ind];
      if ( monsterInd == -1 ) {
        return false;
      } // if
      Monster m = dungeon.CreateMonster( monsterInd, false, false );
      if ( m == null ) {
        return false;
      } // if
      if ( !dungeon.DropMonster( m, pos ) ) {
        return false;
      } // if
      Stats stats = m.GetStats();
      stats.SetActive( true );
      SkillData newData = new SkillData( data );
      newData.UpdateTarget( m );
      processor.QueueSkillEvent( newData );
      return true;
    } // Process

  } // SummonSkillImpl

} // Dugen
