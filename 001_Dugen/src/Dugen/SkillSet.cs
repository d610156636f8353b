/*
 * Holds a creature's skills and runs them by trigger type. skillList is the set of owned skills,
 * activeSkill holds the four selectable slots, and skillMask counts the owned skills per trigger
 * so each Process method can return at once when none match. Adding and removing skills keeps
 * these counts in step with the list. Turn-start and turn-finish runs recalculate the user's minor
 * states once afterwards unless told not to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dugen {
  /// <summary>
  /// Serializes a single index as a 32-bit integer; Load reads it back in the same format.
  /// </summary>
  public struct SkillSaveStruct {
    public int index;

    public void Save( BinaryWriter writer ) {
      writer.Write( index );
    } // Save

    public static SkillSaveStruct Load( BinaryReader reader ) {
      var ss = new SkillSaveStruct();
      ss.index = reader.ReadInt32();
      return ss;
    } // Load

  } // SkillSaveStruct

  public class SkillSet {
    public static int MAX_ACTIVE_SKILLS = 4;
    private List<Skill> skillList;
    private Skill[] activeSkill = new Skill[MAX_ACTIVE_SKILLS];
    /// <summary>
    /// Holds one counter for each TriggerType value below ALL.
    /// </summary>
    private int[] skillMask = new int[(int)TriggerType.ALL];

    public SkillSet() {
      skillList = new List<Skill>( 10 );
    }

    public void AddSkill( Skill skill ) {
      if( skill == null ) {
        return;
      } // if
      // Duplicates are rejected so that each skill adds to skillMask only once.
      if( skillList.Contains( skill ) ) {
        return;
      } // if
      skillList.Add( skill );
      skillMask[(int) skill.trigger]++;
    } // AddSkill

    public void RemoveSkill( Skill skill ) {
      if ( skill == null ) {
        return;
      } // if
      // Only a skill that was actually removed decrements its counter, and the clamp keeps the
      // counter from going below zero. Active slots are not touched here.
      if ( !skillList.Remove( skill ) ) {
        return;
      } // if
      skillMask[(int) skill.trigger]--;
      if ( skillMask[(int) skill.trigger] < 0 ) {
        skillMask[(int) skill.trigger] = 0;
      } // if
    } // RemoveSkill

    /// <summary>
    /// Clears the first slot holding skill and returns its index, or -1 if no slot holds it.
    /// Passing null matches the first empty slot.
    /// </summary>
    public int RemoveActiveSkill( Skill skill ) {
      for ( int i = 0; i < MAX_ACTIVE_SKILLS; i++ ) {
        if ( activeSkill[i] == skill ) {
          activeSkill[i] = null;
          return i;
        } // if
      } // for
      return -1;
    } // RemoveActiveSkill

    /// <summary>
    /// Out-of-range positions are ignored, null clears the slot, and a skill that is not in
    /// skillList is refused.
    /// </summary>
    public void SelectActiveSkill( int pos, Skill skill ) {
      if ( pos < 0 || pos >= MAX_ACTIVE_SKILLS ) {
        return;
      } // if
      if ( skill == null ) {
        activeSkill[pos] = null;
        return;
      } // if
      if ( !skillList.Contains( skill ) ) {
        return;
      } // if
      activeSkill[pos] = skill;
    } // SelectActiveSkill

    public Skill GetActiveSkill( int pos ) {
      if ( pos < 0 || pos >= MAX_ACTIVE_SKILLS ) {
        return null;
      } // if
      return activeSkill[pos];
    } // GetActiveSkill

    /// <summary>
    /// Returns the number of slots, not how many of them hold a skill.
    /// </summary>
    public int GetActiveSkillsCount() {
      
      return activeSkill.Length;
    } // GetActiveSkillsCount

    /// <summary>
    /// Each matching skill gets its own SkillData that carries originalData, which the attached
    /// skills check for the MAGIC flag. The results of Process are ignored.
    /// </summary>
    public void ProcessSkills( TriggerType trigger, Monster user, Monster target, SkillData originalData, BattleLogics battleLogics ) {
      if ( skillMask[(int) trigger] == 0 ) {
        return;
      } // if
      DungeonProcessor processor = battleLogics.GetDungeonProcessor();
      foreach ( Skill s in skillList ) {
        if ( s.trigger == trigger ) {
          SkillData data = new SkillData( user, target, s, originalData );
          s.impl.Process( data, battleLogics, processor );
        } // if
      } // foreach
    } // ProcessSkills

    public void ProcessTurnStartSkills( Monster user, DungeonProcessor processor, bool noRecalc ) {
      if ( skillMask[(int) TriggerType.TURN_START] == 0 ) {
        return;
      } // if
      bool processed = false;
      foreach ( Skill s in skillList ) {
        if ( s.trigger == TriggerType.TURN_START ) {
          processed = true;
          PassiveSkillData data = new PassiveSkillData( user, s );
          s.impl.Process( data, processor );
        } // if
      } // foreach
      // The recalculation runs once after all turn-start skills, and only if at least one of them
      // ran and noRecalc is false.
      if ( processed && !noRecalc ) {
        user.RecalcMinorStatesChanges();
      } // if
    } // ProcessTurnStartSkills

    public void ProcessTurnFinishSkills( Monster user, DungeonProcessor processor, bool noRecalc ) {
      if ( skillMask[(int) TriggerType.TURN_FINISH] == 0 ) {
        return;
      } // if
      bool processed = false;
      foreach ( Skill s in skillList ) {
        if ( s.trigger == TriggerType.TURN_FINISH ) {
          processed = true;
          PassiveSkillData data = new PassiveSkillData( user, s );
          s.impl.Process( data, processor );
        } // if
      } // foreach
      if ( processed && !noRecalc ) {
        user.RecalcMinorStatesChanges();
      } // if
    } // ProcessTurnFinishSkills
    
    /// <summary>
    /// stats replaces the data's userStats, so each skill works on the Stats passed in.
    /// </summary>
    public void ProcessStatModSkills( EquippedMonster user, BattleLogics battleLogics, Stats stats ) {
      if ( skillMask[(int) TriggerType.STATS_MOD] == 0 ) {
        return;
      } // if
      foreach ( Skill s in skillList ) {
        if ( s.trigger == TriggerType.STATS_MOD ) {
          PassiveSkillData data = new PassiveSkillData( user, s );
          data.userStats = stats;
          s.impl.Process( data );
        } // if
      } // foreach
    } // ProcessStatModSkills

    public void ProcessStatModSkillsIntermediate( EquippedMonster user, BattleLogics battleLogics, Stats stats ) {
      if ( skillMask[(int) TriggerType.STATS_MOD] == 0 ) {
        return;
      } // if
      // The intermediate traits are fetched once and shared by every stat-mod skill in the loop;
      // skills with no impl are skipped.
      int[] traits = stats.GetIntermediateTraits();
      foreach ( Skill s in skillList ) {
        if ( s.trigger == TriggerType.STATS_MOD && s.impl != null ) {
          PassiveSkillData data = new PassiveSkillData( user, s );
          data.userStats = stats;
          s.impl.Process( data, traits );
        } // if
      } // foreach
    } // ProcessStatModSkillsIntermediate

    public List<Skill> GetAllSkills() {
      return skillList;
    } // GetAllSkills

    public bool HaveSkill( Skill skill ) {
      return skillList.Contains( skill );
    } // HaveSkill

    /// <summary>
    /// Matches by skillType, so any owned skill of that type counts.
    /// </summary>
    public bool HaveBaseSkill( SkillType skillType ) {
      for ( int i = skillList.Count, skillIndex = 0; skillIndex < i; skillIndex++ ) {
        if ( skillList[skillIndex].skillType == skillType ) {
          return true;
        } // if
      } // for
      return false;
    } // HaveBaseSkill

    /// <summary>
    /// True when any level of uskill is in skillList.
    /// </summary>
    public bool HaveSkill( UpgradeableSkill uskill ) {
      for ( int count = uskill.GetSkillCount(), i = 0; i < count; i++ ) {
        SkillInfo inf;
        if ( uskill.GetSkillInfo( i, out inf ) && skillList.Contains( inf.skill ) ) {
          return true;
        } // if
      } // for
      return false;
    } // HaveSkill

  } // SkillSet
} // Dugen
