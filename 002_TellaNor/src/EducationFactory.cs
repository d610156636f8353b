/*
 * Reads tutorial steps from an Education XML file chosen by the GUI subdirectory and stores them
 * by name. Each State element becomes an EducationState with its exit trigger, next step, opening
 * dialog name and helper markers. The private constructor first gets the DialogFactory, which
 * loads all dialogs, and then runs Load. GetState then serves lookups from the cache.
 */
using Dugen;
using System.Collections.Generic;
using System.Xml.Linq;

namespace TellaNor
{
    class EducationFactory
    {
		static EducationFactory instance;
        Dictionary<string, EducationState> educationStates = new Dictionary<string, EducationState>(32);

		EducationFactory() 
		{
			DialogFactory df = DialogFactory.GetInstance();
			Load(df);
		}

		public static EducationFactory GetInstance() {
			if (instance == null) {
				instance = new EducationFactory();
			}
			return instance;
		}

		/// <summary>
		/// Returns null when no step of that name was loaded.
		/// </summary>
		public EducationState GetState(string name)
		{
			EducationState state = null;
			if (educationStates.TryGetValue(name, out state)) {
				return state;
			}

			return null;
		}

		public EducationState ParseEducationState(XElement elem, DialogFactory df)
		{
			EducationState res = new EducationState();

			string cmdStr = XMLParser.GetStringValue(elem, "exit", null);
			string exitScene = XMLParser.GetStringValue(elem, "scene", null);
			// When the event attribute is missing, the exit event is looked up from the name
			// "action".
			string exitEvent = XMLParser.GetStringValue(elem, "event", "action");
			string onlyStr = XMLParser.GetStringValue(elem, "only", null);

			res.nextState = XMLParser.GetStringValue(elem, "next", null);
			res.startDialog = XMLParser.GetStringValue(elem, "dlg", null);

			res.exitEvent = SceneEventTypeName.GetSceneEvent(exitEvent);
			res.exitAction = InputActionName.GetInputAction(cmdStr);
			res.sceneType = SceneName.GetSceneType(exitScene);
			res.lockActions = XMLParser.GetBoolValue(elem, "lock", false);
			res.sceneOnly = SceneName.GetSceneType(onlyStr);

			// Elements never returns null, so helpers is always set and is empty when the step has
			// no helper children.
			IEnumerable<XElement> helpers = elem.Elements("helper");
			if (helpers != null) {
				res.helpers = new List<HelperSprite>(4);
				foreach (var he in helpers) {
					int hx = XMLParser.GetIntValue(he, "x", 0);
					int hy = XMLParser.GetIntValue(he, "y", 0);
					string hn = XMLParser.GetStringValue(he, "name", null);
					// One helper without a name makes the whole step return null, so Load skips
					// that step.
					if (hn == null) {
						return null;
					}
					var hs = new HelperSprite(hx, hy, hn);
					res.helpers.Add(hs);
				} //foreach
			} //helpers != null
			
			return res;
		}

		public void Load(DialogFactory df)
		{
			string path = "Content/data/" + DrawingSettings.guiSubDir + "Education.xml";
			XDocument doc = XMLParser.OpenXML(path);
			IEnumerable<XElement> states = doc.Descendants("State");
			foreach (var se in states) {
				EducationState state = ParseEducationState(se, df);
				if (state != null) {
					// The name is read only after parsing, so an unnamed step is still parsed but
					// then dropped; a duplicate name makes Add throw.
					string name = XMLParser.GetStringValue(se, "name", null);
					if (name != null) {
						educationStates.Add(name, state);
					}

				}
			}
		}

    }
}
