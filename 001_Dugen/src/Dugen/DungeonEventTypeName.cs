/*
 * Translates event type names such as door_opened into DungeonEventType values through a fixed
 * table of name/value pairs that GetEventType searches linearly; unknown or null names give
 * DungeonEventType.NONE.
 */
namespace Dugen
{
    public struct DungeonEventTypeName
    {
        public DungeonEventType type;
        public string name;
        public DungeonEventTypeName(DungeonEventType type, string name)
        {
            this.type = type;
            this.name = name;
        }


        public static DungeonEventTypeName door_opened = new DungeonEventTypeName(DungeonEventType.DOOR_OPENED, "door_opened");
        public static DungeonEventTypeName item_taken = new DungeonEventTypeName(DungeonEventType.ITEM_TAKEN, "item_taken");
        /// <summary>
        /// The text name is player_at_pos, shorter than the enum member, so lookups must use this
        /// spelling.
        /// </summary>
        public static DungeonEventTypeName player_at_pos = new DungeonEventTypeName(DungeonEventType.PLAYER_AT_POSITION, "player_at_pos");
        public static DungeonEventTypeName monster_killed = new DungeonEventTypeName(DungeonEventType.MONSTER_KILLED, "monster_killed");

        public static DungeonEventType GetEventType(string str)
        {
            for (int i = 0; i < typeNames.Length; i++)
                if (typeNames[i].name == str)
                    return typeNames[i].type;

            return DungeonEventType.NONE;
        }

        /// <summary>
        /// Declared after the fields so static initialization has already filled them. The entries
        /// are copies of those struct fields.
        /// </summary>
        public static DungeonEventTypeName[] typeNames = new DungeonEventTypeName[]
        {
            door_opened,
            item_taken,
            player_at_pos,
            monster_killed
        };
    }
}
