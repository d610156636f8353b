/*
 * LadderSaveStruct stores a ladder's position and its LadderFlags bits. Save writes three Int32
 * values (X, Y and flags), and Load reads them back in that order. Ladder wraps one struct, can be
 * rebuilt from a loaded one, and hands out a copy through GetSaveStruct.
 */
using System.IO;

namespace Dugen
{
    public struct LadderSaveStruct
    {

        public DungeonPos pos;
        public int flags;

        public void Save(BinaryWriter writer)
        {
            writer.Write(pos.X);
            writer.Write(pos.Y);
            writer.Write(flags);
        }

        public static LadderSaveStruct Load(BinaryReader reader)
        {
            LadderSaveStruct ls = new LadderSaveStruct();
            ls.pos.X = reader.ReadInt32();
            ls.pos.Y = reader.ReadInt32();
            ls.flags = reader.ReadInt32();
            return ls;
        }
    }

    /// Class represents dungeon ladder. 

    public class Ladder
    {
        LadderSaveStruct inner;

        /// Ladder constructor. 

        public Ladder(int x, int y, bool visible, bool up)
        {
            // Flags start at zero, so only the requested up and visible bits end up set.
            inner.pos = new DungeonPos(x, y);
            if (up) SetFlag(LadderFlags.LADDER_UP);
            if (visible) SetFlag(LadderFlags.LADDER_VISBLE);
        }

        public void SetFlag(LadderFlags flag)
        {
            inner.flags |= (int)flag;
        }

        public void ClearFlag(LadderFlags flag)
        {
            // Clears only when every bit of flag is set; a partly set multi-bit flag stays
            // unchanged.
            if ((inner.flags & (int)flag) == (int)flag) {
                inner.flags -= (int)flag;
            }
        }

        public bool IsFlagSet(LadderFlags flag)
        {
            return (inner.flags & (int)flag) == (int)flag;
        }

        public Ladder(LadderSaveStruct ls)
        {
            inner = ls;
        }

        public LadderSaveStruct GetSaveStruct()
        {
            return inner;
        }

        public DungeonPos GetPos()
        {
            return inner.pos;
        }

        public bool IsUp()
        {
            return IsFlagSet(LadderFlags.LADDER_UP);
        }
    }
}
