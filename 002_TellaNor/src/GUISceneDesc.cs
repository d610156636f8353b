/*
 * Builds a live GUIProcessor from a list of element descriptors and keeps named layout states next
 * to them. Construct copies each descriptor's settings onto the element that descriptor builds.
 * GUIState pairs element ids with bounds under a name, and GetState looks these up by name.
 */
namespace TellaNor
{
	using Microsoft.Xna.Framework;
	using System.Collections.Generic;
	
	public struct GUIElementState
	{
		public int id;
		public Rectangle bounds;
		
		public GUIElementState(int id, Rectangle bounds)
		{
			this.id = id;
			this.bounds = bounds;
		}
	}
	
	public class GUIState
	{
		public string name;
		public List<GUIElementState> elements = new List<GUIElementState>(8);
	}
	
	public class GUISceneDesc
	{
		private List<GUISceneDescElement> elements = new List<GUISceneDescElement>(8);
		private List<GUIState> states = new List<GUIState>(4);
		
		public void Add(GUISceneDescElement elem)
		{
			elements.Add(elem);
		}
		
		public GUIProcessor Construct()
		{
			GUIProcessor pr = new GUIProcessor(this);
			foreach(GUISceneDescElement elem in elements)
			{
				// A descriptor whose Construct returns null is skipped, and no element is added
				// for it.
				var gel = elem.Construct();
				if(gel!=null)
				{
					gel.guiType = elem.GetElementType();
					gel.SetBounds(elem.bounds);
					gel.Enable(elem.enabled);
					gel.Show(elem.visible);
					gel.SetGuiId(elem.id);
					gel.SetName(elem.name);
					pr.Add(gel);
				}
			}
			// Runs once, after every element has been added, so the id map covers all of them.
			pr.BuildIdMap();
			return pr;
		}
		
		public void AddState(GUIState state)
		{
			states.Add(state);
		}
		
		/// <summary>
		/// Linear search that returns the first state with a matching name, so the earliest added
		/// wins when names repeat; returns null when nothing matches.
		/// </summary>
		public GUIState GetState(string name)
		{
			int count = states.Count;
			for(int i = 0; i < count; i++)
			{
				if(states[i].name == name)
				{
					return states[i];
				}
			}
			return null;
		}
	}
}
