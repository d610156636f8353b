/*
 * Door state lives in DoorSaveStruct. Save writes it as four Int32 values (position X, position Y,
 * flags and direction), and Load reads them back in that order. Door wraps one such struct, keeps
 * DoorFlags as bits in its flags field, and returns a copy through GetSaveStruct for saving. The
 * second constructor rebuilds a door from a loaded struct.
 */
using System.IO;

namespace Dugen
{
    public struct DoorSaveStruct
    {

        public DungeonPos pos;
        public int flags;
        public Direction direction;

        public void Save(BinaryWriter writer)
        {
            writer.Write(pos.X);
            writer.Write(pos.Y);
            writer.Write(flags);
            writer.Write((int)direction);
        }

        static public DoorSaveStruct Load(BinaryReader reader)
        {
            DoorSaveStruct ds = new DoorSaveStruct();
            ds.pos.X = reader.ReadInt32();
            ds.pos.Y = reader.ReadInt32();
            ds.flags = reader.ReadInt32();
            ds.direction = (Direction)reader.ReadInt32();
            return ds;
        }
    }

    /// Class represents dungeon door. 
    public class Door
    {
        DoorSaveStruct inner;

        /// Door constructor. 

        public Door(int x, int y, Direction dir)
        {
            inner.pos = new DungeonPos(x, y);
            inner.flags = 0;
            inner.direction = dir;
        }

        public Door(DoorSaveStruct ds)
        {
            inner = ds;
        }

        public DoorSaveStruct GetSaveStruct()
        {
            return inner;
        }

        public void SetFlag(DoorFlags flag)
        {
            inner.flags |= (int)flag;
        }

        public void ClearFlag(DoorFlags flag)
        {
            // The subtraction runs only when every bit of flag is set, and then it clears just
            // those bits; a partly set multi-bit flag is left unchanged.
            if ((inner.flags & (int)flag) == (int)flag) {
                inner.flags -= (int)flag;
            }
        }

        public bool IsFlagSet(DoorFlags flag)
        {
            // True only when every bit of flag is set.
            return (inner.flags & (int)flag) == (int)flag;
        }

        /// Open door (make it visible) 
        public void Open(DungeonProcessor processor, bool makeVisible)
        {
            SetFlag(DoorFlags.DOOR_OPEN);
            Dungeon dungeon = processor.GetDungeon();

            // West and east doors mark the tiles at X-1 and X+1. North and south doors mark Y-1
            // and Y+2, so a door at (5,5) facing NORTH marks (5,4) and (5,7). Other directions
            // mark nothing, but the door is still flagged open.
            if (makeVisible) {
                switch (inner.direction) {
                    case Direction.WEST:
                    case Direction.EAST:
                        dungeon.MarkVisible(inner.pos.X + 1, inner.pos.Y, processor);
                        dungeon.MarkVisible(inner.pos.X - 1, inner.pos.Y, processor);
                        break;
                    case Direction.NORTH:
                    case Direction.SOUTH:
                        dungeon.MarkVisible(inner.pos.X, inner.pos.Y - 1, processor);
                        dungeon.MarkVisible(inner.pos.X, inner.pos.Y + 2, processor);
                        break;
                    default:
                        break;
                }
            }
        }

        public void SetSecret()
        {
            SetFlag(DoorFlags.DOOR_SECRET);
        }

        public bool IsSecret()
        {
            return IsFlagSet(DoorFlags.DOOR_SECRET);
        }

        /// Retrieve information if specified door open or closed. 
        public bool IsOpen()
        {
            return IsFlagSet(DoorFlags.DOOR_OPEN);
        }


        public Direction GetDoorWay()
        {
            return inner.direction;
        }

        public DungeonPos GetPos()
        {
            return inner.pos;
        }
    }
}
