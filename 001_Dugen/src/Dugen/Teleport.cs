/*
 * Teleport links two positions, each with an area number, and keeps them in a TeleportSaveStruct
 * together with a flags field. Save writes seven Int32 values (area1, area2, both X/Y pairs, then
 * flags), and Load reads them back in the same order.
 */
using System.Runtime.InteropServices;
using System.IO;

namespace Dugen
{
    public struct TeleportSaveStruct
    {
        public int area1;
        public int area2;

        /// <summary>
        /// MarshalAs affects only interop marshalling; Save and Load handle the two entries
        /// themselves.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public DungeonPos[] pos;

        public int flags;

        public TeleportSaveStruct(DungeonPos pos1, int area1, DungeonPos pos2, int area2)
        {
            pos = new DungeonPos[2];
            pos[0] = pos1;
            pos[1] = pos2;
            this.area1 = area1;
            this.area2 = area2;
            flags = 0;
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(area1);
            writer.Write(area2);
            writer.Write(pos[0].X);
            writer.Write(pos[0].Y);
            writer.Write(pos[1].X);
            writer.Write(pos[1].Y);
            writer.Write(flags);
        }

        static public TeleportSaveStruct Load(BinaryReader reader)
        {
            TeleportSaveStruct ts = new TeleportSaveStruct();
            // A default-constructed struct has no array, so Load allocates it before filling it.
            ts.pos = new DungeonPos[2];
            ts.area1 = reader.ReadInt32();
            ts.area2 = reader.ReadInt32();
            ts.pos[0].X = reader.ReadInt32();
            ts.pos[0].Y = reader.ReadInt32();
            ts.pos[1].X = reader.ReadInt32();
            ts.pos[1].Y = reader.ReadInt32();
            ts.flags = reader.ReadInt32();
            return ts;
        }
    }


    /// Class represents dungeon Teleport. 

    public class Teleport
    {
        TeleportSaveStruct inner;

        /// Teleport constructor. 

        public Teleport(DungeonPos pos1, int area1, DungeonPos pos2, int area2)
        {
            inner = new TeleportSaveStruct(pos1, area1, pos2, area2);
        }

        public Teleport(TeleportSaveStruct ts)
        {
            inner = ts;
        }

        public DungeonPos OtherEnd(DungeonPos opos)
        {
            // Any position other than pos[0], including one that is neither end, yields pos[0].
            if (opos.SameAs(inner.pos[0])) {
                return inner.pos[1];
            }

            return inner.pos[0];
        }

        public TeleportSaveStruct GetSaveStruct()
        {
            // The returned struct is a copy, but its pos array is the same object, so changing an
            // entry moves this teleport's end.
            return inner;
        }
    }
}
