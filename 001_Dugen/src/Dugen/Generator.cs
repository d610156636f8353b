/*
 * Builds a Dungeon for a level, given as a number, a name or a saved inner state. Each path
 * initialises the factories and resolves the level definition, returning null if there is none. It
 * seeds Dice when the definition fixes a seed, constructs the dungeon, then places rooms and
 * contents either from the level's scheme or by the dungeon's own placement.
 */
namespace Dugen {
public class Generator{
    public static Dungeon MakeDungeonRooms(GameFactories gf, EquippedMonster player, int level, int gameMode, DungeonProcessor processor)
    {
	LevelDefinition lvlDef;
	Dungeon d = null;

	gf.InitFactories();

	lvlDef = gf.GetLevelDefinition(level);
	if(lvlDef == null)
	    return null;
	// A seed of -1 means no fixed seed. Otherwise Dice is seeded before construction and
	// placement, so the calls below draw from that seed.
	if(lvlDef.seed != -1)
	    Dice.InitSeed(lvlDef.seed); 

	d = new Dungeon(gf, player, lvlDef);
	d.SetGameMode(gameMode);

	// Rooms are placed before contents in both branches, since contents go into the rooms.
	if(lvlDef.scheme != null){
	    d.PlaceRoomsFromScheme(lvlDef.scheme);
	    d.PlaceStuffFromScheme(lvlDef.scheme, processor);
	}
	else {
	    d.PlaceRooms();
	    d.PlaceStuff(processor);
	}

	return d;
    }

    public static Dungeon MakeDungeonRooms(GameFactories gf, EquippedMonster player, string level, int gameMode, DungeonProcessor processor)
    {
	LevelDefinition lvlDef;
	Dungeon d = null;

	gf.InitFactories();

	lvlDef = gf.GetLevelDefinition(level);
	if(lvlDef == null)
	    return null;
	if(lvlDef.seed != -1)
	    Dice.InitSeed(lvlDef.seed); 

	d = new Dungeon(gf, player, lvlDef);
	d.SetGameMode(gameMode);

	if(lvlDef.scheme != null){
	    d.PlaceRoomsFromScheme(lvlDef.scheme);
	    d.PlaceStuffFromScheme(lvlDef.scheme, processor);
	}
	else {
	    d.PlaceRooms();
	    d.PlaceStuff(processor);
	}

	return d;
    }

    /// <summary>
    /// Rebuilds a level from saved state. Unlike the overloads above, it sets no game mode. After
    /// placement it restores continues, player items and play time.
    /// </summary>
    public static Dungeon MakeDungeonRooms(GameFactories gf, DungeonInnerStruct inner, DungeonProcessor processor)
    {
	Dungeon d = null;

	gf.InitFactories();

	LevelDefinition lvlDef = inner.levelDefinition;
	if(lvlDef == null)
	    return null;

	if(lvlDef.seed != -1)
	    Dice.InitSeed(lvlDef.seed); 

	d = new Dungeon(gf, inner.player, lvlDef);

	if(lvlDef.scheme != null){
	    d.PlaceRoomsFromScheme(lvlDef.scheme);
	    d.PlaceStuffFromScheme(lvlDef.scheme, processor);
	}
	else {
	    d.PlaceRooms();
	    d.PlaceStuff(processor);
	}

	d.SetContinues(inner.continuesLeft);
	d.AddPlayerItems();
	d.UpdateSecondsPlayed(inner.secondsPlayed);

	return d;
    }
}
}
