/*
 * Pairs each Dugen.SceneType with a string name and looks up the scene type from that name. Each
 * scene has one static instance, and sceneNames collects them for the lookup. GetSceneType scans
 * that array in order and returns the type of the first exact match, or SCENE_ALL when the name is
 * not listed.
 */
namespace TellaNor
{
    public struct SceneName
    {
        public static SceneName main = new SceneName(
            Dugen.SceneType.SCENE_MAIN, "main");
        public static SceneName equipment = new SceneName(
            Dugen.SceneType.SCENE_EQUIPMENT, "equipment");
        public static SceneName minimap = new SceneName(
            Dugen.SceneType.SCENE_MINIMAP, "minimap");
        public static SceneName levelup = new SceneName(
            Dugen.SceneType.SCENE_LEVELUP, "levelup");
       
        public static SceneName select_skill = new SceneName(
            Dugen.SceneType.SCENE_SELECT_SKILL, "select_skill");
        public static SceneName stats = new SceneName(
           Dugen.SceneType.SCENE_STATS, "stats");
     
        public static SceneName skill_info = new SceneName(
          Dugen.SceneType.SCENE_SKILLINFO, "skill_info");
        public static SceneName select_class = new SceneName(
          Dugen.SceneType.SCENE_SELECT_CLASS, "select_class");
        public static SceneName trait_info =
            new SceneName(Dugen.SceneType.SCENE_TRAITINFO, "trait_info");

        public static SceneName game_menu =
           new SceneName(Dugen.SceneType.SCENE_GAMEMENU, "game_menu");
       
        public static SceneName select_save =
            new SceneName(Dugen.SceneType.SCENE_SELECT_SAVE, "select_save");
        public static SceneName dialog =
           new SceneName(Dugen.SceneType.SCENE_DIALOG, "dialog");
        /// <summary>
        /// The name "ending" maps to SCENE_SELECT_ENDING, so the string does not follow the enum
        /// name here.
        /// </summary>
        public static SceneName ending =
          new SceneName(Dugen.SceneType.SCENE_SELECT_ENDING, "ending");

        
        /// <summary>
        /// Static initializers run in textual order, so this array is built after the instances
        /// above and holds their values. A scene added above must also be listed here for
        /// GetSceneType to find it.
        /// </summary>
        public static SceneName[] sceneNames =
        {main, equipment, minimap, levelup, 
             select_skill, 
            stats,
                
            skill_info, 
            select_class, trait_info,
            game_menu, 
                select_save,
                dialog,
            ending};

        public Dugen.SceneType sceneType;
        public string name;
        
        public SceneName(Dugen.SceneType sceneType, string name)
        {
            this.sceneType = sceneType;
            this.name = name; 
        }
        public static Dugen.SceneType GetSceneType(string str)
        {
            for(int i=0;i< sceneNames.Length;i++)
            {
                // String == is an ordinal, case-sensitive comparison, so "Main" does not match
                // "main", and a null argument matches nothing.
                if(sceneNames[i].name == str)
                {
                    return sceneNames[i].sceneType;
                }
            }
            // SCENE_ALL is the fallback for any unknown or null name, so callers cannot tell a bad
            // name apart from a real SCENE_ALL entry.
            return Dugen.SceneType.SCENE_ALL;
        }

    }
}
