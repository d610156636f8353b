/*
 * Plain data holders with no behaviour. EducationState names the scene, event and input action
 * that end it, names the next state by string, and carries a list of HelperSprite entries, each a
 * sprite name placed at x, y.
 */
using Dugen;

namespace TellaNor
{
	public struct HelperSprite {
		public string spriteName;
		public int x, y;
		public HelperSprite(int x, int y, string spriteName) {
			this.x = x;
			this.y = y;
			this.spriteName = spriteName;
		}
	}

	public class EducationState {
		public SceneEventType exitEvent;
		public SceneType sceneType;
		public InputAction exitAction;
		public string nextState;
		public string startDialog;
		public bool lockActions;
		public SceneType sceneOnly;
		public System.Collections.Generic.List<HelperSprite> helpers;
	}
}
