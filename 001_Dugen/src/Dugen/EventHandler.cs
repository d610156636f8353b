/*
 * Describes one trigger-action rule: an event type with the cell it concerns, and an action with a
 * target cell and an optional text parameter. Clone gives a separate record that shares the same
 * rtObject. Save and Load write and read the fields in the same binary order.
 */
using System.IO;

namespace Dugen
{
    public class EventHandler
    {
        public DungeonEventType eventType = DungeonEventType.NONE;
        public DungeonPos pos;

        public DungeonAction action = DungeonAction.NONE;
        public DungeonPos actionPos;
        public string actionParam = null;

        /// <summary>
        /// This is the runtime object the event refers to. For MONSTER_KILLED it must be a Monster,
        /// because Save casts it and EventStorage matches it by reference.
        /// </summary>
        public object rtObject = null;


        public EventHandler Clone()
        {
            EventHandler eh = new EventHandler();
            eh.eventType = eventType;
            eh.pos = pos;

            eh.action = action;
            eh.actionPos = actionPos;
            eh.actionParam = actionParam;

            eh.rtObject = rtObject;

            return eh;
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write((int) eventType);
            writer.Write((int) action);

            // A monster handler stores the monster's current valid position instead of pos, so the
            // saved cell follows the monster.
            if (eventType == DungeonEventType.MONSTER_KILLED)
            {
                DungeonPos dp = ((Monster) rtObject).GetValidPos();
                writer.Write(dp.X);
                writer.Write(dp.Y);
            }
            else
            {
                writer.Write(pos.X);
                writer.Write(pos.Y);
            }

            writer.Write(actionPos.X);
            writer.Write(actionPos.Y);

            // Only dialog actions carry a parameter. BinaryWriter throws on a null string, so
            // actionParam must be set for START_DIALOG.
            if (action == DungeonAction.START_DIALOG)
            {
                writer.Write(actionParam);
            }
        }

        /// <summary>
        /// Reads the fields in the order Save wrote them. rtObject is not restored, so a loaded
        /// MONSTER_KILLED handler has only the saved position in pos.
        /// </summary>
        public static EventHandler Load(BinaryReader reader)
        {
            EventHandler eh = new EventHandler();

            eh.eventType = (DungeonEventType) reader.ReadInt32();
            eh.action = (DungeonAction) reader.ReadInt32();
            eh.pos.X = reader.ReadInt32();
            eh.pos.Y = reader.ReadInt32();
            eh.actionPos.X = reader.ReadInt32();
            eh.actionPos.Y = reader.ReadInt32();
            if (eh.action == DungeonAction.START_DIALOG)
            {
                eh.actionParam = reader.ReadString();
            }
            return eh;
        }
    }
}
