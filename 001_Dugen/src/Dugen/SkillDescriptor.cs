/*
 * Describes the skill-purchase tree. A class holds up to three branches, each branch holds up to
 * four upgradeable skills, and each upgradeable skill holds up to four priced levels.
 * UpgradeableSkill tracks progress through its levels with current, where -1 means no level is
 * owned, and derives the next price and the displayed level from it. Fixed-size arrays paired with
 * a count field are used throughout, and adds past capacity are dropped without notice. ClassLocks
 * keeps a separate named list of upgradeable skills.
 */
using System.Collections.Generic;

namespace Dugen {
  /// <summary>
  /// Pairs a skill with the price of buying it as one level.
  /// </summary>
  public struct SkillInfo {
    public Skill skill;
    public int price;

    public SkillInfo( Skill skill, int price ) {
      this.skill = skill;
      this.price = price;
    } // ctor

  } // SkillInfo

  /// <summary>
  /// Holds a named list of upgradeable skills, a string returned by GetFirst and a default tab
  /// index; it only stores these values and hands them back.
  /// </summary>
  public class ClassLocks {
    List<UpgradeableSkill> locks;
    string name;
    string first;
    int defaultTab;

    public ClassLocks( string name, string first, int tab ) {
      locks = new List<UpgradeableSkill>( 8 );
      this.name = name;
      this.first = first;
      this.defaultTab = tab;
    } // ctor
    public int GetDefaultTab() {
      return defaultTab;
    } // GetDefaultTab()
    public string GetName() {
      return name;
    } // GetName
    public string GetFirst() {
      return first;
    } // GetFirst
    public void AddLockFor( UpgradeableSkill uSkill ) {
      locks.Add( uSkill );
    } // AddLockFor( UpgradeableSkill uSkill )
    public List<UpgradeableSkill> GetLocks() {
      return locks;
    } // GetLocks
  } // class ClassLocks

  public class UpgradeableSkill {
    public const int MAX_SKILL_INFOS = 4;
    /// <summary>
    /// Filled from index 0 up to allSkills; slots beyond that are default structs with a null
    /// skill.
    /// </summary>
    public SkillInfo[] infos = new SkillInfo[MAX_SKILL_INFOS];
    public int allSkills = 0;
    /// <summary>
    /// -1 means no level is owned. Otherwise this is the index of the owned level, and it can equal
    /// allSkills after SetNextBySkill matches the last level.
    /// </summary>
    public int current = -1;
    public bool unlockable = false;
    public int unlockCost = 0;
    public bool unlockedInFree = true;
    public bool reducePrice = false;
    public string name;
    /// <summary>
    /// When four levels are already stored, the call is ignored.
    /// </summary>
    public void AddSkillInfo( SkillInfo skillInfo ) {
      if ( allSkills == MAX_SKILL_INFOS ) {
        return;
      } // if
      infos[allSkills] = skillInfo;
      allSkills++;
    } // AddSkillInfo

    public void AddSkillInfo( Skill skill, int price ) {
      if ( allSkills == MAX_SKILL_INFOS ) {
        return;
      } // if
      infos[allSkills].price = price;
      infos[allSkills].skill = skill;
      allSkills++;
    } // AddSkillInfo

    public SkillImpl GetBaseSkill() {
      if ( allSkills == 0 ) {
        return null;
      } // if
      return infos[0].skill.impl;
    } // GetBaseSkill

    public Skill GetFirstSkill() {
      if ( allSkills == 0 ) {
        return null;
      } // if
      return infos[0].skill;
    } // GetFirstSkill

    /// <summary>
    /// With no levels, skillInfo gets the default infos[0] and false is returned.
    /// </summary>
    public bool GetFirstSkillInfo( out SkillInfo skillInfo ) {
      if ( allSkills == 0 ) {
        skillInfo = infos[0];
        return false;
      } // if
      skillInfo = infos[0];
      return true;
    } // GetFirstSkillInfo

    /// <summary>
    /// Returns the price of the next level: 0 with no levels, -1 once current is the last level,
    /// and 5 for the first level when reducePrice is set. With 3 levels and current 0, it returns
    /// infos[1].price.
    /// </summary>
    public int GetCurrentPrice() {
      if ( allSkills == 0 ) {
        return 0;
      } // if
      if ( current + 1 >= allSkills ) {
        return -1;
      } // if
      if ( reducePrice && current == -1 ) {
        return 5;
      } // if
      return infos[current+1].price;
    } // GetCurrentPrice
    
    /// <summary>
    /// When current is -1, level 0 is shown. Past the end, for example current 3 with 3 levels, it
    /// falls back to infos[2].
    /// </summary>
    public bool GetCurrentSkillInfo( out SkillInfo skillInfo ) {
      if ( allSkills == 0 ) {
        skillInfo = infos[0];
        return false;
      } // if
      if ( current == -1 ) {
        skillInfo = infos[0];
        return true;
      } // if
      else if ( current < allSkills ) {
        skillInfo = infos[current];
      } else {
        skillInfo = infos[current - 1];
      } // if
      return true;
    } // GetCurrentSkillInfo

    public SkillImpl GetSkillType() {
      if ( allSkills == 0 ) {
        return null;
      } // if
      return infos[0].skill.impl;
    } // GetSkillType

    /// <summary>
    /// Resets progress and unlock state but keeps the stored levels.
    /// </summary>
    public void Init() {
      current = -1;
      unlockable = false;
      unlockCost = 0;
    } // Init

    public int GetSkillCount() {
      return allSkills;
    } // GetSkillCount

    public bool GetSkillInfo( int index, out SkillInfo skillInfo ) {
      if ( index >= allSkills || index < 0 ) {
        skillInfo = infos[0];
        return false;
      } // if
      skillInfo = infos[index];
      return true;
    } // GetSkillInfo

    public int GetCurrentIndex() {
      return current;
    } // GetCurrentIndex
    
    public void SetCurrentIndex( int known ) {
      current = known;
    } // SetCurrentIndex
    
    /// <summary>
    /// Points current one past the matching level, so the next level becomes the purchase target.
    /// Without a match, current keeps its value.
    /// </summary>
    public void SetNextBySkill( Skill skill ) {
      for ( int i = 0; i < allSkills; i++ ) {
        if ( infos[i].skill == skill ) {
          current = i + 1;
          return;
        } // if
      } // for
    } // SetNextBySkill

    public void SetCurrentBySkill( Skill skill ) {
      for ( int i = 0; i < allSkills; i++ ) {
        if ( infos[i].skill == skill ) {
          current = i;
          return;
        } // if
      } // for
    } // SetCurrentBySkill
  } // class UpgradeableSkill

  /// <summary>
  /// Links a skill to the upgradeable skill it depends on.
  /// </summary>
  public struct SkillDependency {
    public UpgradeableSkill skill;
    public UpgradeableSkill dependency;

    public SkillDependency( UpgradeableSkill skill, UpgradeableSkill dependency ) {
      this.skill = skill;
      this.dependency = dependency;
    } // ctor
  } // SkillDependency

  /// <summary>
  /// A fixed list of up to MAX_SKILLS upgradeable skills under one name; null adds and adds past
  /// capacity are ignored.
  /// </summary>
  public class SkillsBranch {
    public static int MAX_SKILLS = 4;
    private int allSkills;
    private UpgradeableSkill[] skills;
    private string name;

    public SkillsBranch( string name ) {
      allSkills = 0;
      // MAX_SKILLS is read here, so a change to it affects only branches created afterwards.
      skills = new UpgradeableSkill[MAX_SKILLS];
      this.name = name;
    } // SkillsBranch

    public void AddSkill( UpgradeableSkill uskill ) {
      if ( allSkills == MAX_SKILLS ) {
        return;
      } // if
      if ( uskill == null ) {
        return;
      } // if
      skills[allSkills] = uskill;
      allSkills++;
    } // AddSkill

    public int GetSkillCount() {
      return allSkills;
    } // GetSkillCount

    public UpgradeableSkill GetUpgradeableSkill( int index ) {
      if ( index >= allSkills ) {
        return null;
      } // if
      return skills[index];
    } // GetUpgradeableSkill

    public string GetName() {
      return name;
    } // GetName()

    /// <summary>
    /// Treats each skill with a zero unlockCost as unlocked and counts those skills.
    /// </summary>
    public int CalculateUnlocked() {
      int res = 0;
      for ( int i = 0; i < allSkills; i++ ) {
        if ( skills[i].unlockCost == 0 ) {
          res++;
        } // if
      } // for
      return res;
    } // CalculateUnlocked
  } // SkillsBranch

  public struct ClassInfo {
    public string name;
    public SkillsBranch skillBranch;

    public ClassInfo( string name, SkillsBranch branch ) {
      this.name = name;
      this.skillBranch = branch;
    } // ctor
  } // ClassInfo

  /// <summary>
  /// Holds up to MAX_BRANCHES branches for one named class; allBranches starts at the default 0.
  /// </summary>
  public class SkillsForClass {
    public static int MAX_BRANCHES = 3;
    private string name;
    private SkillsBranch[] branches;
    private int allBranches;

    public SkillsForClass( string name ) {
      this.name = name;
      branches = new SkillsBranch[MAX_BRANCHES];
    } // ctor

    public void AddBranch( SkillsBranch branch ) {
      if ( branch == null ) {
        return;
      } // if
      if ( allBranches == MAX_BRANCHES ) {
        return;
      } // if
      branches[allBranches] = branch;
      allBranches++;
    } // AddBranch
    
    public int GetBranchesCount() {
      return allBranches;
    } // GetBranchesCount
    
    public SkillsBranch GetBranch( int index ) {
      if ( index >= allBranches ) {
        return null;
      } // if
      return branches[index];
    } // GetBranch

    public string GetName() {
      return name;
    } // GetName

    public int CalculatedUnlocked() {
      int res = 0;
      for ( int i = 0; i < allBranches; i++ ) {
        res += branches[i].CalculateUnlocked();
      } // for
      return res;
    } // CalculatedUnlocked

  } // SkillsForClass

} // Dugen
