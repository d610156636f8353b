/*
 * Furnishes an already generated dungeon in one of two modes. Decorate first copies the dungeon's
 * map, room larva grid, level definition, event storage and the factory singletons into fields. It
 * then either scatters up to five 2x2 decorations and up to ten each of 1x1, 1x2 and 2x1 on free
 * tiles outside predefined rooms, or walks the larva grid and fills each predefined room with its
 * objects, chests, monsters and events. The other methods read those fields, so Decorate must run
 * on the same instance before any of them, including the public AddPredefinedRoom.
 */
using System;

namespace Dugen
{
    public class Decorator
    {
        private Dungeon dungeon;
        private DungeonTile[,] map;
        private RoomLarva[,] larvas;
        private RoomFactory roomFactory;
        private Items.ItemFactory itemFactory;
        private MonsterFactory monsterFactory;
        private int gameMode = 1;
        private LevelDefinition levelDefinition;
        private EventStorage dungeonEventStorage;
        private int width, height;

        /**
        * Decorate specified random dungeon.
        */
        public void Decorate(Dungeon dungeon, bool placeRoom)
        {

            // A null dungeon leaves every field as it was, so later calls still see the previous
            // dungeon or nulls.
            if (dungeon == null) {
                return;
            }

            this.dungeon = dungeon;
            gameMode = dungeon.GetGameMode();
            dungeonEventStorage = dungeon.GetEventStorage();
            map = dungeon.GetMap();
            larvas = dungeon.GetRoomLarvas();
            width = dungeon.GetWidth();
            height = dungeon.GetHeight();
            roomFactory = RoomFactory.GetInstance();
            itemFactory = Items.ItemFactory.GetInstance();
            monsterFactory = MonsterFactory.GetInstance();
            levelDefinition = dungeon.GetLevelDefinition();

            // Each shape runs only when its flag on the level definition is set, always in the
            // order 2x2, 1x1, 1x2, 2x1, and one call never runs both modes.
            if (!placeRoom) {
                if (levelDefinition.gen2x2) {
                    AddObjects2x2();
                }
                if (levelDefinition.gen1x1) {
                    AddObjects1x1();
                }
                if (levelDefinition.gen1x2) {
                    AddObjects1x2();
                }
                if (levelDefinition.gen2x1) {
                    AddObjects2x1();
                }
            }
            else {
                ProcessPredefinedRooms();
            }
        }


        private void AddObjects2x2()
        {
            DungeonPos sp;
            RoomLarva larva = new RoomLarva();
            // The loop stops after five placements. Because iterations is decremented before its
            // check, the loop also ends after 99 passes, and failed position picks,
            // predefined-room hits and CanPlace refusals each use up a pass. If CanPlace keeps
            // refusing, the method returns after 99 attempts with whatever was placed so far.
            int count = 0, iterations = 100;
            DungeonObject2x2 do2x2 = DecorationTypeName.GetDecoration(DecorationObjectType.DECOR_2x2) as DungeonObject2x2;
            // No 2x2 template, or one of another type (the as cast then gives null), ends the
            // method without placing anything.
            if (do2x2 == null) return;
            while (count < 5) {
                iterations--;
                if (iterations <= 0) return;
                if (!dungeon.SelectRandomFreePosition(out sp, ref larva)) continue;
                // Tiles inside predefined rooms are skipped here and left to the predefined-room
                // pass.
                if (larva.predefinedRoom != null) continue;
                if (do2x2.CanPlace(sp, map)) {
                    // Each placement gets its own Clone() result, so the template from
                    // DecorationTypeName is never placed itself.
                    DungeonObject2x2 pno = (DungeonObject2x2)do2x2.Clone();
                    pno.Place(sp, map);
                    dungeon.AddDecoration(pno);
                    count++;
                }
            }

        }

        private void AddObjects1x1()
        {
            DungeonPos sp;
            RoomLarva larva = new RoomLarva();
            int count = 0, iterations = 100;
            DungeonObject1x1 do1x1 = DecorationTypeName.GetDecoration(DecorationObjectType.DECOR_1x1) as DungeonObject1x1;
            if (do1x1 == null) return;
            // Same loop as AddObjects2x2, but it aims for ten 1x1 pieces within the same 99-pass
            // limit.
            while (count < 10) {
                iterations--;
                if (iterations <= 0) return;
                if (!dungeon.SelectRandomFreePosition(out sp, ref larva)) continue;
                if (larva.predefinedRoom != null) continue;
                if (do1x1.CanPlace(sp, map)) {
                    DungeonObject1x1 pno = (DungeonObject1x1)do1x1.Clone();
                    pno.Place(sp, map);
                    dungeon.AddDecoration(pno);
                    count++;
                }
            }

        }
        private void AddObjects1x2()
        {
            DungeonPos sp;
            RoomLarva larva = new RoomLarva();
            int count = 0, iterations = 100;
            DungeonObject1x2 do1x2 = DecorationTypeName.GetDecoration(DecorationObjectType.DECOR_1x2) as DungeonObject1x2;
            if (do1x2 == null) return;
            // Same loop, aiming for ten 1x2 pieces.
            while (count < 10) {
                iterations--;
                if (iterations <= 0) return;
                if (!dungeon.SelectRandomFreePosition(out sp, ref larva)) continue;
                if (larva.predefinedRoom != null) continue;
                if (do1x2.CanPlace(sp, map)) {
                    DungeonObject1x2 pno = (DungeonObject1x2)do1x2.Clone();
                    pno.Place(sp, map);
                    dungeon.AddDecoration(pno);
                    count++;
                }
            }
        }
        private void AddObjects2x1()
        {
            DungeonPos sp;
            RoomLarva larva = new RoomLarva();
            int count = 0, iterations = 100;
            DungeonObject2x1 do2x1 = DecorationTypeName.GetDecoration(DecorationObjectType.DECOR_2x1) as DungeonObject2x1;
            if (do2x1 == null) return;
            // Same loop, aiming for ten 2x1 pieces.
            while (count < 10) {
                iterations--;
                if (iterations <= 0) return;
                if (!dungeon.SelectRandomFreePosition(out sp, ref larva)) continue;
                if (larva.predefinedRoom != null) continue;
                if (do2x1.CanPlace(sp, map)) {
                    DungeonObject2x1 pno = (DungeonObject2x1)do2x1.Clone();
                    pno.Place(sp, map);
                    dungeon.AddDecoration(pno);
                    count++;
                }
            }
        }



        /**
        *   Place the contents of a predefined room into the dungeon.
        */
        public void AddPredefinedRoom(PredefinedRoom prRoom, int x, int y)
        {
            if (prRoom == null) {
                return;
            }

            //--- objects
            var objs = prRoom.GetObjectsList();
            int c = objs != null ? objs.Count : 0;
            for (int i = 0; i < c; i++) {

                // All room entries are relative to the origin x, y. The sum must fall inside map,
                // because an index outside it throws; ProcessPredefinedRooms then logs the error
                // and abandons the rest of this room, keeping what was already placed.
                int posx = objs[i].x + x;
                int posy = objs[i].y + y;

                // A tile that already holds an object is skipped before the chance roll, so it
                // consumes no random number.
                if (map[posx, posy].objectType != DungeonObjectType.OBJECT_NONE) {
                    continue;
                }

                // Entries below 100 are kept with that percent chance; a probability of 30 places
                // the object about three times in ten.
                if (objs[i].probability < 100) {
                    if (!Dice.Occurs(objs[i].probability)) {
                        continue;
                    }
                }
                var od = objs[i].objDef;
                DungeonDecoration dungObj = ObjectsFactory.CreateObject(od, objs[i].variant);

                if (dungObj == null) {
                    continue;
                }

                DungeonPos pos = new DungeonPos(posx, posy);
                dungObj.Place(pos, map);
                dungeon.AddDecoration(dungObj);
            }


            //--- chests
            var chs = prRoom.GetChestsList();
            int c2 = chs != null ? chs.Count : 0;
            for (int i = 0; i < c2; i++) {

                int posx = chs[i].x + x;
                int posy = chs[i].y + y;
                bool keyFlag = false;
                Dugen.Items.Item it;

                // Chests have no chance roll or occupancy check. isItem picks a complete named
                // item, left as it is; otherwise CreateItemForChest builds one and sets keyFlag,
                // which is passed on to DropItem, and the item lies in a chest.
                if (chs[i].isItem) {
                    it = itemFactory.CreateNamedItemComplete(chs[i].chestName);
                }
                else {
                    it = itemFactory.CreateItemForChest(chs[i].chestName, out keyFlag);
                }

                if (it == null) {
                    continue;
                }

                DungeonPos pos = new DungeonPos(posx, posy);
                dungeon.DropItem(it, pos, keyFlag, !chs[i].isItem);
            }



            //--- monsters
            var mon = prRoom.GetMonstersList();
            int c3 = mon != null ? mon.Count : 0;
            for (int i = 0; i < c3; i++) {
                // Monsters roll their chance before the occupancy check, the reverse of objects,
                // so an occupied tile still consumes a random number.
                if (mon[i].probability < 100) {
                    if (!Dice.Occurs(mon[i].probability)) {
                        continue;
                    }
                }

                int posx = mon[i].x + x;
                int posy = mon[i].y + y;

                if (map[posx, posy].occupied != null) {
                    continue;
                }
                Monster monster = monsterFactory.CreateMonster(mon[i].monsterName, gameMode, mon[i].strong, mon[i].sleepy);

                if (monster == null) {
                    continue;
                }

                // Every room monster is set to ENEMY, whatever its definition says.
                monster.SetAlignment(Alignment.ENEMY);
                monster.UpdateActiveAlignment();
                DungeonPos pos = new DungeonPos(posx, posy);
                dungeon.DropMonster(monster, pos);

            }

            //--- process events
            EventStorage pdes = prRoom.GetEventStorage();
            if (pdes == null) {
                return;
            }
            var events = pdes.GetEventHandlers();
            foreach (var item in events) {
                if (item.eventType == DungeonEventType.PLAYER_AT_POSITION) {
                    DungeonPos p = item.pos;
                    // Event positions are room-relative too. An event at (3,2) in a room placed at
                    // (21,10) lands on (24,12).
                    p.X += x;
                    p.Y += y;
                    DungeonTile t;
                    // An event whose shifted tile lies off the map is skipped entirely and is
                    // never copied into the dungeon's event storage.
                    if (!dungeon.GetTileSafe(p, out t)) {
                        continue;
                    }
                    t.SetFlag(TILE_FLAGS.PLAYER_HERE_EVENT);
                    dungeon.SetTile(p, t);
                }

                if (item.eventType == DungeonEventType.MONSTER_KILLED) {
                    DungeonPos p = item.pos;
                    p.X += x;
                    p.Y += y;
                    DungeonTile t;
                    if (!dungeon.GetTileSafe(p, out t)) {
                        continue;
                    }
                    // Kill events bind to whatever occupies the shifted tile, normally the room
                    // monster placed above. If nothing stands there, for instance because that
                    // monster's chance roll failed, the event is dropped.
                    if (t.occupied == null) {
                        continue;
                    }
                    t.occupied.SetFlag(MonsterFlag.MONSTER_KILL_EVENT);
                    item.rtObject = t.occupied;
                }

                // Event types other than the two above are copied without any position check, and
                // every copy gets the same x and y offsets.
                dungeonEventStorage.CopyEventHandler(item, x, y);
            }
        }

        private void ProcessPredefinedRooms()
        {

            DungeonPos roomScales = dungeon.GetRoomScales();
            DungeonPos larvasDim = dungeon.GetLarvasDimensions();

            for (int i = 0; i < larvasDim.X; i++) {
                for (int j = 0; j < larvasDim.Y; j++) {
                    // Only the larva whose px and py equal its own grid index places the room, so
                    // a predefined room recorded in several larva cells is added once. Cells with
                    // an empty inner are skipped.
                    if (larvas[i, j].predefinedRoom != null) {
                        if (larvas[i, j].px == i && larvas[i, j].py == j) {
                            if (!larvas[i, j].inner.IsEmpty()) {
                                try {
                                    // The room origin is the larva index times the room scale,
                                    // plus 1 in x and 2 in y; scales (10,8) and larva (2,1) give
                                    // origin (21,10).
                                    AddPredefinedRoom(larvas[i, j].predefinedRoom, roomScales.X * i + 1, roomScales.Y * j + 2);
                                }
                                catch (Exception ex) {
                                    Logger.Log(ex.StackTrace);
                                }
                            }
                        }
                    }
                }
            }
        }


    }
}
