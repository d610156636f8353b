/*
 * Reads every Story element of the bundled credits XML once, when the shared instance is first
 * requested, into a dictionary keyed by name; GetStory then looks sequences up, returning null for
 * unknown names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Dugen;

namespace TellaNor
{
	public class StoryFactory
	{
		static StoryFactory instance;
		Dictionary<string, StoryData> storiesDict = new Dictionary<string, StoryData> (4);

		StoryFactory ()
		{
			Load ();
		}

		public static StoryFactory GetInstance()
		{
			if (instance == null)
			{
				// Created lazily on first call, so the file is read then and never again.
				instance = new StoryFactory();
			}
			return instance;
		}

		StoryData LoadCreditsData (XElement def)
		{
			string name = XMLParser.GetStringValue (def, "name");
			if (name == null)
			{
				return null;
			}

			string textAlign = XMLParser.GetStringValue (def, "align", "center");
			TextAlignment al = TextAlignmentName.GetAlignment (textAlign);

			bool reset = XMLParser.GetBoolValue (def, "reset", false);

			int fps = XMLParser.GetIntValue (def, "fps", 2);
            
            IEnumerable<XElement> elements = def.Elements ("phrase");
			int count = elements.Count ();
			// Load skips a story that has no name or no phrase elements.
			if (count == 0)
			{
				return null;
			}

			CreditsPhrase[] phrases = new CreditsPhrase[count];
			int index = 0;

			foreach (XElement el in elements)
			{
				if (index >= count)
				{
					break;
				}

				phrases [index].pad = XMLParser.GetIntValue (el, "pad", 0);
				phrases [index].header = XMLParser.GetBoolValue (el, "head", false);
				phrases [index].text = XMLParser.GetStringValue (el, "text");

				// A phrase without text is overwritten by the next one; with three phrases and the
				// second textless, slots 0 and 1 are filled and the array is trimmed to them.
				if (phrases[index].text != null)
					index++;
			}

			Array.Resize (ref phrases, index);

			return new StoryData (phrases, name, al, reset, fps);
		}

		void Load()
		{
            var storyDoc = XMLParser.OpenXML("Content/data/Credits.xml");

            IEnumerable<XElement> storyEls = storyDoc.Descendants("Story");

            StoryData data;

			foreach (XElement el in storyEls)
			{
				data = LoadCreditsData (el);
				if (data != null)
				{
					// Add throws on a duplicate name, so story names must be unique.
					storiesDict.Add(data.GetName(), data);
				}
			}
		}

		public StoryData GetStory (string name)
		{
			StoryData result = null;
			if (storiesDict.TryGetValue (name, out result) == false)
			{
				return null;
			}

			return result;
		}
	}
}
