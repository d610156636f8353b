/*
 * Maps the lowercase text names of dungeon actions to DungeonAction values. Each static field
 * pairs one enum value with its name, the actionNames array lists those pairs, and GetAction scans
 * that array to turn a name into an action.
 */
namespace Dugen
{
    public struct DungeonActionName
    {
        public DungeonAction type;
        public string name;
        public DungeonActionName(DungeonAction type, string name)
        {
            this.type = type;
            this.name = name;
        }


        public static DungeonActionName open_door = new DungeonActionName(DungeonAction.OPEN_DOOR, "open_door");
        public static DungeonActionName unlock_door = new DungeonActionName(DungeonAction.UNLOCK_DOOR, "unlock_door");
        public static DungeonActionName start_dialog = new DungeonActionName(DungeonAction.START_DIALOG, "start_dialog");
        public static DungeonActionName set_helper = new DungeonActionName(DungeonAction.SET_HELPER, "set_helper");
        public static DungeonActionName remove_monster = new DungeonActionName(DungeonAction.REMOVE_MONSTER, "remove_monster");
        public static DungeonActionName light_object = new DungeonActionName(DungeonAction.LIGHT_OBJECT, "light_object");
        public static DungeonActionName set_quest_flag = new DungeonActionName(DungeonAction.SET_QUEST_FLAG, "set_quest_flag");
        public static DungeonActionName start_scene = new DungeonActionName(DungeonAction.START_SCENE, "start_scene");
        public static DungeonActionName start_credits = new DungeonActionName(DungeonAction.START_CREDITS, "start_credits");


        /// <summary>
        /// Does a linear, case-sensitive match against actionNames. A name not in the table,
        /// including null, yields DungeonAction.NONE instead of an error.
        /// </summary>
        public static DungeonAction GetAction(string str)
        {
            for (int i = 0; i < actionNames.Length; i++)
                if (actionNames[i].name == str)
                    return actionNames[i].type;

            return DungeonAction.NONE;
        }

        /// <summary>
        /// Static initializers run in text order, so this array must stay below the fields it
        /// lists; moved above them, it would hold default entries with null names. The entries are
        /// value copies of the struct fields, so reassigning a field later does not change the
        /// table.
        /// </summary>
        public static DungeonActionName[] actionNames = new DungeonActionName[]
        {
            open_door,
            unlock_door,
            start_dialog,
            set_helper,
            remove_monster,
            light_object,
            set_quest_flag,
            start_scene,
            start_credits
        };
    }
}
