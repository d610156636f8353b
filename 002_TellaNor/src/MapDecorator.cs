/*
 * Turns a dungeon's logical tile map into a layer of drawing tiles and places decorations on it.
 * Decorate is the entry point: it resets the decor layer, picks a tile image for each map cell
 * (room, corridor, wall, ladder), adjusts walls, decorates doors, then walks the room grid to add
 * predefined or random room decor, then fixed level decor and horizontal-wall decor. All methods
 * write into the shared mapLayer array. The last index of the decor set marks a cell as having no
 * decoration yet, so the first decoration placed on a cell is the one that stays.
 */
using Dugen;

namespace TellaNor
{
  class MapDecorator
  {
    // Члены-данные
    Dungeon dungeon;
    /// <summary>
    /// Drawing layer shared by every method; assigned only in Decorate, so the public Add methods
    /// need Decorate to have run first.
    /// </summary>
    DungeonDrawTile[,] mapLayer;
    TileSet tileSet;
    DecorSet decorSet;
    RoomFactory roomFactory;
    /// <summary>
    /// Last index of decorSet, used as the "no decoration" marker that InitDecorLayer writes and
    /// AddDecoration checks.
    /// </summary>
    int lastDecorIndex;
    LevelDefinition ld;

    // Конструкторы
    public MapDecorator ( Dungeon dungeon )
    {
      this.dungeon = dungeon;
      DecorationFactory df = DecorationFactory.GetInstance ();
      // The level definition supplies the names of the tile set and decor set, and the optional
      // scheme read by AddLevelDecorations.
      ld = dungeon.GetLevelDefinition ();
      roomFactory = RoomFactory.GetInstance ();
      tileSet = df.GetTileSet ( ld.tileSet );
      decorSet = df.GetDecorSet ( ld.decorSet );
      lastDecorIndex = decorSet.GetLastIndex ();
    }


    // Методы
    void ConvertMapTilesToDrawingTiles (
      int startX, int startY, int finishX, int finishY, DungeonTile [ , ] map )
    {
      if ( tileSet == null ) return;
      bool isRightVWall = false, isDownHWall = false;
      // The tile set's last index marks wall cells that got no wall image here, so that
      // ProcessWallTiles can find them.
      int unused = tileSet.GetLastIndex ();
      for ( int y = startY; y < finishY; ++y )
      {
        for ( int x = startX; x < finishX; ++x )
        {
          if ( map [ x, y ].empty == true ) continue;
          switch ( map [ x, y ].inner.type )
          {
            case DungeonTileType.TILE_ROOM:
            case DungeonTileType.TILE_SECRET_ROOM:
            mapLayer [ x, y ].drawType =
              tileSet.GetRandomIndexFor ( BasicTileType.BASIC_TILE_ROOM );
            break;

            case DungeonTileType.TILE_CORRIDOR:
            mapLayer [ x, y ].drawType =
              tileSet.GetRandomIndexFor ( BasicTileType.BASIC_TILE_CORRIDOR );
            break;

            case DungeonTileType.TILE_PERIMITER:
            case DungeonTileType.TILE_SECRET_PERIMITER:
            case DungeonTileType.TILE_SECRET_CORRIDOR:
            isRightVWall = false;
            isDownHWall = false;
            // A neighbour is only checked while it lies before the final row; for finishY = 40, y
            // up to 37 checks row 38, and row 39 is never read as a neighbour.
            if (    ( y + 1 < finishY - 1 ) && 
                 ( map [ x, y + 1 ].empty == false ) &&
                 ( map [ x, y + 1 ].inner.type != DungeonTileType.TILE_PERIMITER ) &&
                 ( map [ x, y + 1 ].inner.type != DungeonTileType.TILE_SECRET_PERIMITER ) &&
                 ( map [ x, y + 1 ].inner.type != DungeonTileType.TILE_SECRET_CORRIDOR )   )
            {
              isDownHWall = true;
            }
            if ( ( x + 1 < finishX - 1 ) && 
                 ( map [ x + 1, y ].empty == false ) &&
                 ( map [ x + 1, y ].inner.type != DungeonTileType.TILE_PERIMITER ) &&
                 ( map [ x + 1, y ].inner.type != DungeonTileType.TILE_SECRET_PERIMITER ) &&
                 ( map [ x + 1, y ].inner.type != DungeonTileType.TILE_SECRET_CORRIDOR )   )
            {
              isRightVWall = true;
            }
            if ( isDownHWall == true )
            {
              mapLayer [ x, y ].drawType =
                tileSet.GetRandomIndexFor ( BasicTileType.BASIC_TILE_HWALL );
              // On the top row this break leaves the switch early, so no top wall is written above
              // the cell.
              if ( y <= 0 ) break;
              mapLayer [ x, y - 1 ].drawType =
                tileSet.GetRandomIndexFor ( BasicTileType.BASIC_TILE_TWALL );
            }
            else if ( isRightVWall == true )
            {
              mapLayer [ x, y ].drawType =
                tileSet.GetRandomIndexFor ( BasicTileType.BASIC_TILE_VWALL );
            }
            else
            {
              // Wall with floor neither below nor to the right keeps the marker for now.
              mapLayer [ x, y ].drawType = unused;
            }
            break;

            case DungeonTileType.TILE_LADDER_UP:
            case DungeonTileType.TILE_LADDER_DOWN:
            mapLayer [ x, y ].drawType =
              tileSet.GetRandomIndexFor ( BasicTileType.BASIC_TILE_LADDER );
            break;
          }
        }
      }
    }

    /// <summary>
    /// Second pass after ConvertMapTilesToDrawingTiles: perimeter cells still holding the marker
    /// get a top-wall tile. Secret corridor cells are not listed, so they keep the marker.
    /// </summary>
    void ProcessWallTiles (
      int startX, int startY, int finishX, int finishY, DungeonTile [ , ] map )
    {
      int unused = tileSet.GetLastIndex ();
      for ( int y = startY; y < finishY; ++y )
      {
        for ( int x = startX; x < finishX; ++x )
        {
          if ( map [ x, y ].empty == true ) continue;
          switch ( map [ x, y ].inner.type )
          {
            case DungeonTileType.TILE_PERIMITER:
            case DungeonTileType.TILE_SECRET_PERIMITER:
            if ( mapLayer [ x, y ].drawType == unused )
            {
              mapLayer [ x, y ].drawType =
                tileSet.GetRandomIndexFor ( BasicTileType.BASIC_TILE_TWALL );
            }
            break;
          }
        }
      }
    }

    /// <summary>
    /// Marks every cell in the range as undecorated and clears its sprite layer; this must run
    /// before any AddDecoration call, which only writes over the marker.
    /// </summary>
    void InitDecorLayer ( int startX, int startY, int finishX, int finishY )
    {
      int unused = decorSet.GetLastIndex ();
      for ( int y = startY; y < finishY; ++y )
      {
        for ( int x = startX; x < finishX; ++x )
        {
          mapLayer [ x, y ].decorLayer = unused;
          mapLayer [ x, y ].spriteLayer = DungeonSpriteDecorType.SPRITE_DECOR_NONE;
        }
      }
    }

    /// <summary>
    /// Adds decorations to cells that already show a horizontal-wall tile, with a chance set by
    /// Dice.Occurs(20). Cells directly above a door and cells in a room area are skipped.
    /// </summary>
    void AddHWallTilesDecor (
      int startX, int startY, int finishX, int finishY, DungeonTile [ , ] map )
    {
      if ( tileSet == null || decorSet.HaveDecorsFor ( BasicDecorationType.BASIC_DECORATION_HWALL ) == false ) return;
      IndexList decorHWall = decorSet.GetIndexList ( BasicDecorationType.BASIC_DECORATION_HWALL );
      IndexList tileHWall = tileSet.GetIndexList ( BasicTileType.BASIC_TILE_HWALL );
      // The loop stops one row short because the condition reads the cell at y + 1.
      for ( int y = startY; y < finishY - 1; ++y )
      {
        for ( int x = startX; x < finishX; ++x )
        {
          if  (   ( map [ x, y ].empty == false ) &&
                  ( map [ x, y + 1 ].objectType != DungeonObjectType.OBJECT_DOOR ) &&
                  ( map [ x, y ].IsRoomArea () == false ) &&
                  ( tileHWall.ContainsIndex ( mapLayer [ x, y ].drawType ) == true ) &&
                  ( Dice.Occurs ( 20 ) == true ) )   // если "не стена окна" и "часть горизонтальной стены"
          {
            int decorIndex = -1;
            decorIndex = decorHWall.RandomIndex ();
            // RandomIndex returns -1 when the list has no entries.
            if ( decorIndex == -1 ) continue;  // нет индексов -> пропуск
            AddDecoration ( x, y, decorIndex );
          }
        }
      }
    }
    /// <summary>
    /// Gives free room-floor cells a chance set by Dice.Occurs(10) of a random room decoration. A
    /// free cell is undecorated, holds no object and has no partOf owner.
    /// </summary>
    void AddRoomTilesDecor ( 
      int startX, int startY, int finishX, int finishY, DungeonTile [ , ] map )
    {
      int unused = decorSet.GetLastIndex ();
      for ( int y = startY; y < finishY; ++y )
      {
        for ( int x = startX; x < finishX; ++x )
        {  
          if  (   ( map [ x, y ].empty == false ) &&
                  ( map [ x, y ].inner.type == DungeonTileType.TILE_ROOM ) &&
                  ( mapLayer [ x, y ].decorLayer == unused ) &&
                  ( map [ x, y ].objectType == DungeonObjectType.OBJECT_NONE ) &&
                  ( map [ x, y ].partOf == null ) &&
                  ( Dice.Occurs ( 10 ) == true )   )  // если свободный тайл, не занятый декорацией, без предмета, без родителя, с вероятностью 10%
          {
            bool left, right, top, bottom;
            // Cells next to a door in any of the four directions get no decoration, so doorways
            // stay clear.
            left = map [ x - 1, y ].objectType == DungeonObjectType.OBJECT_DOOR;
            right = map [ x + 1, y ].objectType == DungeonObjectType.OBJECT_DOOR;
            top = map [ x, y - 1 ].objectType == DungeonObjectType.OBJECT_DOOR;
            bottom = map [ x, y + 1 ].objectType == DungeonObjectType.OBJECT_DOOR;
            if ( ( left == false ) && ( top == false ) && ( right == false ) && ( bottom == false ) )
            {
              int decorIndex = -1;
              decorIndex = decorSet.GetRandomIndexFor ( BasicDecorationType.BASIC_DECORATION_ROOM );
              if ( decorIndex == -1 ) continue;  // нет индексов -> пропуск
              AddDecoration ( x, y, decorIndex );
            }
          }
        }
      }
    }

    /// <summary>
    /// Tries to place up to 5 decorations that each cover a 2x2 block, giving up after 150 attempts
    /// in all. Each attempt takes a random free position from the dungeon as the top-left corner.
    /// It checks that all four cells are undecorated and hold no object or owner, then writes the
    /// decoration on the corner cell only.
    /// </summary>
    void AddRoomTiles2x2Decor ( 
      int startX, int startY, int finishX, int finishY, DungeonTile [ , ] map, Dungeon dungeon )
    {
      DungeonPos decorPos = new DungeonPos ( 0, 0 );
      RoomLarva unused = new RoomLarva ();
      int unused2 = decorSet.GetLastIndex ();

      // Each attempt is counted, including ones where no free position is found or the block is
      // rejected.
      int actempts = 150;
      int added = 0;
      while ( actempts > 0 )
      {
        if ( added == 5 ) return;
        --actempts;
        if ( dungeon.SelectRandomFreePosition ( out decorPos, ref unused ) == false ) continue;
        bool isDecorable = true;
        for ( int ypos = 0; ypos < 2; ++ypos )
        {
          for ( int xpos = 0; xpos < 2; ++xpos )
          {
            DungeonTile tile = dungeon.GetTile ( decorPos.X + xpos, decorPos.Y + ypos );
            if ( mapLayer [ decorPos.X + xpos, decorPos.Y + ypos ].decorLayer != unused2 )
            {
              isDecorable = false;
              // This break only leaves the inner loop; the check after it leaves the outer one.
              break;
            }
            if ( tile.HaveObject () || tile.IsPartOf () )
            {
              isDecorable = false;
              break;
            }
          }
          if ( isDecorable == false ) break;
        }
        if ( isDecorable == true )
        {
          AddDecoration ( decorPos.X, decorPos.Y, decorSet.GetRandomIndexFor ( BasicDecorationType.BASIC_DECORATION_ROOM_2X2 ) );
          ++added;
        }
      }
    }

    /// <summary>
    /// Writes a decoration only if the cell still holds the marker, so an earlier decoration is
    /// never replaced. This makes the call order in Decorate set priority: door decor first, then
    /// room decor, level decor and wall decor.
    /// </summary>
    void AddDecoration ( int i, int j, int type )
    {
      if ( mapLayer [ i, j ].decorLayer != lastDecorIndex ) return;
      mapLayer [ i, j ].decorLayer = type;
    }
    void AddDecoration ( DungeonPos pos, int type )
    {
      if ( mapLayer [ pos.X, pos.Y ].decorLayer != lastDecorIndex ) return;
      mapLayer [ pos.X, pos.Y ].decorLayer = type;
    }

    /// <summary>
    /// For a non-secret door in a west or east doorway, a perimeter cell directly above the door is
    /// given a down-wall tile. The random index is drawn before the check, even when it is not
    /// used.
    /// </summary>
    void DecorateVDoor ( Door door, DungeonTile [ , ] map )
    {
      if ( door.IsSecret () ) return;
      int downWallIndex =
        tileSet.GetRandomIndexFor ( BasicTileType.BASIC_TILE_DWALL );
      DungeonPos pos = door.GetPos ();

      if ( map [ pos.X, pos.Y - 1 ].inner.type == 
            DungeonTileType.TILE_PERIMITER )
      {
        mapLayer [ pos.X, pos.Y - 1 ].drawType = downWallIndex;
      }
    }

    /// <summary>
    /// Reads the types of the cells below-left and below-right of the door's saved position;
    /// nothing is written to mapLayer.
    /// </summary>
    void DecorateHDoor ( Door door, DungeonTile [ , ] map )
    {
      DoorSaveStruct doorData = door.GetSaveStruct ();
      int x = doorData.pos.X;
      int y = doorData.pos.Y;
      DungeonTileType tile;
      tile =  map [ x - 1, y + 1 ].inner.type ;
      tile =  map [ x + 1, y + 1 ].inner.type ;
    }

    /// <summary>
    /// Visits each door from the dungeon enumerator. West and east doorways go to DecorateVDoor and
    /// then skip the rest of the loop body. North and south doorways may go to DecorateHDoor with a
    /// chance set by Dice.Occurs(30).
    /// </summary>
    void DecorateDoors ( DungeonTile [ , ] map )
    {
      DungeonObjectEnumerator < Door > doordEnum = dungeon.GetDoorsEnumerator ();
      Door door = doordEnum.Reset ();
      // If the decor set has no entry for this name the index is -1 and no sparks are placed.
      int sparkIndex = decorSet.GetIndexFor ( "decor/spark" );
      while ( ( door = doordEnum.Next () ) != null )
      {
        switch ( door.GetDoorWay () )
        {
          case Direction.WEST:
          case Direction.EAST:
          DecorateVDoor ( door, map );
          continue;

          case Direction.NORTH:
          case Direction.SOUTH:
          if ( Dice.Occurs ( 30 ) == true )
          {
            DecorateHDoor ( door, map );
          }
          break;
        }

        // Only reached by north or south doors, so only those secret doors can get the spark, with
        // a chance set by Dice.Occurs(50).
        if  (   ( door.IsSecret () == true ) &&
                ( sparkIndex != -1 ) &&
                ( Dice.Occurs ( 50 ) == true )    )
        {
          AddDecoration ( door.GetPos (), sparkIndex );
        }
      }
    }

    /// <summary>
    /// Places the decorations listed by a predefined room at offsets from x and y. An entry with
    /// probability 100 or more is always placed; any other entry is placed if the dice roll
    /// succeeds. For x = 17 and an entry at offset 3, the decoration lands on column 20.
    /// </summary>
    public void AddPredefinedRoom ( int x, int y, DungeonTile [ , ] map, PredefinedRoom prRoom )
    {
      if ( prRoom == null ) return;
      System.Collections.Generic.List < DecorDefinitionStruct > decorsP;
      decorsP = prRoom.GetDecorList ();
      if ( decorsP == null ) return;
      int dCount = decorsP.Count;
      for ( int index = 0; index < dCount; ++index )
      {
        if ( decorsP [ index ].probability >= 100 || Dice.Occurs ( decorsP [ index ].probability )== true )
        {
          int decorIndex = decorSet.GetIndexFor ( decorsP [ index ].decorName );
          int tx = x + decorsP [ index ].x;
          int ty = y + decorsP [ index ].y;
          AddDecoration ( tx, ty, decorIndex );
        }
      }
    }

    /// <summary>
    /// Same probability rule as AddPredefinedRoom, but the scheme's coordinates are used as
    /// absolute map positions.
    /// </summary>
    public void AddLevelDecorations ( DungeonTile [,] map )
    {
      if ( ld.scheme == null ) return;
      System.Collections.Generic.List < DecorDefinitionStruct > decorsD;
      decorsD = ld.scheme.decors;
      if ( decorsD == null ) return;
      int dCount = decorsD.Count;
      for ( int index = 0; index < dCount; ++index )
      {
        if ( decorsD [ index ].probability >= 100 || Dice.Occurs ( decorsD [ index ].probability )== true )
        {
          int decorIndex = decorSet.GetIndexFor ( decorsD [ index ].decorName );
          AddDecoration ( decorsD [ index ].x, decorsD [ index ].y, decorIndex );
        }
      }
    }

    /// <summary>
    /// Reuses the given layer if it is at least as large as the map in both dimensions; otherwise,
    /// or when it is null, a new layer sized to the map is allocated and returned in its place.
    /// </summary>
    public DungeonDrawTile [,] Decorate ( DungeonDrawTile [,] mapLayerOriginal )
    {
      mapLayer = mapLayerOriginal;
      DungeonTile[,] map = dungeon.GetMap ();
      int stX = 0;
      int stY = 0;
      int fnX = map.GetLength(0);
      int fnY = map.GetLength(1);

      if ( mapLayer == null )
      {
        mapLayer = new DungeonDrawTile [ fnX, fnY ];
      }
      else if ( mapLayer.GetLength ( 0 ) < fnX ||
                mapLayer.GetLength ( 1 ) < fnY )
      {
        mapLayer = new DungeonDrawTile [ fnX, fnY ];
      }

      // The order matters: tiles are chosen before walls are adjusted. Door decor comes before
      // room decor so that it wins on shared cells, and wall decor comes last.
      InitDecorLayer ( stX, stY, fnX, fnY );

      ConvertMapTilesToDrawingTiles ( stX, stY, fnX, fnY, map );
      ProcessWallTiles ( stX, stY, fnX, fnY, map );
      DecorateDoors ( map );

      RoomLarva [,] rmlarvas = dungeon.GetRoomLarvas ();
      DungeonPos rmlarvasDimensions = dungeon.GetLarvasDimensions ();
      DungeonPos roomScales = dungeon.GetRoomScales ();

      int decoratorStartX = 0;
      int decoratorFinishX = roomScales.X;
      int decoratorStartY = 0;
      int decoratorFinishY = roomScales.Y;
      
      // Each room grid cell covers a block of roomScales.X by roomScales.Y map cells. With
      // roomScales.X = 8, the cell at i = 2 covers columns 16 up to but not including 24.
      for ( int j = 0; j < rmlarvasDimensions.Y; ++j )
      {
        decoratorStartX = 0;
        decoratorFinishX = roomScales.X;
        for ( int i = 0; i < rmlarvasDimensions.X; ++i )
        {
          if ( rmlarvas [ i, j ].inner.IsEmpty () == false )
          {
            if ( rmlarvas [ i, j ].predefinedRoom != null )
            {
              // The predefined room's own decor list is applied only at the cell whose inner
              // coordinates equal its own grid position. Every other cell of that room gets random
              // room decor instead.
              if ( rmlarvas [ i, j ].inner.x != i || rmlarvas [ i, j ].inner.y != j )
              {
                AddRoomTilesDecor ( decoratorStartX, decoratorStartY, decoratorFinishX, decoratorFinishY, map );
              }
              else
              {
                // Decor offsets of a predefined room are measured from one column right and two
                // rows down of the block's corner.
                AddPredefinedRoom ( decoratorStartX + 1, decoratorStartY + 2, map, rmlarvas [ i, j ].predefinedRoom );
              }
            }
            else
            {
              AddRoomTilesDecor ( decoratorStartX, decoratorStartY, decoratorFinishX, decoratorFinishY, map );
            }
          }
          // The block bounds advance even for empty cells, so the next cell's block stays aligned
          // with its grid position.
          decoratorStartX = decoratorFinishX;
          decoratorFinishX += roomScales.X;
        }
        decoratorStartY = decoratorFinishY;
        decoratorFinishY += roomScales.Y;
      }

      AddLevelDecorations ( map );

      AddHWallTilesDecor ( stX, stY, fnX, fnY, map );

      return mapLayer;
    }
  }
}
