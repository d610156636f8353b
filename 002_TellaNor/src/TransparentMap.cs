/*
 * Builds and draws a see-through overview of the 40-by-40-tile area around the player, at 4 pixels
 * per tile. PrepareMap rebuilds a fixed-size array of MapCell entries from the dungeon and the
 * MapDrawer's draw layer. Draw then paints two translucent background squares, replays the entries
 * and finishes with a pulsing player block. The entry array, its count and the rectangles set by
 * PrepareMap are the state that Draw reads, and the pulse frame advances once per Draw.
 */
using System;
using Dugen;
using Dugen.Items;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TellaNor;

namespace TellaNor
{
    public class TransparentMap
    {
        /// <summary>
        /// Fixed capacity, and AddCell drops any entries beyond it. The window holds 1600 tiles,
        /// but one tile can add several entries.
        /// </summary>
        private const int MAX_CELLS = 2048;
        private MapCell[] mapCells = new MapCell[MAX_CELLS];
        private int cellsCount;

        private static Color roomColor = new Color(123, 103, 74);
        private static Color secretRoomColor = Color.DarkGray;
        private static Color wallColor = new Color(16, 12, 8);
        private static Color transparentColor = new Color(80, 80, 80, 80);
        private static Color transparentColor2 = new Color(0, 0, 0, 40);

        private Texture2D icons;
        private Texture2DWrapper iconsWrapper;

        /// <summary>
        /// Same atlas region as srcUnknownArea. It is tinted to draw both background squares and
        /// the player block.
        /// </summary>
        private static Rectangle srcWhite = new Rectangle(104, 72, 16, 16);
        private Rectangle transparentMapPlayerDest;
        /// <summary>
        /// These are rebuilt from mapPos by PrepareMap. Only the X and Y of minimapDestination are
        /// used, as the tile window origin.
        /// </summary>
        private Rectangle minimapDestination = new Rectangle(8, 8, 2, 2);
        private Rectangle layerDestination = new Rectangle(8, 8, 2, 2);
        private Rectangle layer2Destination = new Rectangle(8, 8, 84, 84);

        private int frame;

        public TransparentMap()
        {
            iconsWrapper = ContentProxy.GetTexture2D("gui/minimap_icons", true);
            ReloadResources();
        }

        public void ReloadResources()
        {
            if (iconsWrapper != null)
            {
                icons = iconsWrapper.GetTexture();
            }
        }

        /// <summary>
        /// Only resets the count. Old entries stay in the array until AddCell overwrites them.
        /// </summary>
        private void Reset()
        {
            cellsCount = 0;
        }

        /// <summary>
        /// Appends an entry unless the array is full, in which case the call is silently ignored.
        /// Alpha is overwritten with 200 whatever colour is passed in, so even opaque colours such
        /// as wallColor come out translucent.
        /// </summary>
        private void AddCell(Rectangle src, Rectangle dst, Color color)
        {
            if (cellsCount == MAX_CELLS)
            {
                return;
            }

            mapCells[cellsCount].from = src;
            mapCells[cellsCount].to = dst;
            mapCells[cellsCount].color = color;
            mapCells[cellsCount].color.A = 200;
            ++cellsCount;
        }

        /// <summary>
        /// The old entries are cleared first. If any input is null, the map then draws only its
        /// backgrounds and the player block left by the last successful call.
        /// </summary>
        public void PrepareMap(Vector2 mapPos, Dungeon dungeon, MapDrawer mapDrawer)
        {
            this.Reset();
            if (mapDrawer == null)
            {
                return;
            }

            if (dungeon == null)
            {
                return;
            }

            DungeonTile[,] map = dungeon.GetMap();
            if (map == null)
            {
                return;
            }

            DungeonDrawTile[,] mapLayer = mapDrawer.GetMapLayer();
            if (mapLayer == null)
            {
                return;
            }

            TileDescriptor[] tilesInfo = mapDrawer.GetTileDescriptors();
            if (tilesInfo == null)
            {
                return;
            }

            DungeonPos playerPos = dungeon.GetPlayerPos();

            int mapWidth = map.GetLength(0);
            int mapHeight = map.GetLength(1);

            int width = dungeon.GetWidth();
            int height = dungeon.GetHeight();

            Rectangle srcUnknownArea = new Rectangle(104, 72, 16, 16);

            // The outer square is 168 pixels across: the 160-pixel tile window plus a 4-pixel
            // margin on each side.
            layerDestination = new Rectangle((int)mapPos.X, (int)mapPos.Y, 168, 168);
            // The darker inner square covers exactly the tiles within 10 of the player, where
            // potions are shown. Tile offsets 10 to 30 start at 4 + 10*4 = 44 pixels and span 21*4
            // = 84 pixels.
            layer2Destination.X = (int)mapPos.X + 44;
            layer2Destination.Y = (int)mapPos.Y + 44;
            minimapDestination = new Rectangle(4 + (int)mapPos.X, 4 + (int)mapPos.Y, 64, 64);

            // Covers playerPos - 20 to playerPos + 19 on each axis, which is 40 tiles or 160
            // pixels. Off-map slots stay empty but keep their place.
            int fromX = playerPos.X - 20;
            int fromY = playerPos.Y - 20;
            int toX = fromX + 40;
            int toY = fromY + 40;

            Rectangle src = new Rectangle(minimapDestination.X, minimapDestination.Y, 4, 4);
            src.Y = minimapDestination.Y;
            for (int j = fromY; j < toY; j++)
            {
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
                                switch (tilesInfo[drawTileType].type)
                                {
                                    case BasicTileType.BASIC_TILE_ROOM:
                                    case BasicTileType.BASIC_TILE_CORRIDOR:
                                        if (map[i, j].inner.type == DungeonTileType.TILE_SECRET_ROOM)
                                        {
                                            AddCell(srcUnknownArea, src, secretRoomColor);
                                        }
                                        else
                                        {
                                            AddCell(srcUnknownArea, src, roomColor);
                                        }
                                        break;
                                    case BasicTileType.BASIC_TILE_HWALL:
                                    case BasicTileType.BASIC_TILE_VWALL:
                                    case BasicTileType.BASIC_TILE_LTWALL:
                                    case BasicTileType.BASIC_TILE_TWALL:
                                    case BasicTileType.BASIC_TILE_DWALL:
                                        AddCell(srcUnknownArea, src, wallColor);
                                        break;
                                    case BasicTileType.BASIC_TILE_LADDER:
                                        AddCell(srcUnknownArea, src, Color.Blue);
                                        break;
                                }

                                switch (map[i, j].objectType)
                                {
                                    case DungeonObjectType.OBJECT_DOOR:
                                        Door door = map[i, j].GetDoor();
                                        // A null door or a closed ordinary door is brown. An open
                                        // door takes the floor colour of its kind. A closed secret
                                        // door takes the wall colour.
                                        if (door == null)
                                        {
                                            AddCell(srcUnknownArea, src, Color.Brown);
                                        }
                                        else if (door.IsOpen())
                                        {
                                            if (!door.IsSecret())
                                            {
                                                AddCell(srcUnknownArea, src, roomColor);
                                            }
                                            else
                                            {
                                                AddCell(srcUnknownArea, src, secretRoomColor);
                                            }
                                        }
                                        else if (!door.IsSecret())
                                        {
                                            AddCell(srcUnknownArea, src, Color.Brown);
                                        }
                                        else
                                        {
                                            AddCell(srcUnknownArea, src, wallColor);
                                        }

                                        break;
                                    case DungeonObjectType.OBJECT_TELEPORT:
                                        AddCell(srcUnknownArea, src, Color.White);
                                        break;
                                    case DungeonObjectType.OBJECT_ITEM_CONTAINER:
                                        // Only potions in unhidden containers within 10 tiles of
                                        // the player are marked, in yellow. Other items add
                                        // nothing.
                                        if (Math.Abs(i - playerPos.X) < 11 && Math.Abs(j - playerPos.Y) < 11)
                                        {
                                            ItemContainer itemContainer = map[i, j].GetItemContainer();
                                            if (itemContainer != null)
                                            {
                                                if (!itemContainer.IsHidden())
                                                {
                                                    Item itm = itemContainer.GetItem();
                                                    if (itm != null)
                                                    {
                                                        ItemType type = itm.GetItemType();
                                                        if (type == ItemType.POTION)
                                                        {
                                                            AddCell(srcUnknownArea, src, Color.Yellow);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    case DungeonObjectType.OBJECT_LADDER:
                                        AddCell(srcUnknownArea, src, Color.Blue);
                                        break;
                                    case DungeonObjectType.OBJECT_DECOR:
                                        DungeonDecoration dec = map[i, j].GetDecoration();
                                        if (dec != null)
                                        {
                                            if (!dec.IsDestroyed())
                                            {
                                                AddCell(srcUnknownArea, src, Color.Gray);
                                            }
                                        }
                                        break;
                                }

                                if (map[i, j].partOf != null)
                                {
                                    AddCell(srcUnknownArea, src, Color.Gray);
                                }

                                if (map[i, j].occupied != null && map[i, j].occupied.IsFlagSet(MonsterFlag.MONSTER_STAY))
                                {
                                    AddCell(srcUnknownArea, src, Color.Gray);
                                }
                            }
                        }

                        // Steps a column even for skipped tiles, so each tile keeps its 4-pixel
                        // slot.
                        src.X += 4;
                    }
                }
                src.Y += 4;
            }


            // The player is always at offset 20 in the window, so this block sits at mapPos + 84
            // on both axes.
            transparentMapPlayerDest = new Rectangle(
                (playerPos.X - fromX) * 4 + minimapDestination.X,
                (playerPos.Y - fromY) * 4 + minimapDestination.Y,
                4, 4);
        }

        /// <summary>
        /// Backgrounds are drawn first, then the entries, then the player block. frame cycles from
        /// 0 to 31, so StaticData.transparent32green needs at least 32 entries.
        /// </summary>
        public void Draw(SpriteBatch batch)
        {
            batch.Draw(icons, layerDestination, srcWhite, transparentColor);
            batch.Draw(icons, layer2Destination, srcWhite, transparentColor2);
            for (int i = 0; i < cellsCount; i++)
            {
                batch.Draw(icons, mapCells[i].to, mapCells[i].from, mapCells[i].color);
            }

            batch.Draw(icons, transparentMapPlayerDest, srcWhite, StaticData.transparent32green[frame]);
            frame = (frame + 1) % 32;
        }
    }
}
