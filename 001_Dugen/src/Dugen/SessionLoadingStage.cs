/*
 * Stages of loading a session; FINISHED comes first, so it is the value 0 and a
 * default-initialised field reads FINISHED.
 */
using Dugen.Items;

namespace Dugen
{
	public enum SessionLoadingStage
	{
		FINISHED,
		GAME_LOADING,
		PLAYER_LOADING,
		MAP_GENERATING,
		LEVEL_LOADING,
		SCENE_LOADING,
		ITEMS_LOADING,
		SKILLS_LOADING,
	}

}
