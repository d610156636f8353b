/*
 * Holds game-wide counters plus one per-monster stats record for each monster definition. Load
 * pairs records with definitions by array index.
 */
namespace Dugen
{
    public class MonsterStats
    {
	/// <summary>
	/// Plain counters that other code increments; nothing here bounds or resets them.
	/// </summary>
	public int killed;
	public int killed_by_it;
	public int hits;
	public int hits_got;
	public int total_damage;
	public int total_damage_got;

	public MonsterDefinition mdef;
    }

    public class GameStats
    {
    public int trapsActivated;
    public int totalMonstersKilled;
    public int criticalHits;
    public int hp_balls;
    public int mp_balls;
    public int exp_balls;
    public MonsterStats[] monsterStats;

    public GameStats(MonsterFactory mFactory)
    {
	Load(mFactory);
    }

    /// <summary>
    /// Builds one zeroed stats record per definition and writes each definition's index into
    /// base_id, so monsterStats[mdef.base_id] finds its record. If no definitions exist it returns
    /// early and leaves monsterStats as it was. A repeated Load replaces the array and drops
    /// earlier counts.
    /// </summary>
    public void Load(MonsterFactory mFactory)
    {
	MonsterDefinition[] mdefs;
	int defNum;

	mdefs = mFactory.GetMonsterDefinitionsArray();
	if(mdefs == null)
	   return;

	defNum = mdefs.Length;

	monsterStats = new MonsterStats[defNum];

	for(int i = 0; i < defNum; i++){
	    monsterStats[i] = new MonsterStats();
	    monsterStats[i].mdef = mdefs[i];

	    mdefs[i].base_id = i;
	}
    }
    }
}
