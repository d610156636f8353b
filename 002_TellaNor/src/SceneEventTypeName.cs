/*
 * Maps string names to SceneEventType values with a three-entry table and a linear, case-sensitive
 * search.
 */
using Dugen;

namespace TellaNor
{
	public struct SceneEventTypeName {
		public SceneEventType eType;
		public string name;
		public static SceneEventTypeName scene_started = new SceneEventTypeName(SceneEventType.SCENE_INFO_STARTED, "scene_started");
		public static SceneEventTypeName scene_finished = new SceneEventTypeName(SceneEventType.SCENE_INFO_FINISHED, "scene_finished");
		public static SceneEventTypeName input_action = new SceneEventTypeName(SceneEventType.SCENE_INPUT_ACTION, "action");
		public static SceneEventTypeName[] eventNames = {
			scene_started, scene_finished, input_action
		};
		public SceneEventTypeName(SceneEventType eType, string name) {
			this.eType = eType;
			this.name = name;
		}
		/// <summary>
		/// An unknown or null string falls back to SCENE_INPUT_ACTION rather than a none value, so
		/// it is treated the same as "action".
		/// </summary>
		public static SceneEventType GetSceneEvent(string str) {
			for (int i = 0; i < eventNames.Length; ++i) {
				if (eventNames[i].name == str) {
					return eventNames[i].eType;
				}
			}
			return SceneEventType.SCENE_INPUT_ACTION;
		}
	}
}
