/*
 * NeighbourStruct records one neighbouring room: its id, the Room reference, and connected and
 * direct flags.
 */
namespace Dugen
{
    /// Structure which describe single neigbour of the room. Used in DungeonLayout. 

    public struct NeighbourStruct
    {
        public int id;
        public Room room;
        public bool connected;
        public bool direct;

        /// default constructor 

        public NeighbourStruct(int id)
        {
            // The id-only form starts unconnected with no room and sets direct true; the other
            // form sets direct false.
            connected = false;
            room = null;
            this.id = id;
            direct = true;
        }

        /// second constructor 

        public NeighbourStruct(int id, Room room, bool connected)
        {
            this.connected = connected;
            this.room = room;
            this.id = id;
            direct = false;
        }

        /// <summary>
        /// These setters change only this value; calling them on a copy, such as a list element
        /// read by index, leaves the stored neighbour unchanged.
        /// </summary>
        public void SetRoom(Room room)
        {
            this.room = room;
        }

        public void SetConnected(bool connected)
        {
            this.connected = connected;
        }
    }
}
