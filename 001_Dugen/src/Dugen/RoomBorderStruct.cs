/*
 * Value type pairing a position and a direction with an integer id, all set by its constructor.
 */
namespace Dugen
{
    public struct RoomBorderStruct
    {
        public DungeonPos pos;
        public Direction dir;
        public int id;

        public RoomBorderStruct(DungeonPos pos, Direction dir, int id)
        {
            this.pos = pos;
            this.dir = dir;
            this.id = id;
        }
    }
}
