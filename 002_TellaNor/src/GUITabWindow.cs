/*
 * Provides a window with a column of four tab buttons on the left and a panel filling the rest,
 * all held in the window's own GUIProcessor. SetBounds lays out the column and the panel. Update
 * drains the processor's events: a tap or long tap on a tab selects that tab, and every tap is
 * then passed to the overridable ProcessEvent. Selecting a tab sets activeTab, and UpdateStates
 * restyles every visible tab from it. Mouse input is forwarded to the processor, and Draw renders
 * through Render.
 */
namespace TellaNor
{
	using System;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	
	public class GUITabButton : GUIImageButton
	{
		private SpriteDrawer drawer;
		
		public GUITabButton(Rectangle normal, Rectangle touched, string texture)
				: base(normal, touched, texture)
		{
		}
		
		public override void SetBounds(Rectangle newBounds)
		{
			base.SetBounds(newBounds);
			if(drawer!=null)
			{
			  // Moves the icon to 20 by 10 zoomed pixels inside the new bounds; UpdateStates later
			  // moves it to its own offset.
			  drawer.SetPosition(bounds.X+20*DrawingSettings.guiZoom, bounds.Y+10*DrawingSettings.guiZoom);
			}
		}
		
		public override void Draw(SpriteBatch sb)
		{
			base.Draw(sb);
			if(drawer!=null)
			{
				drawer.Draw(sb);
			}
		}
		
		public void SetDrawer(string texture)
		{
			// The icon is scaled by the GUI zoom and first placed at 21 by 10 zoomed pixels from
			// the button's top left.
			drawer = new SpriteDrawer(texture, DrawingSettings.guiZoom);
			drawer.SetPosition(bounds.X+21*DrawingSettings.guiZoom, bounds.Y+10*DrawingSettings.guiZoom);
		}
		
		[Obsolete("unused")]
		public void SetDrawer(SpriteDrawer bdrawer)
		{
			drawer = bdrawer;
			drawer.SetPosition(bounds.X+20, bounds.Y+10);
		}
		
		/// <summary>
		/// The offsets are added to the bounds unscaled, so callers pass values already multiplied
		/// by the zoom.
		/// </summary>
		public void MoveDrawerOffset(int x, int y)
		{
			if(drawer!=null)
			{
				drawer.SetPosition(bounds.X+x, bounds.Y+y);
			} 
		}
		
		public void SetDrawerColor(Color color)
		{
			if(drawer!=null)
			{
				drawer.SetColor(color);
			}
		}

		/// <summary>
		/// The button shows as selected only while it is pressed, and both touch handlers report
		/// the touch as handled.
		/// </summary>
		public override bool StartTouch(Point p, GUIProcessor processor)
		{
			SetSelected(true);
			return true;
		}

		public override bool FinishTouch(Point p, GUIProcessor processor)
		{
			SetSelected(false);
			return true;
		}
	}

	public class GUITabWindow : GUIElement
	{
	  /// <summary>
	  /// Holds allTabs buttons; index 0 starts as the active tab.
	  /// </summary>
	  private GUITabButton[]  tabs; 
		private GUIImageButton activeTab;
		private GUIPanelElement panel;
		protected GUIProcessor processor;
		/// <summary>
		/// Set only by SelectTab; SetActiveTab leaves it unchanged.
		/// </summary>
		protected int currentTab;
		private int allTabs = 4;
		
		public GUIProcessor GetGUIProcessor()
		{
			return processor;
		}
		
		/// <summary>
		/// The panel goes into the processor first and is disabled so it takes no input, then the
		/// four tabs follow, all cut from the same normal and touched regions of gui/base_gui. The
		/// tabs have no icon yet, so the drawer moves in the first UpdateStates do nothing.
		/// </summary>
		public GUITabWindow()
		{ 
			tabs = new GUITabButton[allTabs];   
			processor = new GUIProcessor();
			panel = new GUIPanelElement(new GUIPanel("gui/base_gui", PanelType.BUTTON));
			panel.SetColor(Color.White);
			panel.Disable();
			processor.Add(panel);
			for(int i = 0; i < allTabs; i++)
			{
				tabs[i] = new GUITabButton(new Rectangle(384, 288, 64, 63), 
					new Rectangle(448, 288, 64, 63),
					  "gui/base_gui");
				tabs[i].SetMoveable(false);
				processor.Add(tabs[i]);
			}
			activeTab = tabs[0];
			UpdateStates();
		}
		
		/// <summary>
		/// Changes only activeTab; call UpdateStates afterwards to restyle the tabs.
		/// </summary>
		public void SetActiveTab(int index)
		{
			activeTab = tabs[index];
		}
		
		/// <summary>
		/// The active tab is disabled so it cannot be tapped again, marked selected, and its icon
		/// sits at 15 zoomed pixels and is tinted wheat. Other tabs are enabled, cleared, shifted
		/// to 20 and tinted gray, but only if visible, so a tab hidden by DisableTab stays
		/// disabled.
		/// </summary>
		public void UpdateStates()
		{
			for(int i = 0; i < allTabs; i++)
			{
				if(tabs[i] == activeTab)
				{
					tabs[i].Disable();
					tabs[i].SetSelected(true);
					tabs[i].MoveDrawerOffset((int) (15*DrawingSettings.guiZoom), (int) (10*DrawingSettings.guiZoom));
					tabs[i].SetDrawerColor(Color.Wheat);
				}
				else
				{
					if(tabs[i].IsVisible())
					{
						tabs[i].Enable();
						tabs[i].SetSelected(false);
						tabs[i].MoveDrawerOffset((int) (20*DrawingSettings.guiZoom), (int) (10*DrawingSettings.guiZoom));
						tabs[i].SetDrawerColor(Color.Gray);
					}
				}
			}
		}
		
		public virtual void SelectTab(int index)
		{
			currentTab = index;
			activeTab = tabs[index];
			UpdateStates();
		}
		
		/// <summary>
		/// Example with guiZoom 2: each tab is 128 pixels square at X+2, starting at Y+10 and
		/// stepping down 152 pixels. The panel then starts at X+128 with width Width-128 and the
		/// full height.
		/// </summary>
		public override void SetBounds(Rectangle newBounds)
		{
			base.SetBounds(newBounds);
			var rect = new Rectangle();
			rect.X = newBounds.X+2;
			rect.Y = newBounds.Y+10;
			rect.Width = (int)(4f*16f*DrawingSettings.guiZoom);
			rect.Height = (int) (4f*16f*DrawingSettings.guiZoom);
			for(int i = 0; i < allTabs; i++)
			{
				tabs[i].SetBounds(rect);
				rect.Y += (int)(76*DrawingSettings.guiZoom);
			}

			panel.SetBounds(newBounds.X+rect.Width, newBounds.Y, newBounds.Width-rect.Width, newBounds.Height);
		}

		public virtual void ProcessEvent(GUIEvent evt)
		{
		}

		public virtual void Update()
		{
			GUIEvent evt = null;
			while((evt = processor.NextEvent()) != null)
			{
				switch(evt.type)
				{
					// The loop's break leaves only the tab search; ProcessEvent still receives
					// every tap, including taps on tabs.
					case GUIEventType.EVENT_TAP:
					case GUIEventType.EVENT_LONG_TAP:
						for(int i = 0; i < allTabs; i++)
						{
							if(tabs[i] == evt.source)
							{
								SelectTab(i);
								break;
							}
						}
						this.ProcessEvent(evt);
					break;
				}
			}
		}

		public void Render(SpriteBatch sb)
		{
			if(processor!=null)
			{
			  processor.Draw(sb);
			}
			for(int i = 0; i < allTabs; i++)
			{
				if(tabs[i].IsVisible())
				{
					tabs[i].Draw(sb);
				}
			}
			// Drawn last so the active tab appears on top of the others.
			activeTab.Draw(sb);
		}
		public override void Draw (SpriteBatch sb)
		{
			this.Render(sb);
		}

		public override bool ProcessMouse (int x, int y, bool pressed)
		{
			return processor.ProcessMouse(x,y,pressed);
		}
		
		/// <summary>
		/// Indexes outside 0 to 3 are ignored; the tab is both disabled and hidden, which keeps
		/// UpdateStates from enabling it again.
		/// </summary>
		public void DisableTab(int index)
		{
			if(index < 0 || index >= allTabs)
			{
				return;
			}
			var tab = tabs[index]; 
			tab.Disable();
			tab.Hide();
		}
		
		public void EnableTab(int index)
		{
			if(index < 0 || index >= allTabs)
			{
				return;
			}
			var tab = tabs[index]; 
			tab.Enable();
			tab.Show();
		}
		
		/// <summary>
		/// Unlike DisableTab and EnableTab, this does not check the index range.
		/// </summary>
		public GUITabButton GetTabButton(int index)
		{
			return tabs[index];
		}
	}
}
