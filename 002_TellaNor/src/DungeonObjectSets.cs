/*
 * Holds the lookup tables that map named tile and decoration categories to sprite indexes for
 * dungeon drawing. TileSet and DecorSet collect entries with AddSprite or AddDecor; Build then
 * groups the indexes per category in IndexList objects and fills a table indexed by sprite index,
 * from which random picks per category are made. ObjectSet keeps DropTables of object definitions
 * for four decoration kinds, plus names of styled ladder and chest objects. BasicTileTypeName and
 * BasicDecorTypeName turn text names into category enums. TileSet and DecorSet report no indexes
 * until Build has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dugen;

namespace TellaNor {
	/// <summary>
	/// Entry of a TileSet table: the drawer for one sprite index and the category that index
	/// belongs to.
	/// </summary>
	public class TileDescriptor {
		public SpriteDrawer drawer;
		public BasicTileType type;

		public TileDescriptor(SpriteDrawer drawer, BasicTileType type){
			this.type = type;
			this.drawer = drawer;
		}
	}

	/// <summary>
	/// Entry of a DecorSet table; the constructor leaves name null, and light comes from AddDecor.
	/// </summary>
	public class DecorDescriptor {
		public string name;
		public SpriteDrawer drawer;
		public float light;

		public DecorDescriptor(SpriteDrawer drawer, float light){
			this.name = null;
			this.drawer = drawer;
			this.light = light;
		}
	}

	/// <summary>
	/// decorations has one DropTable per DecorationObjectType, indexed by the enum's integer value;
	/// a value outside 0 to 3 throws IndexOutOfRangeException in AddDecorationSprite and
	/// GetObjectFor.
	/// </summary>
	public class ObjectSet {
		private DropTable<ObjectDefinition>[] decorations;
		private String name;
		private String ladderUp, ladderDown, chest;

  
		public ObjectSet(String name){
			this.name = name;
			this.decorations = new DropTable<ObjectDefinition>[4];
			for(int i = 0; i < 4; ++i){
				this.decorations[i] = new DropTable<ObjectDefinition>();
			}
		}
    
		public void SetStyledObjects(String ladderUp, String ladderDown, String chest){
			this.ladderDown = ladderDown;
			this.ladderUp = ladderUp;
			this.chest = chest;
		}
    
		public void AddDecorationSprite(DecorationObjectType decor, ObjectDefinition objDescr, int drop){
			this.decorations[(int)decor].Add(objDescr, drop);
		}
    
		public void Build(){
			for(int i = 0; i < 4; ++i){
				this.decorations[i].Build();
			}
		}
    
		public ObjectDefinition GetObjectFor(DecorationObjectType decor){
			return this.decorations[(int)decor].Get();
		}
    
		public String GetName(){
			return this.name;
		}
    
		public String GetLadderUp(){
			return this.ladderUp;
		}
    
		public String GetLadderDown(){
			return this.ladderDown;
		}

		public String GetChest(){
			return this.chest;
		}

	}

	public struct BasicTileTypeName {
		public BasicTileType type;
		public string name;

		public BasicTileTypeName(BasicTileType type, string name){
			this.type = type;
			this.name = name;
		}
    
		/// <summary>
		/// Linear search with exact, case-sensitive string equality; an unknown or null name
		/// returns BASIC_TILE_ALL, the same value TileSet uses as its category count.
		/// </summary>
		public static BasicTileType GetBasicTileType(string str){
			for(int i = 0; i < tileTypeNames.Length; ++i){
				if (tileTypeNames[i].name == str){
					return tileTypeNames[i].type;
				}
			}
			return BasicTileType.BASIC_TILE_ALL;
		}

		/// <summary>
		/// Static initializers run in textual order, so these fields are set before tileTypeNames
		/// copies them into the array; being structs, the array holds copies.
		/// </summary>
		public static BasicTileTypeName room = new BasicTileTypeName(BasicTileType.BASIC_TILE_ROOM, "room");
		public static BasicTileTypeName hwall = new BasicTileTypeName(BasicTileType.BASIC_TILE_HWALL, "hwall");
		public static BasicTileTypeName vwall = new BasicTileTypeName(BasicTileType.BASIC_TILE_VWALL, "vwall");
		public static BasicTileTypeName ltwall = new BasicTileTypeName(BasicTileType.BASIC_TILE_LTWALL, "ltwall");
		public static BasicTileTypeName twall = new BasicTileTypeName(BasicTileType.BASIC_TILE_TWALL, "twall");
		public static BasicTileTypeName dwall = new BasicTileTypeName(BasicTileType.BASIC_TILE_DWALL, "dwall");
		public static BasicTileTypeName corridor = new BasicTileTypeName(BasicTileType.BASIC_TILE_CORRIDOR, "corridor");
		public static BasicTileTypeName ladder = new BasicTileTypeName(BasicTileType.BASIC_TILE_LADDER, "ladder");
		public static BasicTileTypeName item = new BasicTileTypeName(BasicTileType.BASIC_TILE_ITEM, "item");
		public static BasicTileTypeName ldoor = new BasicTileTypeName(BasicTileType.BASIC_TILE_LDOOR, "ldoor");
		public static BasicTileTypeName rdoor = new BasicTileTypeName(BasicTileType.BASIC_TILE_RDOOR, "rdoor");
		public static BasicTileTypeName tdoor = new BasicTileTypeName(BasicTileType.BASIC_TILE_TDOOR, "tdoor");
		public static BasicTileTypeName bdoor = new BasicTileTypeName(BasicTileType.BASIC_TILE_BDOOR, "bdoor");

		public static BasicTileTypeName[] tileTypeNames = new BasicTileTypeName[] {
			room,
			hwall,
			vwall,
			twall,
			ltwall,
			item, 
			corridor,
			ladder,
			dwall,
			ldoor,
			rdoor,
			tdoor,
			bdoor
		};
	}


	public struct BasicDecorTypeName {
		public BasicDecorationType type;
		public string name;
		public BasicDecorTypeName(BasicDecorationType type, string name){
			this.type = type;
			this.name = name;
		}

		/// <summary>
		/// Same lookup as GetBasicTileType; unknown names give BASIC_DECORATION_ALL.
		/// </summary>
		public static BasicDecorationType GetBasicDecorType(string str){
			for(int i = 0; i < decorTypeNames.Length; ++i){
				if (decorTypeNames[i].name == str){
					return decorTypeNames[i].type;
				}
			}
			return BasicDecorationType.BASIC_DECORATION_ALL;
		}

		public static BasicDecorTypeName room = new BasicDecorTypeName(BasicDecorationType.BASIC_DECORATION_ROOM, "room");
		public static BasicDecorTypeName hwall = new BasicDecorTypeName(BasicDecorationType.BASIC_DECORATION_HWALL, "hwall");
		public static BasicDecorTypeName vwall = new BasicDecorTypeName(BasicDecorationType.BASIC_DECORATION_VWALL, "vwall");
		public static BasicDecorTypeName twall = new BasicDecorTypeName(BasicDecorationType.BASIC_DECORATION_TWALL, "twall");
		public static BasicDecorTypeName room_2x2 = new BasicDecorTypeName(BasicDecorationType.BASIC_DECORATION_ROOM_2X2, "room_2x2");
		public static BasicDecorTypeName special = new BasicDecorTypeName(BasicDecorationType.BASIC_DECORATION_SPECIAL, "special");

		public static BasicDecorTypeName[] decorTypeNames = new BasicDecorTypeName[] {
			room,
			hwall,
			twall,
			vwall,
			room_2x2,
			special
		};
	
	}

	/// <summary>
	/// Collects integer indexes in insertion order, duplicates included, tracking min and max as
	/// they arrive; Build freezes them into an array that the queries read, so additions made after
	/// Build stay unseen until Build runs again.
	/// </summary>
	public class IndexList {
		private int[] indexes;
		private List<int> list = new List<int>(16);
		private int max;
		private int min;
		private int size;
  
		public IndexList(){
		}

		public void Add(int index){
			// The first added index always sets min, while max is only raised by indexes greater
			// than its current value, which starts at 0.
			if (list.Count == 0 || index < min){
				min = index;
			}
			if (index > max){
				max = index;
			}
			list.Add(index);
		}
    
		/// <summary>
		/// Before Build, indexes is null and size is 0, so HaveIndexes and ContainsIndex return
		/// false and RandomIndex returns -1.
		/// </summary>
		public void Build(){
			indexes = list.ToArray();
			size = indexes != null ? indexes.Length : 0;
		}
    
		public int[] GetIndexes(){
			return this.indexes;
		}
    
		/// <summary>
		/// Packs min as the first and max as the second DungeonPos argument.
		/// </summary>
		public DungeonPos GetIndexesRange(){
			return new DungeonPos(min, max);
		}
    
		public bool HaveIndexes(){
			return !(size == 0);
		}
    
		public bool ContainsIndex(int index){
			if (indexes == null){
				return false;
			}
			return indexes.Contains(index);
		}
    
		/// <summary>
		/// Returns -1 when empty, the single entry without a dice roll when there is one, otherwise
		/// the entry at the position Dice.RandomValue(size) returns.
		/// </summary>
		public int RandomIndex(){
			if (size == 0){
				return -1;
			}
			if (size == 1){
				return indexes[0];
			}
			return indexes[Dice.RandomValue(size)];
		}
	}

	

	/// <summary>
	/// Entry recorded by TileSet.AddSprite and held until Build distributes it.
	/// </summary>
	public struct TileSpriteIndex {
			public Sprite sprite;
			public int index;
			public BasicTileType tileType;

		public TileSpriteIndex(BasicTileType tileType, Sprite sprite, int index){
			this.sprite = sprite;
			this.index = index;
			this.tileType = tileType;
		}
	}

	/// <summary>
	/// Entry recorded by DecorSet.AddDecor and held until Build distributes it.
	/// </summary>
	public struct DecorSpriteIndex {
		public string spriteName;
		public int index;
		public BasicDecorationType decorType;
		public float light;

		public DecorSpriteIndex(BasicDecorationType decorType, string spriteName, float light, int index){
			this.spriteName = spriteName;
			this.index = index;
			this.decorType = decorType;
			this.light = light;
		}
	}
  
	/// <summary>
	/// indexList has one IndexList per BasicTileType below BASIC_TILE_ALL, indexed by the enum's
	/// integer value.
	/// </summary>
	public class TileSet {
		private const int LAST_INDEX = -1;
		private List<TileSpriteIndex> spriteList = new List<TileSpriteIndex>(64);
		private TileDescriptor[] tileTable;
		private string name;
		private IndexList[] indexList;
  
		public TileSet(string name){
			this.name = name;
			int count = (int) BasicTileType.BASIC_TILE_ALL;
			indexList = new IndexList[count];
			for(int i = 0; i < count; ++i){
				indexList[i] = new IndexList();
			}
    
		}
    
		public void AddSprite(BasicTileType tileType, Sprite sprite, int index){
			spriteList.Add(new TileSpriteIndex(tileType, sprite, index));
		}
    
		/// <summary>
		/// With no sprites, Build returns at once, leaving tileTable null and every IndexList
		/// empty. Otherwise each index goes into its category list, and tileTable is sized to the
		/// largest index plus one, so indexes need not be contiguous: sprites at 0, 3 and 7 give an
		/// 8-entry table with nulls at 1, 2, 4, 5 and 6. A later sprite with a repeated index
		/// replaces the earlier table entry, though both remain in the index lists.
		/// </summary>
		public void Build(){
			int size = spriteList.Count;
			if (size == 0){
				return;
			}
			int max = 0;
			int basicTileTypes = (int) BasicTileType.BASIC_TILE_ALL;
			for(int i = 0; i < size; ++i){
				TileSpriteIndex tsi = this.spriteList[i];
				indexList[(int)tsi.tileType].Add(tsi.index);
				if (tsi.index > max){
					max = tsi.index;
				}
			}
			for(int j = 0; j < basicTileTypes; ++j){
				this.indexList[j].Build();
			}
			++max;
			tileTable = new TileDescriptor[max];
			for(int k = 0; k < size; ++k){
				TileSpriteIndex spriteIndex = this.spriteList[k];
				this.tileTable[spriteIndex.index] = 
				new TileDescriptor(new SpriteDrawer(spriteIndex.sprite), spriteIndex.tileType);
			}
		}
    
		public int GetRandomIndexFor(BasicTileType tileType){
			return this.indexList[(int)tileType].RandomIndex();
		}
    
		public TileDescriptor[] GetTileTable(){
			return this.tileTable;
		}
    
		public string GetName(){
			return this.name;
		}
    
		public IndexList GetIndexList(BasicTileType tileType){
			return this.indexList[(int)tileType];
		}
    
		public bool HaveTilesFor(BasicTileType tileType){
			return this.indexList[(int)tileType].HaveIndexes();
		}
    
		public bool IsIndexFor(BasicTileType tileType, int index){
			return this.indexList[(int)tileType].ContainsIndex(index);
		}
    
		public int GetLastIndex(){
			return LAST_INDEX;
		}

	}
  
	/// <summary>
	/// Built like TileSet, but each entry also has a sprite name, and decorToIndexMap maps that
	/// name to its index for GetIndexFor.
	/// </summary>
	public class DecorSet {
		private const int LAST_INDEX = -1;
		private List<DecorSpriteIndex> spriteList = new List<DecorSpriteIndex>(64);
		private DecorDescriptor[] decorTable;
		private string name;
		private IndexList[] indexList;
		private Dictionary<string,int> decorToIndexMap;
  
		public DecorSet(string name){
			this.name = name;
			int basicDecorationCount = (int) BasicDecorationType.BASIC_DECORATION_ALL;
			indexList = new IndexList[basicDecorationCount];
			for(int i = 0; i < basicDecorationCount; ++i){
				indexList[i] = new IndexList();
			}
			decorToIndexMap = new Dictionary<string,int>(32);
		}
    
		public void AddDecor(BasicDecorationType decorType, string spriteName, float light, int index){
			spriteList.Add(new DecorSpriteIndex(decorType, spriteName, light, index));
		}
    
		/// <summary>
		/// Dictionary.Add throws ArgumentException when two entries share a sprite name, so each
		/// name must be added once, while entries sharing an index overwrite each other in
		/// decorTable. Calling Build again adds every index to the lists a second time and throws
		/// on the first repeated name.
		/// </summary>
		public void Build(){
			int size = spriteList.Count;
			int basicDecorationCount = (int) BasicDecorationType.BASIC_DECORATION_ALL;
    		int max = 0;
			for(int i = 0; i < size; ++i){
				DecorSpriteIndex dsi = this.spriteList[i];
				indexList[(int)dsi.decorType].Add(dsi.index);
				if (dsi.index > max){
					max = dsi.index;
				}
			}
			if (size == 0){
				return;
			}
			for(int i = 0; i < basicDecorationCount; ++i){
				this.indexList[i].Build();
			}
			++max;
			decorTable = new DecorDescriptor[max];
			for(int i = 0; i < size; ++i){
				DecorSpriteIndex dsi = this.spriteList[i];
				decorTable[dsi.index] = new DecorDescriptor(new SpriteDrawer(dsi.spriteName), dsi.light);
				decorToIndexMap.Add(dsi.spriteName, dsi.index);
			}
		}

		/// <summary>
		/// Returns null for a name not in the map, otherwise the drawer of that name's table entry.
		/// </summary>
		[Obsolete("Seens unused")]
		public SpriteDrawer GetSpriteDrawerFor(string name){
			int index;
			bool found = this.decorToIndexMap.TryGetValue(name, out index);
			if (!found){
				return null;
			}
			return this.decorTable[index].drawer;
		}
  
		/// <summary>
		/// Returns -1 for an unknown name, including every name looked up before Build fills the
		/// map; a null name makes the dictionary throw ArgumentNullException.
		/// </summary>
		public int GetIndexFor(string name){
			int index;
			bool found = this.decorToIndexMap.TryGetValue(name, out index);
			if (!found){
				return -1;
			}
			return index;
		}
    
		/// <summary>
		/// Returns -1 when the category has no entries or Build has not run.
		/// </summary>
		public int GetRandomIndexFor(BasicDecorationType decorType){
			return this.indexList[(int)decorType].RandomIndex();
		}
    
		public DecorDescriptor[] GetDecorTable(){
			return this.decorTable;
		}
    
		public string GetName(){
			return this.name;
		}
    
		public int GetLastIndex(){
			return LAST_INDEX;
		}
    
		public IndexList GetIndexList(BasicDecorationType decorType){
			return this.indexList[(int)decorType];
		}
    
		public bool HaveDecorsFor(BasicDecorationType decorType){
			return this.indexList[(int)decorType].HaveIndexes();
		}

	}
}
