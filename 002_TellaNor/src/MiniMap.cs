/*
 * Builds and draws maps of the dungeon: a 60-by-60-tile window around the player at 4 pixels per
 * tile, a 15-by-15-tile window of icon sprites at CELL_SIZE pixels per tile, and a debug view of
 * the whole dungeon. SetDungeon must run first, since it supplies the dungeon and takes the draw
 * layer and tile descriptors from the MapDrawer. PrepareMaps, or the two Prepare methods directly,
 * turn the visible tiles into lists of MapCell draw entries. Draw, DrawBigMap and DrawSmallMap
 * then replay those lists each frame against the one icons texture, tinting each entry.
 */
using System.Collections.Generic;
using Dugen;
using Dugen.Items;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using TellaNor;


namespace TellaNor
{
    public class MiniMap
    {
        /// <summary>
        /// Side in pixels of one big-map cell. PrepareBigMap steps dest by this value, so its
        /// 15-cell window spans 240 pixels.
        /// </summary>
        private static int CELL_SIZE = 16;

        private Dugen.Dungeon dungeon;

        private MapDrawer mapDrawer;
        /// <summary>
        /// Both are taken from the MapDrawer in SetDungeon. mapLayer[i, j].drawType indexes
        /// tilesInfo, and every map builder here skips a tile whose drawType is at or beyond
        /// tilesInfo.Length.
        /// </summary>
        private DungeonDrawTile[,] mapLayer;
        private TileDescriptor[] tilesInfo;

        private Texture2D icons;
        private Texture2DWrapper iconsWrapper;

        /// <summary>
        /// Moving destination for big-map cells. PrepareBigMap walks it across the grid and leaves
        /// it on the player's cell, where DrawBigMap and DrawSprite reuse it.
        /// </summary>
        private Rectangle dest = new Rectangle(0, 0, CELL_SIZE, CELL_SIZE);
        /// <summary>
        /// Source regions inside the icons atlas, one for each kind of map icon. srcWhite is the
        /// generic block that is tinted for gray markers and the player overlay.
        /// </summary>
        private Rectangle srcRoom = new Rectangle(36, 36, 24, 24);
        private Rectangle srcSecretRoom = new Rectangle(97, 97, 30, 30);
        private Rectangle srcDoor = new Rectangle(1, 33, 30, 30);
        private Rectangle srcPotion = new Rectangle(0, 96, 32, 32);
        private Rectangle srcWall = new Rectangle(33, 65, 30, 30);
        private Rectangle srcItem = new Rectangle(64, 32, 32, 32);
        private Rectangle srcCrystall = new Rectangle(33, 1, 30, 30);
        private Rectangle srcMonster = new Rectangle(0, 64, 32, 32);
        private Rectangle srcDeadMonster = new Rectangle(0, 0, 32, 32);
        private Rectangle srcLadderUp = new Rectangle(96, 32, 32, 32);
        private Rectangle srcLadderDown = new Rectangle(32, 96, 32, 32);
        private Rectangle srcTeleport = new Rectangle(96, 0, 32, 32);
        private Rectangle srcPlayer = new Rectangle(64, 64, 32, 32);
        private Rectangle srcWhite = new Rectangle(97, 65, 30, 30);
        private Rectangle srcBlack = new Rectangle(65, 1, 30, 30);
        private Rectangle destScroll = new Rectangle(138, 78, 0, 0);

        private Rectangle minimapSource;
        private Rectangle minimapDestination;

        private SpriteDrawer spark;
        private Rectangle playerDest;
        private int frame;

        /// <summary>
        /// mapElementColor is the light gray used for big-map icons. roomColor, secretRoomColor and
        /// wallColor tint the 4-pixel blocks of the small map and the debug map.
        /// </summary>
        private Color mapElementColor = new Color(190, 190, 190, 255);
        private Color mapElementColorTransparent = new Color(190, 190, 190, 128);
        private Color roomColor = new Color(123, 103, 74);
        private Color secretRoomColor = Color.DarkGray;
        private Color wallColor = new Color(16, 12, 8);
        private Color mapElementColor2 = new Color(255, 255, 255, 255);

        /// <summary>
        /// Draw lists rebuilt by PrepareSmallMap and PrepareBigMap. Entries are drawn in list
        /// order, so a later entry for the same tile paints over an earlier one. The capacities are
        /// only starting sizes, and the lists grow as needed.
        /// </summary>
        private List<MapCell> smallMap = new List<MapCell>(2048);

        /// <summary>
        /// Top-left anchors set by SetPositions. Each prepared map starts 8 pixels in from its
        /// anchor on both axes.
        /// </summary>
        private Vector2 bigMapPos;
        private Vector2 smallMapPos;
        private List<MapCell> bigMap = new List<MapCell>(256);

        /// <summary>
        /// Loads the atlas wrapper and the spark sprite, then gets the texture through
        /// ReloadResources. The map has no dungeon until SetDungeon is called.
        /// </summary>
        public MiniMap(MapDrawer mapDrawer)
        {
            iconsWrapper = ContentProxy.GetTexture2D("gui/minimap_icons", true);
            spark = new SpriteDrawer("effects/spark");

            this.mapDrawer = mapDrawer;
            ReloadResources();
        }

        /// <summary>
        /// Fetches the texture again from the wrapper. If the wrapper is null, icons keeps its
        /// previous value.
        /// </summary>
        public void ReloadResources()
        {
            if (iconsWrapper != null)
            {
                icons = iconsWrapper.GetTexture();
            }
        }

        /// <summary>
        /// Draws every non-empty tile of the dungeon, visible or not, as a 4-by-4 block centred on
        /// the target surface. It draws directly rather than building a list, and it needs
        /// SetDungeon to have run.
        /// </summary>
        public void DrawDebugMap(SpriteBatch spriteBatch)
        {
            int width = dungeon.GetWidth();
            int height = dungeon.GetHeight();

            Rectangle srcWhite = new Rectangle(97, 65, 30, 30);


            // The view is width*4 by height*4 pixels. For example, a dungeon 64 tiles wide on an
            // 800-pixel-wide target starts at x = (800 - 256) / 2 = 272.
            minimapSource = new Rectangle(0, 0, width * 4, height * 4);
            minimapDestination = new Rectangle(
                (DrawingSettings.targetWidth - width * 4) / 2,
                (DrawingSettings.targetHeight - height * 4) / 2,
                width * 4,
                height * 4);

            DungeonTile[,] map = dungeon.GetMap();
            // A white-tinted block under the whole map acts as its background.
            spriteBatch.Draw(this.icons, minimapDestination, srcWhite, Color.White);

            // Here src is the destination of the current tile, not an atlas region. It steps 4
            // pixels per column and returns to the left edge at each row.
            Rectangle src = new Rectangle(minimapDestination.X, minimapDestination.Y, 4, 4);
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    if (!map[i, j].empty)
                    {
                        int drawTileType = mapLayer[i, j].drawType;
                        if (drawTileType < tilesInfo.Length)
                        {
                            // Tile colour is drawn first. The object, structure and monster passes
                            // below draw over the same block, so the last pass that matches
                            // decides the colour.
                            switch (tilesInfo[drawTileType].type)
                            {
                                case BasicTileType.BASIC_TILE_ROOM:
                                case BasicTileType.BASIC_TILE_CORRIDOR:
                                    if (map[i, j].inner.type == DungeonTileType.TILE_SECRET_ROOM)
                                    {
                                        spriteBatch.Draw(this.icons, src, srcWhite, this.secretRoomColor);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(this.icons, src, srcWhite, this.roomColor);
                                    }
                                    break;
                                case BasicTileType.BASIC_TILE_HWALL:
                                case BasicTileType.BASIC_TILE_VWALL:
                                case BasicTileType.BASIC_TILE_LTWALL:
                                case BasicTileType.BASIC_TILE_TWALL:
                                case BasicTileType.BASIC_TILE_DWALL:
                                    spriteBatch.Draw(this.icons, src, srcWhite, this.wallColor);
                                    break;
                                case BasicTileType.BASIC_TILE_LADDER:
                                    spriteBatch.Draw(this.icons, src, srcWhite, Color.Blue);
                                    break;
                            }

                            switch (map[i, j].objectType)
                            {
                                case DungeonObjectType.OBJECT_DOOR:
                                    Door door = map[i, j].GetDoor();
                                    // Secret doors are skipped so the tile colour underneath shows
                                    // through. A null door is still drawn as brown.
                                    if (door == null || !door.IsSecret())
                                    {
                                        spriteBatch.Draw(this.icons, src, srcWhite, Color.Brown);
                                    }
                                    break;
                                case DungeonObjectType.OBJECT_TELEPORT:
                                    spriteBatch.Draw(this.icons, src, srcWhite, Color.White);
                                    break;
                                case DungeonObjectType.OBJECT_LADDER:
                                    spriteBatch.Draw(this.icons, src, srcWhite, Color.Blue);
                                    break;
                                case DungeonObjectType.OBJECT_DECOR:
                                    DungeonDecoration dec = map[i, j].GetDecoration();
                                    if (dec != null)
                                    {
                                        if (!dec.IsDestroyed())
                                        {
                                            spriteBatch.Draw(this.icons, src, srcWhite, Color.Gray);
                                        }
                                    }
                                    break;
                            }

                            // Tiles that belong to a larger structure (partOf) are marked gray. So
                            // are tiles holding a monster with MONSTER_STAY.
                            if (map[i, j].partOf != null)
                            {
                                spriteBatch.Draw(this.icons, src, srcWhite, Color.Gray);
                            }

                            if (map[i, j].occupied != null && map[i, j].occupied.IsFlagSet(MonsterFlag.MONSTER_STAY))
                            {
                                spriteBatch.Draw(this.icons, src, srcWhite, Color.Gray);
                            }
                        }
                    }

                    // The column step also happens for empty tiles, which keeps every block lined
                    // up with its tile coordinate.
                    src.X += 4;
                }
                src.Y += 4;
                src.X = minimapDestination.X;
            }

            // The player marker is drawn last so it sits on top of its tile's block.
            DungeonPos pos = dungeon.GetPlayerPos();
            src = new Rectangle(pos.X * 4 + minimapDestination.X, pos.Y * 4 + minimapDestination.Y, 4, 4);
            spriteBatch.Draw(this.icons, src, srcWhite, Color.Green);
        }


        /// <summary>
        /// Only stores the anchors. They take effect on the next PrepareSmallMap or PrepareBigMap
        /// call.
        /// </summary>
        public void SetPositions(Vector2 smallMapPos, Vector2 bigMapPos)
        {
            this.bigMapPos = bigMapPos;
            this.smallMapPos = smallMapPos;
        }

        /// <summary>
        /// Must run before any Prepare or Draw method. The draw layer and descriptor references are
        /// captured here, so arrays the MapDrawer hands out later are only seen after another
        /// SetDungeon call.
        /// </summary>
        public void SetDungeon(Dungeon dungeon)
        {
            this.dungeon = dungeon;

            mapLayer = mapDrawer.GetMapLayer();
            tilesInfo = mapDrawer.GetTileDescriptors();
        }

        /// <summary>
        /// Draws one atlas region at dest. After PrepareBigMap, dest is the player's big-map cell.
        /// </summary>
        public void DrawSprite(SpriteBatch sb, Rectangle src, Color color)
        {
            sb.Draw(icons, dest, src, color);
        }

        /// <summary>
        /// Rebuilds both draw lists from the current map and player position. Call it after either
        /// changes and before drawing.
        /// </summary>
        public void PrepareMaps()
        {
            DungeonTile[,] map = dungeon.GetMap();
            DungeonPos playerPos = dungeon.GetPlayerPos();
            PrepareSmallMap(map, playerPos);
            PrepareBigMap(map, playerPos);
        }

        /// <summary>
        /// Fills smallMap with 4-pixel blocks for the 60-by-60-tile window around the player. It
        /// skips tiles that are off the map, empty or not visible, and tiles whose draw type is
        /// unknown. Unlike PrepareBigMap, it does not check tilesInfo for null.
        /// </summary>
        public void PrepareSmallMap(DungeonTile[,] map, DungeonPos playerPos)
        {
            smallMap.Clear();

            int mapWidth = map.GetLength(0);
            int mapHeight = map.GetLength(1);

            int width = dungeon.GetWidth();
            int height = dungeon.GetHeight();

            Rectangle srcUnknownArea = new Rectangle(104, 72, 16, 16);
            minimapSource = new Rectangle(0, 0, width * 4, height * 4);
            // Only the X and Y of minimapDestination are used below, placing the window 8 pixels
            // inside smallMapPos.
            minimapDestination = new Rectangle(
                8 + (int)smallMapPos.X,
                8 + (int)smallMapPos.Y,
                width * 4,
                height * 4);

            // Columns run from playerPos.X - 29 to playerPos.X + 30 inclusive, which is 60 tiles
            // or 240 pixels. With the player at x = 5, fromX = -24, so the first 24 columns lie
            // off the map but still take up space.
            int fromX = playerPos.X - 29;
            int fromY = playerPos.Y - 29;
            int toX = fromX + 60;
            int toY = fromY + 60;

            Rectangle src = new Rectangle(0, 0, 512, 512);
            // src is the destination block of the current tile, while srcUnknownArea is the atlas
            // region every small-map entry uses.
            src = new Rectangle(minimapDestination.X, minimapDestination.Y, 4, 4);
            src.Y = minimapDestination.Y;
            for (int j = fromY; j < toY; j++)
            {
                // Rows above or below the map add nothing, but src.Y still advances after this
                // check, so the player's row always lands at the same place.
                if (j >= 0 && j < mapHeight)
                {
                    src.X = minimapDestination.X;
                    for (int i = fromX; i < toX; i++)
                    {
                        if (i >= 0 && i < mapWidth && !map[i, j].empty && map[i, j].visible)
                        {
                            int drawTileType = mapLayer[i, j].drawType;
                            if (drawTileType < tilesInfo.Length)
                            {
                                // Tile colour comes first. Door, object and marker entries added
                                // later for the same tile are drawn over it.
                                switch (tilesInfo[drawTileType].type)
                                {
                                    case BasicTileType.BASIC_TILE_ROOM:
                                    case BasicTileType.BASIC_TILE_CORRIDOR:
                                        if (map[i, j].inner.type == DungeonTileType.TILE_SECRET_ROOM)
                                        {
                                            this.smallMap.Add(new MapCell(srcUnknownArea, src, this.secretRoomColor));
                                        }
                                        else
                                        {
                                            this.smallMap.Add(new MapCell(srcUnknownArea, src, this.roomColor));
                                        }
                                        break;
                                    case BasicTileType.BASIC_TILE_HWALL:
                                    case BasicTileType.BASIC_TILE_VWALL:
                                    case BasicTileType.BASIC_TILE_LTWALL:
                                    case BasicTileType.BASIC_TILE_TWALL:
                                    case BasicTileType.BASIC_TILE_DWALL:
                                        this.smallMap.Add(new MapCell(srcUnknownArea, src, this.wallColor));
                                        break;
                                    case BasicTileType.BASIC_TILE_LADDER:
                                        this.smallMap.Add(new MapCell(srcUnknownArea, src, Color.Blue));
                                        break;
                                }

                                switch (map[i, j].objectType)
                                {
                                    case DungeonObjectType.OBJECT_DOOR:
                                        Door door = map[i, j].GetDoor();
                                        // A null door or a closed ordinary door is brown. An open
                                        // door takes the floor colour of its kind. A closed secret
                                        // door takes the wall colour, so it blends into the wall.
                                        if (door == null)
                                        {
                                            this.smallMap.Add(new MapCell(srcUnknownArea, src, Color.Brown));
                                        }
                                        else if (door.IsOpen())
                                        {
                                            if (!door.IsSecret())
                                            {
                                                this.smallMap.Add(new MapCell(srcUnknownArea, src, this.roomColor));
                                            }
                                            else
                                            {
                                                this.smallMap.Add(new MapCell(srcUnknownArea, src, this.secretRoomColor));
                                            }
                                        }
                                        else if (!door.IsSecret())
                                        {
                                            this.smallMap.Add(new MapCell(srcUnknownArea, src, Color.Brown));
                                        }
                                        else
                                        {
                                            this.smallMap.Add(new MapCell(srcUnknownArea, src, this.wallColor));
                                        }

                                        break;
                                    case DungeonObjectType.OBJECT_TELEPORT:
                                        this.smallMap.Add(new MapCell(srcUnknownArea, src, Color.White));
                                        break;
                                    case DungeonObjectType.OBJECT_LADDER:
                                        this.smallMap.Add(new MapCell(srcUnknownArea, src, Color.Blue));
                                        break;
                                    case DungeonObjectType.OBJECT_DECOR:
                                        DungeonDecoration dec = map[i, j].GetDecoration();
                                        if (dec != null)
                                        {
                                            if (!dec.IsDestroyed())
                                            {
                                                this.smallMap.Add(new MapCell(srcUnknownArea, src, Color.Gray));
                                            }
                                        }
                                        break;
                                }

                                if (map[i, j].partOf != null)
                                {
                                    this.smallMap.Add(new MapCell(srcUnknownArea, src, Color.Gray));
                                }

                                if (map[i, j].occupied != null && map[i, j].occupied.IsFlagSet(MonsterFlag.MONSTER_STAY))
                                {
                                    this.smallMap.Add(new MapCell(srcUnknownArea, src, Color.Gray));
                                }
                            }
                        }

                        // Steps a column even when the tile was skipped, so each tile keeps its
                        // fixed 4-pixel slot.
                        src.X += 4;
                    }
                }
                src.Y += 4;
            }


            // The player always sits at column 29 and row 29 of the window, so playerDest is 116
            // pixels right of and below the window start.
            playerDest = new Rectangle(
                (playerPos.X - fromX) * 4 + minimapDestination.X,
                (playerPos.Y - fromY) * 4 + minimapDestination.Y,
                4, 4);
        }

        /// <summary>
        /// Fills bigMap with icon cells for the 15-by-15-tile window around the player, walking
        /// column by column. It then appends the player icon last so it draws on top.
        /// </summary>
        public void PrepareBigMap(DungeonTile[,] map, DungeonPos playerPos)
        {
            this.bigMap.Clear();

            int mapWidth = map.GetLength(0);
            int mapHeight = map.GetLength(1);

            // Covers playerPos - 7 to playerPos + 7 on each axis, which is 15 cells of CELL_SIZE
            // pixels.
            int fromX = playerPos.X - 7;
            int fromY = playerPos.Y - 7;
            int toX = fromX + 15;
            int toY = fromY + 15;

            dest.X = 8 + (int)bigMapPos.X;
            dest.Y = 8 + (int)bigMapPos.Y;
            bool mapTileVisible = false;
            // Without tile descriptors nothing is built. bigMap stays empty (it was cleared
            // above), and dest stays at the window origin rather than the player's cell.
            if (this.tilesInfo == null)
            {
                return;
            }

            for (int i = fromX; i < toX; i++)
            {
                // dest.X advances after this check even for off-map columns, and dest.Y does the
                // same for off-map rows, so every tile keeps its slot.
                if (i >= 0 && i < mapWidth)
                {
                    dest.Y = 8 + (int)bigMapPos.Y;
                    for (int j = fromY; j < toY; j++)
                    {
                        if (j >= 0 && j < mapHeight)
                        {
                            mapTileVisible = map[i, j].visible;
                            if (!map[i, j].empty && mapTileVisible)
                            {
                                int drawTileType = mapLayer[i, j].drawType;
                                if (drawTileType < tilesInfo.Length)
                                {
                                    switch (tilesInfo[drawTileType].type)
                                    {
                                        case BasicTileType.BASIC_TILE_ROOM:
                                        case BasicTileType.BASIC_TILE_CORRIDOR:
                                            // Rectangle is a value type, so each MapCell keeps
                                            // dest as it is at this moment even though dest keeps
                                            // moving.
                                            this.bigMap.Add(new MapCell(this.srcRoom, this.dest, this.mapElementColor));
                                            break;
                                        case BasicTileType.BASIC_TILE_HWALL:
                                        case BasicTileType.BASIC_TILE_VWALL:
                                        case BasicTileType.BASIC_TILE_LTWALL:
                                        case BasicTileType.BASIC_TILE_TWALL:
                                        case BasicTileType.BASIC_TILE_DWALL:
                                            this.bigMap.Add(new MapCell(this.srcWall, this.dest, this.mapElementColor));
                                            break;
                                    }

                                    switch (map[i, j].objectType)
                                    {
                                        // An open door looks like floor, a closed ordinary door
                                        // gets the door icon, and a closed secret door looks like
                                        // wall. Unlike the small map, a null door adds nothing.
                                        case DungeonObjectType.OBJECT_DOOR:
                                            Door door = map[i, j].GetDoor();
                                            if (door != null)
                                            {
                                                if (door.IsOpen())
                                                {
                                                    bigMap.Add(new MapCell(this.srcRoom, this.dest, this.mapElementColor));
                                                }
                                                else if (!door.IsSecret())
                                                {
                                                    this.bigMap.Add(new MapCell(this.srcDoor, this.dest, this.mapElementColor));
                                                }
                                                else
                                                {
                                                    this.bigMap.Add(new MapCell(this.srcWall, this.dest, this.mapElementColor));
                                                }
                                            }
                                            break;
                                        case DungeonObjectType.OBJECT_TELEPORT:
                                            this.bigMap.Add(new MapCell(this.srcTeleport, this.dest, Color.White));
                                            break;

                                        // An unhidden container shows its item: loot as a crystal,
                                        // a potion as a potion, and anything else as the generic
                                        // item icon. Hidden or empty containers add nothing.
                                        case DungeonObjectType.OBJECT_ITEM_CONTAINER:
                                            ItemContainer itemContainer = map[i, j].GetItemContainer();
                                            if (itemContainer != null)
                                            {
                                                if (!itemContainer.IsHidden())
                                                {
                                                    Item itm = itemContainer.GetItem();
                                                    if (itm != null)
                                                    {
                                                        switch (itm.GetItemType())
                                                        {
                                                            case ItemType.LOOT:
                                                                bigMap.Add(new MapCell(this.srcCrystall, this.dest, this.mapElementColor));
                                                                break;
                                                            case ItemType.POTION:
                                                                bigMap.Add(new MapCell(this.srcPotion, this.dest, this.mapElementColor));
                                                                break;
                                                            default:
                                                                bigMap.Add(new MapCell(this.srcItem, this.dest, this.mapElementColor));
                                                                break;
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        case DungeonObjectType.OBJECT_LADDER:
                                            {
                                                Ladder ladder = map[i, j].GetLadder();
                                                // Picks the up or down ladder icon, tinted blue. The
                                                // ladder tile type itself gets no entry in the
                                                // switch above.
                                                if (ladder.IsUp())
                                                {
                                                    this.bigMap.Add(new MapCell(this.srcLadderUp, this.dest, Color.Blue));
                                                }
                                                else
                                                {
                                                    this.bigMap.Add(new MapCell(this.srcLadderDown, this.dest, Color.Blue));
                                                }
                                                break;
                                            }

                                        case DungeonObjectType.OBJECT_DECOR:
                                            {
                                                DungeonDecoration dec = map[i, j].GetDecoration();
                                                if (dec != null)
                                                {
                                                    if (!dec.IsDestroyed())
                                                    {
                                                        this.bigMap.Add(new MapCell(this.srcWhite, this.dest, Color.Gray));
                                                    }
                                                }
                                                break;
                                            }
                                    }

                                    // Structure parts and staying monsters get a gray block over
                                    // the tile, as on the other maps.
                                    if (map[i, j].partOf != null)
                                    {
                                        this.bigMap.Add(new MapCell(this.srcWhite, this.dest, Color.Gray));
                                    }

                                    if (map[i, j].occupied != null && map[i, j].occupied.IsFlagSet(MonsterFlag.MONSTER_STAY))
                                    {
                                        this.bigMap.Add(new MapCell(this.srcWhite, this.dest, Color.Gray));
                                    }
                                }
                            }
                        }

                        dest.Y = dest.Y + CELL_SIZE;
                    }
                }

                dest.X = dest.X + CELL_SIZE;
            }

            // Leaves dest on the player's cell, 7 cells in from the window start, at x = 8 +
            // bigMapPos.X + 112. DrawBigMap and DrawSprite rely on this position.
            dest.X = 8 + (int)bigMapPos.X + (playerPos.X - fromX) * CELL_SIZE;
            dest.Y = 8 + (int)bigMapPos.Y + (playerPos.Y - fromY) * CELL_SIZE;
            bigMap.Add(new MapCell(this.srcPlayer, this.dest, Color.Green));
        }

        /// <summary>
        /// Replays smallMap in order, then draws the pulsing player block. frame cycles from 0 to
        /// 31 and advances once per call, so StaticData.transparent32green needs at least 32
        /// entries.
        /// </summary>
        public void DrawSmallMap(SpriteBatch spriteBatch)
        {
            int count = this.smallMap.Count;
            for (int i = 0; i < count; i++)
            {

                MapCell mapCell = this.smallMap[i];
                spriteBatch.Draw(icons, mapCell.to, mapCell.from, mapCell.color);
            }

            spriteBatch.Draw(icons, playerDest, srcWhite, StaticData.transparent32green[frame]);
            frame = (frame + 1) % 32;
        }

        /// <summary>
        /// Replays bigMap, then overlays the player cell at dest with the same pulse colour. It
        /// reads frame but does not advance it.
        /// </summary>
        public void DrawBigMap(SpriteBatch batch)
        {

            int totalDraw = this.bigMap.Count;
            for (int i = 0; i < totalDraw; i++)
            {
                MapCell mapCell = this.bigMap[i];
                batch.Draw(icons, mapCell.to, mapCell.from, mapCell.color);
            }

            batch.Draw(icons, dest, srcPlayer, StaticData.transparent32green[frame]);
        }

        /// <summary>
        /// Draws the big map first and then the small map. This means frame advances exactly once
        /// per Draw call.
        /// </summary>
        public void Draw(SpriteBatch batch)
        {
            DrawBigMap(batch);
            DrawSmallMap(batch);
        }
    }
}
