/*
 * Holds the factories the game needs behind one object. The config factory and localisation are
 * fetched in the constructor. The skill, item and monster factories are fetched lazily from their
 * GetInstance singletons on first request. The level definition factory is built from the monster
 * factory, so the monster factory must exist first. InitFactories forces all of them in a fixed
 * order.
 */
using Dugen.Items;

namespace Dugen
{
    public class GameFactories
    {
    private MonsterFactory monsterFactory = null;
    private ConfigFactory configFactory = null;
    private ItemFactory itemFactory = null;
    private SkillFactory skillFactory = null;
    private LevelDefinitionFactory levelFactory = null;
    Localisation locale;

    public GameFactories()
    {
        locale = Localisation.GetInstance();
	configFactory = new ConfigFactory();
    }

    /// <summary>
    /// Skill and item factories come before monsters, and the level factory comes last because its
    /// constructor takes the monster factory.
    /// </summary>
    public void InitFactories()
    {
	GetSkillFactory();
	GetItemFactory();
	GetMonsterFactory();

	GetLevelFactory();
    }

    public MonsterFactory GetMonsterFactory()
    {
	if(this.monsterFactory == null)
	{
	    monsterFactory = MonsterFactory.GetInstance();
	}
	return monsterFactory;
    }

    public Config GetConfig(string name)
    {
	return configFactory.GetConfig(name);
    }

    public ItemFactory GetItemFactory()
    {
	if(this.itemFactory == null)
	{
	    this.itemFactory = ItemFactory.GetInstance();
	}
	return itemFactory;
    }

    public SkillFactory GetSkillFactory()
    {
	if(this.skillFactory == null)
	{
	    this.skillFactory = SkillFactory.GetInstance();
	}
	return skillFactory;
    }

    public LevelDefinitionFactory GetLevelFactory()
    {
	if(this.levelFactory == null)
	{
	    levelFactory = new LevelDefinitionFactory(GetMonsterFactory());
	}
	return levelFactory;
    }

    /// <summary>
    /// Builds the level factory on demand, the same way GetLevelFactory does, so a lookup works
    /// even if InitFactories was never called.
    /// </summary>
    public LevelDefinition GetLevelDefinition(int level)
    {
	if(this.levelFactory == null)
	{
	    this.monsterFactory = GetMonsterFactory();
	    this.levelFactory = new LevelDefinitionFactory(monsterFactory);
	}
	return levelFactory.GetLevelDefinition(level);
    }

    public LevelDefinition GetLevelDefinition(string levelDef)
    {
	if(this.levelFactory == null)
	{
	    this.monsterFactory = GetMonsterFactory();
	    this.levelFactory = new LevelDefinitionFactory(monsterFactory);
	}
	return levelFactory.GetLevelDefinition(levelDef);
    }

    public Localisation GetLocalisation()
    {
        return locale;
    }
    }
}
