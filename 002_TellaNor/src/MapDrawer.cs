/*
 * Draws a dungeon's tile and decor layers, items, traps, teleports and closed doors through sprite
 * drawers, and builds static light values in the per-cell draw layer. SetDungeon must run first.
 * It picks the tile and decor sets from the level definition, rescales their drawers, and either
 * decorates a new map layer or takes a supplied one. Each frame, CalculateRectangle clamps the
 * visible window to the dungeon, and Render then walks that window, drawing tiles and then decor,
 * gated by the light map's ready grid. Update advances animations, and UpdateStaticLightMap
 * rebuilds light from decor entries, decoration objects, teleports and skill items.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Dugen;
using Dugen.Items;

namespace TellaNor
{
public class MapDrawer
{
	public Dungeon dungeon;
	/// <summary>
	/// Visible window as tile offsets relative to the render origin. It starts all zero, so Render
	/// draws nothing until CalculateRectangle has filled it.
	/// </summary>
	private DungeonRectangle calculatedRectangle=new DungeonRectangle(0,0,0,0);

	private SpriteDrawer crystalDrawer;
	private SpriteDrawer teleportDrawer;
	private SpriteDrawer trapDrawer;
	private SpriteDrawer potionFront, potionBack;
	private SpriteDrawer trash;

	/// <summary>
	/// Per-cell draw data indexed [x,y]: drawType indexes tilesInfo, decorLayer indexes decorsInfo,
	/// and light accumulates static light.
	/// </summary>
	private DungeonDrawTile[,] mapLayer;

	/// <summary>
	/// Tile indexes for the four door sprites, picked at random each time InitTileSpritesData runs.
	/// </summary>
	private int ldoorIndex, rdoorIndex, tdoorIndex, bdoorIndex;

	private TileDescriptor[] tilesInfo;
	private DecorDescriptor[] decorsInfo;
	private TileSet tileSet;
	private DecorSet decorSet;
	private LightMap lightMap;

	/// <summary>
	/// These fixed drawers use basicZoom, while tile and decor drawers are later scaled to
	/// DrawingSettings.zoom.
	/// </summary>
	public MapDrawer()
	{
		crystalDrawer   =new SpriteDrawer("crystal",DrawingSettings.basicZoom);
		teleportDrawer  =new SpriteDrawer("teleport/star",DrawingSettings.basicZoom);
		trapDrawer      =new SpriteDrawer("trap_1",DrawingSettings.basicZoom);
		potionFront=new SpriteDrawer("potion/front",DrawingSettings.basicZoom);
		potionBack =new SpriteDrawer("potion/back",DrawingSettings.basicZoom);
		trash =new SpriteDrawer("decor/trash",DrawingSettings.basicZoom);
		lightMap=LightMap.GetInstance();
	}

	public TileDescriptor[] GetTileDescriptors()
	{
		return tilesInfo;
	}

	public DecorSet GetDecorSet()
	{
		return decorSet;
	}

	/// <summary>
	/// Needs dungeon to be set. If there is no level definition, both the tile set and the decor
	/// set fall back to the "cave" names.
	/// </summary>
	public void InitTileSpritesData()
	{
		DecorationFactory decorFactory=DecorationFactory.GetInstance();
		LevelDefinition ld=dungeon.GetLevelDefinition();
		string tileSetName=ld!=null?ld.tileSet:"cave";
		string decorSetName=ld!=null?ld.decorSet:"cave";

		tileSet=decorFactory.GetTileSet(tileSetName);
		decorSet=decorFactory.GetDecorSet(decorSetName);

		/* init sprites */
		tilesInfo=tileSet.GetTileTable();
		decorsInfo=decorSet.GetDecorTable();

		// Tile drawers come ready-made from the tile set and are only rescaled here.
		for(int i=0;i<tilesInfo.Length;i++) {
			if(tilesInfo[i]!=null&&tilesInfo[i].drawer!=null) {
				tilesInfo[i].drawer.SetScale(DrawingSettings.zoom);
			}
		}

		// A decor entry with a name gets a new drawer on every call, replacing the old one. An
		// entry without a name keeps whatever drawer it already had.
		for(int i=0;i<decorsInfo.Length;i++) {
			if(decorsInfo[i]!=null) {
				if(decorsInfo[i].name!=null) {
					decorsInfo[i].drawer=new SpriteDrawer(decorsInfo[i].name);
				}
				if(decorsInfo[i].drawer!=null)
					decorsInfo[i].drawer.SetScale(DrawingSettings.zoom);
			}
		}
		// Random picks, so each call may choose different door variants.
		ldoorIndex=tileSet.GetRandomIndexFor(BasicTileType.BASIC_TILE_LDOOR);
		rdoorIndex=tileSet.GetRandomIndexFor(BasicTileType.BASIC_TILE_RDOOR);
		tdoorIndex=tileSet.GetRandomIndexFor(BasicTileType.BASIC_TILE_TDOOR);
		bdoorIndex=tileSet.GetRandomIndexFor(BasicTileType.BASIC_TILE_BDOOR);
	}
	
	/// <summary>
	/// The null checks let this run before InitTileSpritesData has filled the tables. Among the
	/// fixed drawers only trash, crystal and teleport are advanced here.
	/// </summary>
	public void UpdateSpritesData(int ms)
	{
		trash.Update(ms);
		if(tilesInfo!=null) {
			for(int i=0;i<tilesInfo.Length;i++) {
				if(tilesInfo[i]!=null&&tilesInfo[i].drawer!=null) {
					tilesInfo[i].drawer.Update(ms);
				}
			}
		}
		if(decorsInfo!=null) {
			for(int i=0;i<decorsInfo.Length;i++) {
				if(decorsInfo[i]!=null&&decorsInfo[i].drawer!=null) {
					decorsInfo[i].drawer.Update(ms);
				}
			}
		}
		crystalDrawer.Update(ms);
		teleportDrawer.Update(ms);
	}

	/// <summary>
	/// A null dungeon is stored and the method returns, after which Render and RenderLightMap do
	/// nothing. A supplied layer is adopted as is; otherwise ProcessMap builds one.
	/// </summary>
	public void SetDungeon(Dungeon dungeon, DungeonDrawTile[,] newMapLayer)
	{
		this.dungeon=dungeon;
		if(dungeon==null) return;
		
		InitTileSpritesData();
		
		if(newMapLayer==null) {
			ProcessMap();
		} else {
			mapLayer=newMapLayer;
		}
	}

	public DungeonDrawTile[,] GetMapLayer() {return mapLayer;}

	public void ProcessMap()
	{
		MapDecorator md=new MapDecorator(dungeon);
		// The current layer, which may be null or left over from a previous dungeon, is handed to
		// Decorate, and its result replaces the layer.
		mapLayer=md.Decorate(mapLayer);
	}

	/// <summary>
	/// Moves the drawer's stored position and then draws. The Vector2 overload below passes the
	/// position straight to Draw.
	/// </summary>
	public void RenderTile(SpriteBatch sb,float x,float y,TileDescriptor td,Color color)
	{
		td.drawer.SetPosition(x,y);
		td.drawer.Draw(sb,color);
	}
	
	public void RenderTile(SpriteBatch sb,Vector2 pos,TileDescriptor td,Color color)
	{
		td.drawer.Draw(sb,pos,color);
	}
	
	public void RenderDecorTile(SpriteBatch sb,float x,float y,DecorDescriptor td,int decorType)
	{
		td.drawer.SetPosition(x,y);
		td.drawer.Draw(sb);
	}

	/// <summary>
	/// Loot is drawn with the shared crystal drawer tinted by loot type. For example, an HP ball of
	/// value 6 gets Color.Green and one of value 5 gets Color.LightGreen. Because the tint is
	/// stored on the drawer, a loot type not listed keeps the tint from the last crystal drawn.
	/// </summary>
	public void RenderItem(SpriteBatch batch,RenderState renderState,ItemContainerBind itemContainerBind)
	{
		switch(itemContainerBind.itemType)
		{
		case ItemType.LOOT:
		{
			DungeonBall ball=(DungeonBall)itemContainerBind.item;
			int value=ball.GetValue();
			switch(itemContainerBind.lootType)
			{
			case LootType.EXPBALL: crystalDrawer.SetColor(Color.White);break;
			case LootType.HPBALL:crystalDrawer.SetColor(value>5?Color.Green:Color.LightGreen);break;
			case LootType.MPBALL: crystalDrawer.SetColor(value>5?Color.Blue:Color.LightBlue);break;
			}
			crystalDrawer.Draw(batch,itemContainerBind.visualPos);
		}break;
			case ItemType.POTION:
			// The back layer carries the potion color and is drawn first, so the untinted front
			// layer sits on top.
			potionBack.Draw(batch,itemContainerBind.visualPos,StaticData.potionColors[itemContainerBind.colorIndex]);
			potionFront.Draw(batch,itemContainerBind.visualPos);
			break;
			default:
			if(itemContainerBind.drawer!=null) {
				itemContainerBind.drawer.Draw(batch,itemContainerBind.visualPos);
			}
			break;
		}
	}

	/// <summary>
	/// Same layering as RenderItem, but with invisible colors; loot ignores its loot type here.
	/// </summary>
	public void RenderHiddenItem(SpriteBatch batch,RenderState renderState,ItemContainerBind itemContainerBind)
	{
		switch(itemContainerBind.itemType)
		{
		case ItemType.LOOT:
			crystalDrawer.Draw(batch,itemContainerBind.visualPos,StaticData.invisibleColor);
			break;
		case ItemType.POTION:
			potionBack.Draw(batch,itemContainerBind.visualPos,StaticData.invisiblePotionColors[itemContainerBind.colorIndex]);
			potionFront.Draw(batch,itemContainerBind.visualPos,StaticData.invisibleColor);
			break;
		default:
			if(itemContainerBind.drawer!=null) {
				itemContainerBind.drawer.Draw(batch,itemContainerBind.visualPos,StaticData.invisibleColor);
			}
			break;
		}
	}

	public void RenderTeleport(SpriteBatch batch,Teleport teleport,int x,int y)
	{
		// Converts pixel coordinates to the sprite anchor by adding half a sprite width and a full
		// sprite height.
		Vector2 pos=new Vector2(x+DrawingSettings.spriteWidth_2,y+DrawingSettings.spriteHeightFull);
		teleportDrawer.SetPosition(pos);
		teleportDrawer.Draw(batch);
	}

	public void RenderTeleport(SpriteBatch batch,RenderState renderState,DungeonPos pos)
	{
		// Tile to pixel conversion; tile (3,4) gives x = 3*spriteWidth + spriteWidth_2.
		int x=pos.X*DrawingSettings.spriteWidth+DrawingSettings.spriteWidth_2;
		int y=pos.Y*DrawingSettings.spriteHeight+DrawingSettings.spriteHeightFull;
		teleportDrawer.SetPosition(x,y);
		teleportDrawer.Draw(batch);
	}

	public void RenderTrap(SpriteBatch batch,RenderState renderState,Trap trap)
	{
		DungeonPos pos=trap.GetPos();
		int x=pos.X*DrawingSettings.spriteWidth;
		int y=pos.Y*DrawingSettings.spriteHeight+DrawingSettings.spriteHeightRest;
		trapDrawer.SetPosition(x,y);
		// A found trap is drawn with invisibleColor, and an unfound one with its normal color.
		if(trap.IsFound()) {
			trapDrawer.Draw(batch,StaticData.invisibleColor);
		} else {
			trapDrawer.Draw(batch);
		}
	}

	/// <summary>
	/// Walks the window cell by cell. readyMap is indexed by window-relative rx,ry, while mapLayer
	/// is indexed by absolute tile position. With orgX 10 and window x -2, tiles start at column 8,
	/// and drawing starts two sprite widths left of offsetPos.
	/// </summary>
	public void RenderDecor(SpriteBatch batch,RenderState renderState,DungeonTile[,] map,int[,] readyMap)
	{
		int emptyDecorIndex=decorSet.GetLastIndex();
		int maxDecorIndex=decorsInfo.Length;
		int decorIndex=emptyDecorIndex;
		
		Vector2 startPos=renderState.offsetPos,lineStartPos=startPos;
		startPos.X=startPos.X+calculatedRectangle.x*DrawingSettings.spriteWidth;
		// Decor is anchored a full sprite height down, while tiles use spriteHeightRest.
		startPos.Y=startPos.Y+calculatedRectangle.y*DrawingSettings.spriteHeight+DrawingSettings.spriteHeightFull;
		lineStartPos.Y=startPos.Y;
		
		int maxRows=(calculatedRectangle.maxy-calculatedRectangle.y);
		int maxCols=(calculatedRectangle.maxx-calculatedRectangle.x);
		int orgY=renderState.orgY+calculatedRectangle.y;
		int orgX=renderState.orgX+calculatedRectangle.x;
		{
			int tileX,tileY=orgY,ry=0;
			while(ry<maxRows)
			{
				// Rows above the map are skipped, but their screen position and counters still
				// advance so later rows line up.
				if(tileY>=0) {
					lineStartPos.X=startPos.X;
					tileX=orgX;
					int rx=0;
					while(rx<maxCols)
					{
						// Decor is drawn for any ready value except -1, including 0, whereas
						// RenderTiles needs a positive value.
						if(readyMap[rx,ry]!=-1) {
							if(tileX>=0) {
								decorIndex=mapLayer[tileX, tileY].decorLayer;
								/* draw decors */
								if(decorIndex!=emptyDecorIndex && decorIndex<maxDecorIndex) {
									decorsInfo[decorIndex].drawer.Draw(batch,lineStartPos);
								}
								/* /draw decors */
							}
						}
						rx++;
						lineStartPos.X=lineStartPos.X+DrawingSettings.spriteWidth;
						tileX++;
					}
				}
				ry++;
				lineStartPos.Y=lineStartPos.Y+DrawingSettings.spriteHeight;
				tileY++;
			}
		}
	}
	
	/// <summary>
	/// Same window walk as RenderDecor, drawing the tile sprite for each cell with a positive ready
	/// value.
	/// </summary>
	public void RenderTiles(SpriteBatch batch,RenderState renderState,DungeonTile[,] map,int[,] readyMap)
	{
		int emptyTileIndex=tileSet.GetLastIndex();

		Vector2 startPos=renderState.offsetPos,lineStartPos=startPos;
		startPos.X=startPos.X+calculatedRectangle.x*DrawingSettings.spriteWidth;
		startPos.Y=startPos.Y+calculatedRectangle.y*DrawingSettings.spriteHeight+DrawingSettings.spriteHeightRest;
		lineStartPos.Y=startPos.Y;

		int maxRows=(calculatedRectangle.maxy-calculatedRectangle.y);
		int maxCols=(calculatedRectangle.maxx-calculatedRectangle.x);
		int orgY=renderState.orgY+calculatedRectangle.y;
		int orgX=renderState.orgX+calculatedRectangle.x;
		int tileX,tileY=orgY,ry=0;
		while(ry<maxRows) {
			if(tileY>=0) {
				lineStartPos.X=startPos.X;
				tileX=orgX;
				int rx=0;
				while(rx<maxCols) {
					if(readyMap[rx,ry]>0) {
						if(tileX>=0) {
							// A drawType equal to the tile set's last index means there is no tile
							// to draw.
							if(mapLayer[tileX, tileY].drawType!=emptyTileIndex) {
								tilesInfo[mapLayer[tileX, tileY].drawType].drawer.Draw(batch,lineStartPos,Color.White);
							}
						}
					}
					rx++;
					lineStartPos.X=lineStartPos.X+DrawingSettings.spriteWidth;
					tileX++;
				}
			}
			ry++;
			lineStartPos.Y=lineStartPos.Y+DrawingSettings.spriteHeight;
			tileY++;
		}
	}

	public void Update(int ms)
	{
		UpdateSpritesData(ms);
	}

	/// <summary>
	/// Passes the window from the latest CalculateRectangle to the shared light map.
	/// </summary>
	public void DrawLightMap(SpriteBatch batch,RenderState renderState,DungeonTile[,] map)
	{
		lightMap.Draw(batch,renderState,calculatedRectangle);
	}

	public void RenderDungeonDecoration(SpriteBatch batch,RenderState renderState,DecorationObjectBind bind)
	{
		// A destroyed decoration is drawn as the trash sprite instead of its own drawer.
		bool trashed=bind.decoration.IsDestroyed();
		if(trashed) {
			trash.Draw(batch,bind.visualPos);
		} else {
			bind.drawer.Draw(batch,bind.visualPos);
		}
	}

	public void RenderOpenedDoor(SpriteBatch batch,RenderState renderState,Door d)
	{
	}

	public void RenderClosedDoor(SpriteBatch batch,RenderState renderState,Door d)
	{
		// The position is in pixels and adds no render offset.
		DoorSaveStruct ss=d.GetSaveStruct();
		Vector2 pos=new Vector2(ss.pos.X*DrawingSettings.spriteWidth,
		                        ss.pos.Y*DrawingSettings.spriteHeight);
		// Secret doors are skipped entirely.
		if(d.IsSecret())
			return;
		// Each direction maps to its own door tile; any other direction draws nothing.
		switch(d.GetDoorWay())
		{
		case Direction.WEST:
			RenderTile(batch,pos,tilesInfo[ldoorIndex],Color.White);
			break;
		case Direction.NORTH:
			RenderTile(batch,pos,tilesInfo[tdoorIndex],Color.White);
			break;
		case Direction.EAST:
			RenderTile(batch,pos,tilesInfo[rdoorIndex],Color.White);
			break;
		case Direction.SOUTH:
			RenderTile(batch,pos,tilesInfo[bdoorIndex],Color.White);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Starts the window two tiles before the origin and widthInTiles+3 tiles after it, then clamps
	/// it to the dungeon. For example, with orgX 1 the window x becomes -1, so the first column is
	/// tile 0. With width 40, orgX 30 and widthInTiles 20, maxx drops from 23 to 10, so the last
	/// column is tile 39.
	/// </summary>
	public void CalculateRectangle(RenderState renderState)
	{
		calculatedRectangle.x=calculatedRectangle.y=-2;
		calculatedRectangle.maxx=DrawingSettings.widthInTiles+3;
		calculatedRectangle.maxy=DrawingSettings.heightInTiles+3;
		
		int dungeonWidth=dungeon.GetWidth();
		int dungeonHeight=dungeon.GetHeight();
		if(renderState.orgX+calculatedRectangle.x<0)
		{
			calculatedRectangle.x=-renderState.orgX;
		}
		if(renderState.orgX+calculatedRectangle.maxx>=dungeonWidth)
		{
			calculatedRectangle.maxx=dungeonWidth-renderState.orgX;
		}
		if(renderState.orgY+calculatedRectangle.y<0)
		{
			calculatedRectangle.y=-renderState.orgY;
		}
		if(renderState.orgY+calculatedRectangle.maxy>=dungeonHeight)
		{
			calculatedRectangle.maxy=dungeonHeight-renderState.orgY;
		}
	}
	
	/// <summary>
	/// CalculateRectangle must run before this for anything to appear. Tiles are drawn before decor
	/// so that decor overlays them.
	/// </summary>
	public void Render(SpriteBatch sb,RenderState renderState,VisiblesCache cache)
	{
		if(dungeon==null)
			return;
		DungeonTile[,] map=dungeon.GetMap();
		
		LightMap lightMap=LightMap.GetInstance();
		int[,] readyMap=lightMap.GetReadyLightMap();

		RenderTiles(sb,renderState,map,readyMap);
		RenderDecor(sb,renderState,map,readyMap);
	}

	public void RenderLightMap(SpriteBatch sb,RenderState renderState,VisiblesCache cache)
	{
		if(dungeon==null)
			return;
		DungeonTile[,] map=dungeon.GetMap();
		DrawLightMap(sb,renderState,map);
	}

	/// <summary>
	/// Adds light to the 5x5 block centred on (lx,ly), clipped to the map, with the amount divided
	/// by the squared distance. With light 1, the centre and its direct neighbours get 1, diagonal
	/// neighbours 0.5, cells two tiles straight out 0.25, and the far corners 0.125.
	/// </summary>
	public void PlaceStaticLight(int lx,int ly,float light,int width,int height)
	{
		int minx=lx>=2?lx-2:0;
		int miny=ly>=2?ly-2:0;
		int maxx=lx+3<=width?lx+3:width;
		int maxy=ly+3<=height?ly+3:height;

		for(int i=minx;i<maxx;i++) {
			for(int j=miny;j<maxy;j++) {
				int distance=(i-lx)*(i-lx)+(j-ly)*(j-ly);
				float light1=distance!=0?(light/distance):light;
				mapLayer[i,j].light+=light1;
			}
		}
	}
	
	/// <summary>
	/// A decoration with zero light adds nothing. Larger shapes light each covered cell, so where
	/// their areas overlap the light adds up.
	/// </summary>
	public void AddDecorationLight(int x,int y,int width,int height,DungeonDecoration decor)
	{
		float light=decor.GetLight();
		if(light==0)
			return;
		PlaceStaticLight(x,y,light,width,height);

		switch(decor.GetDecorationType())
		{
		case DecorationObjectType.DECOR_1x1:
			break;
		case DecorationObjectType.DECOR_1x2:
			PlaceStaticLight(x,y+1,light,width,height);
			break;
		case DecorationObjectType.DECOR_2x1:
			PlaceStaticLight(x+1,y,light,width,height);
			break;
		case DecorationObjectType.DECOR_2x2:
			PlaceStaticLight(x+1,y,light,width,height);
			PlaceStaticLight(x,y+1,light,width,height);
			PlaceStaticLight(x+1,y+1,light,width,height);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Clears all light, then adds light from decor-layer entries, decoration objects, teleports at
	/// 0.7, and visible skill items at 1.5. mapLayer must be at least width by height.
	/// </summary>
	public void UpdateStaticLightMap()
	{
		DecorDescriptor[] dt=decorSet.GetDecorTable();
		int emptyDecorIndex=decorSet.GetLastIndex();
		int maxDecorIndex=dt.Length;

		int width=dungeon.GetWidth();
		int height=dungeon.GetHeight();

		for(int y=0;y<height;y++) {
			for(int x=0;x<width;x++) {
				// Reset first, because PlaceStaticLight only adds to the existing light.
				mapLayer[x,y].light=0;
			}
		}

		for(int y=0;y<height;y++) {
			for(int x=0;x<width;x++) {
				int decorIndex=mapLayer[x,y].decorLayer;
				if(decorIndex!=emptyDecorIndex && decorIndex<maxDecorIndex) {
					float light=dt[decorIndex].light;
					if(light!=0)
						PlaceStaticLight(x,y,light,width,height);
				}
			}
		}
	
		DungeonTile[,] map=dungeon.GetMap();
		for(int y=0;y<height;y++) {
			for(int x=0;x<width;x++) {
				switch(map[x,y].objectType) {
				case DungeonObjectType.OBJECT_DECOR:
					{
						DungeonDecoration decoration=map[x,y].GetDecoration();
						if(decoration==null)
							break;
						AddDecorationLight(x,y,width,height,decoration);
					}
					break;
				case DungeonObjectType.OBJECT_TELEPORT:
					PlaceStaticLight(x,y,0.7f,width,height);
					break;
				case DungeonObjectType.OBJECT_ITEM_CONTAINER:
				{
					ItemContainer container=map[x,y].GetItemContainer();
					if(container==null)
						break;
					// Hidden containers and empty containers give no light.
					if(container.IsHidden())
						break;
					Item it=container.GetItem();
					if(it==null)
						break;

					ItemValueType vt=it.GetItemValueType();
					if(vt==ItemValueType.ITEM_SKILL)
						PlaceStaticLight(x,y,1.5f,width,height);
				}
					break;
				default:
					break;
				}
			}
		}
	}

	public void ReloadResources()
	{
		// Delegates to the light map, when one was obtained.
		if(lightMap!=null)
			lightMap.ReloadResources();
	}
}

}
