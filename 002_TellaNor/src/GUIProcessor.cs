/*
 * Manages a screen's GUI elements: it draws and updates them, sends mouse input to the element
 * under the pointer, and moves them between named layouts from a scene description. Mouse calls
 * turn a press and release into StartTouch, FinishTouch, Tap or LongTap, and events go into a
 * small queue that callers drain with NextEvent. Layout changes go through idMap, which maps
 * element ids to elements, so BuildIdMap must run after the elements are added and before SetState
 * or any Animate call. While an animation runs, input and events are dropped, and one further
 * animation request can wait its turn. The descriptor classes below each build the element that
 * matches them, and two lookup structs turn alignment names into enum values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	public class GUIProcessor
	{
		/// <summary>
		/// Kept in list order, which decides both draw order and which overlapping element a hit
		/// test finds first.
		/// </summary>
		List<GUIElement> elements;
		/// <summary>
		/// Slot id-1 holds the element with that id; filled by BuildIdMap and read directly by
		/// SetState, PrepareAnimation and UpdateAnimation.
		/// </summary>
		GUIElement[] idMap = null;
		/// <summary>
		/// Element that took part in the last pointer interaction; FindElement tries it first, and
		/// it gets FinishTouch when the pointer leaves it while pressed.
		/// </summary>
		GUIElement previous;
		/// <summary>
		/// Counts ProcessMouse calls; the gap between a press and a later call measures tap length
		/// in calls, not in time.
		/// </summary>
		int tick;
		int previousTick;
		/// <summary>
		/// Holds at most 10 events; further events are discarded rather than replacing older ones.
		/// </summary>
		Queue<GUIEvent> eventQueue;
		bool previousPressed;
		/// <summary>
		/// One interpolator per entry of the target state's element list, in the same order,
		/// rebuilt by each PrepareAnimation.
		/// </summary>
		FloatRectangle[] elementsState = null;
		GUISceneDesc scene = null;
		/// <summary>
		/// State most recently set or targeted; PrepareAnimation skips a request whose target
		/// equals it, and the two-argument Animate starts from it.
		/// </summary>
		GUIState lastState = null;
		/// <summary>
		/// nextStart, nextFinish and nextFrames hold one pending animation; a newer request
		/// overwrites an older one that hasn't started.
		/// </summary>
		GUIState nextStart = null;
		GUIState nextFinish = null;
		int nextFrames = 10;

		bool animationInProgress = false;
		int elapsedMs;
		int maxElapsedMs;

		public GUIProcessor ()
		{
			elements = new List<GUIElement> ();
			eventQueue = new Queue<GUIEvent> ();
			tick = 0;
			previousTick = 0;
			previous = null;
			scene = null;
		}

		/// <summary>
		/// Returns the bounds that the named state gives element id, or an empty rectangle when the
		/// state, its element list or the id is missing; needs a scene to be set.
		/// </summary>
		public Rectangle GetBounds(string stateName, int id)
		{
			GUIState state = scene.GetState(stateName);
			if ((state == null)||(state.elements == null)) return new Rectangle(0, 0, 0, 0);
			foreach (GUIElementState el in state.elements) {
				if (el.id == id) return el.bounds;
			}
			return new Rectangle(0, 0, 0, 0);
		}

		public void ReloadResources()
		{
			if (elements == null) return;
			foreach (GUIElement el in elements) {
				el.ReloadResources ();
			}
		}

		/// <summary>
		/// Compares by reference; if the name is not found and GetState yields null, this is true
		/// whenever no state has been recorded.
		/// </summary>
		public bool IsLastState(string str)
		{
			GUIState state = scene.GetState(str);
			return (lastState == state);
		}

		public GUIProcessor (GUISceneDesc sceneDesc)
		{
			elements = new List<GUIElement> ();
			eventQueue = new Queue<GUIEvent> ();
			tick = 0;
			previousTick = 0;
			previous = null;
			scene = sceneDesc;
		}

		/// <summary>
		/// Snaps every element to the start layout, then builds interpolators from those bounds to
		/// the finish bounds, so the motion always begins from start even if the elements were
		/// elsewhere. Elements that appear in finish but not in start move from wherever they
		/// already were.
		/// </summary>
		void PrepareAnimation(GUIState start, GUIState finish, int frames)
		{
			// Requesting the state already targeted does nothing, so repeated calls from the
			// update loop don't restart the motion.
			if (lastState == finish) return;
			lastState = finish;
			elapsedMs = 0;
			// Total run time in ms; UpdateAnimation stops or chains the next animation once
			// elapsedMs reaches it.
			maxElapsedMs = frames * DrawingSettings.msPerFrame;
			SetState (start);
			int cnt = finish.elements.Count;
			elementsState = new FloatRectangle[cnt];
			float time = DrawingSettings.msPerFrameFloat * frames;

			for (int a = 0; a < cnt; a ++) {
				// find real GUIElement
				int id = finish.elements[a].id;
				// Uses the id map first and falls back to a linear search; entries for unknown ids
				// stay empty in elementsState.
				GUIElement current = (idMap[id-1] != null)?idMap[id-1]:GetElementById (id);
				if (current != null) {
					// FloatRectangle instance 
					elementsState[a] = new FloatRectangle(current.GetBounds(), finish.elements[a].bounds, time, id);
				}
			}

			animationInProgress = true;
		}

		/// <summary>
		/// While another animation runs, the request is only stored; UpdateAnimation starts it when
		/// the current one ends.
		/// </summary>
		public void Animate(GUIState start, GUIState finish, int frames)
		{
			// save the animation for future use
			if (animationInProgress) {
				nextStart = start;
				nextFinish = finish;
				nextFrames = frames;
				return;
			}

			PrepareAnimation (start, finish, frames);
		}

		/// <summary>
		/// Continues from lastState. While animating, lastState already equals the running target,
		/// so the stored request starts where the current motion ends. Does nothing until some
		/// state has been set or targeted.
		/// </summary>
		public void Animate(GUIState finish, int frames)
		{
			// save the animation for future use
			if (animationInProgress) {
				nextStart = lastState;
				nextFinish = finish;
				nextFrames = frames;
				return;
			}
			if (lastState == null) return;
			PrepareAnimation (lastState, finish, frames);
		}

		public bool AnimationInProgress()
		{
			return animationInProgress;
		}

		public void Animate(string start, string finish, int frames)
		{
			if (scene == null) return;
			GUIState startState = scene.GetState(start);
			GUIState finishState = scene.GetState(finish);

			if (startState == null) return;
			if (finishState == null) return;

			Animate (startState, finishState, frames);
		}

		public void Animate(string finish, int frames)
		{
			if (scene == null) return;
			GUIState finishState = scene.GetState(finish);

			if (finishState == null) return;

			Animate (finishState, frames);
		}

		/// <summary>
		/// Stops motion where it is, leaving elements at their current intermediate bounds, and
		/// clears lastState so the next request to any state is not skipped.
		/// </summary>
		public void ResetAnimation()
		{
			animationInProgress = false;
			lastState = null;
			nextStart = null;
			nextFinish = null;
			elapsedMs = 0;
			maxElapsedMs = 0;
		}

		// set lastState to null
		public void AnimateResetting(string start, string finish, int frames)
		{
			if (scene == null) return;
			lastState = null;
			GUIState startState = scene.GetState(start);
			GUIState finishState = scene.GetState(finish);

			if (startState == null) return;
			if (finishState == null) return;

			Animate (startState, finishState, frames);
		}

		/// <summary>
		/// Events raised during an animation are dropped so elements in motion can't trigger
		/// actions.
		/// </summary>
		public void AddEvent (GUIEvent guiEvent)
		{
			if (animationInProgress) return;
			if (eventQueue.Count < 10) 
				eventQueue.Enqueue (guiEvent);
		}

		public void AddEvent (GUIEventType eventType, GUIElement element)
		{
			if (animationInProgress) return;
			GUIEvent ev = new GUIEvent (eventType, element);
			if (ev != null) AddEvent (ev);
		}

		public GUIEvent NextEvent ()
		{
			if (eventQueue.Count > 0) {
				return eventQueue.Dequeue ();
			}
			return null;
		}

		/// <summary>
		/// Drops queued events but keeps press tracking; ClearAll also forgets the pressed element,
		/// so a later release won't reach it.
		/// </summary>
		public void Clear()
		{
			eventQueue.Clear ();
		}

		public void ClearAll()
		{
			previous = null;
			previousPressed = false;
			eventQueue.Clear ();
		}

		public void Add (GUIElement element)
		{
			elements.Add (element);
		}

		public void Remove (GUIElement element)
		{
			elements.Remove (element);
		}

		public GUIElement GetElementByName (string name)
		{
			foreach (GUIElement element in elements) {
				if (element.GetName () == name)
					return element;
			}
			return null;
		}

		public GUIElement GetElementById (int id)
		{
			foreach (GUIElement element in elements) {
				if (element.GetGuiId () == id)
					return element;
			}
			return null;
		}

		/// <summary>
		/// The remembered element wins over others so a press keeps its target even where elements
		/// overlap; otherwise the first enabled, hit element in list order is chosen.
		/// </summary>
		public GUIElement FindElement (int x, int y)
		{
			if (previous != null && previous.IsEnabled() && previous.Hit(x, y)) return previous;
			foreach (GUIElement element in elements) {
				if (element.Hit (x, y) && element.IsEnabled())
					return element;
			}
			return null;
		}

		public void ResetInput()
		{
			previousPressed = false;
			previous = null;
		}

		/// <summary>
		/// Meant to be called once per frame with the pointer state. Returns true when an element
		/// handled the input or a press is still being tracked. If the element's own ProcessMouse
		/// returns true, the touch tracking below is skipped for that call.
		/// </summary>
		public bool ProcessMouse (int x, int y, bool pressed)
		{
			tick++;

			if (animationInProgress) {
				return false;
			}

			GUIElement current = FindElement (x, y);

			if (current != null) {
				if (current.ProcessMouse (x, y, pressed)) return true;
			}

			// Nothing pressed now or on the last call means there is no touch to track.
			if (!pressed && !previousPressed) return false;
			// handle release outside of element
			if (previous != current && previous != null) { 
				if (previousPressed) {
					previous.FinishTouch (new Point (x, y), this);
				}
				previousPressed = false;
			}
			// current is null
			if (current == null) {
				previous = null;
				return false;
			}
			// findElement has returned non-null element 
			previous = current;
			// Example: press at tick 100 and release at tick 110 gives range 10, so Tap fires.
			// Holding until tick 121 gives range 21, and the hold branch fires LongTap while still
			// pressed.
			if (pressed && !previousPressed) {
				previousPressed = pressed;
				previousTick = tick;
				return current.StartTouch (new Point (x, y), this);
			} else if (!pressed && previousPressed) {
				previousPressed = false;
				current.FinishTouch (new Point (x, y), this);
				int range = tick - previousTick;
				previousTick = tick;
				// A release at exactly range 20 also counts as a long tap here, because the hold
				// branch only fires at ranges above 20.
				if (range < 20) // element has been pressed 
					return current.Tap (new Point (x, y), this);
				else // long tap
					return current.LongTap (new Point (x, y), this);
			} else if (pressed && previousPressed) {
				int range = tick - previousTick;
				if (range > 20) { 
					// Clearing previousPressed means the next pressed call goes through StartTouch
					// again with a new previousTick, so a long hold repeats LongTap about every 21
					// calls.
					previousPressed = false;
					current.FinishTouch (new Point (x, y), this);
					return current.LongTap (new Point (x, y), this);
				}
			}
			previousPressed = pressed;
			return true;
		}

		/// <summary>
		/// Advances each interpolator by the frame time, clipped so that the steps add up to
		/// exactly maxElapsedMs. Example: max 100, elapsed 90, frame 20 gives elapsed 110, so add
		/// becomes 20 - 10 = 10.
		/// </summary>
		public void UpdateAnimation (GameTime gm)
		{
			if (!animationInProgress) return;
			int add = gm.ElapsedGameTime.Milliseconds;
			elapsedMs += add;
			if (elapsedMs > maxElapsedMs) add -= elapsedMs - maxElapsedMs;
			if (add > 0) {
				int cnt = elementsState.Length;
				GUIElement current;
				for (int a = 0; a < cnt; a ++) {
					// Ids of 0 or below have no map slot and are skipped.
					current = (elementsState[a].id > 0)?idMap[elementsState[a].id - 1]:null;
					if (current != null) {
						current.SetBounds(elementsState[a].MakeStep(add));
					}
				}
			}
			if (elapsedMs >= maxElapsedMs) {
				if (nextStart == null) {
					animationInProgress = false;
				} else {
					// Starts the stored animation right away, then clears it so it runs only once;
					// nextFrames keeps its last value.
					PrepareAnimation(nextStart, nextFinish, nextFrames);
					nextStart = null;
					nextFinish = null;
				}
			}
		}

		public void UpdateElements (GameTime gm)
		{
			int mils = gm.ElapsedGameTime.Milliseconds;
 			foreach (GUIElement element in elements) {
				element.Update (mils);
			}
		}

		/// <summary>
		/// Elements update before the animation step, so bounds set by the animation are the ones
		/// drawn this frame.
		/// </summary>
		public void Update (GameTime gm)
		{
			UpdateElements (gm);
			UpdateAnimation (gm);
		}

		public void Draw (SpriteBatch sb)
		{
			foreach (GUIElement element in elements) {
				if (element.IsVisible ())
					element.Draw (sb);
			}
		}

		/// <summary>
		/// Sizes the map by the element count and fills it by id, so ids are expected to run from 1
		/// to Count. Example: three elements with ids 2, 3 and 1 give the map [id 1, id 2, id 3]
		/// whatever their list order.
		/// </summary>
		public void BuildIdMap()
		{
			int all = elements.Count;
			if (all == 0) {
				idMap = null;
				return;
			}
			idMap = new GUIElement[all];
			for (int a = 0; a < all; a ++){
				idMap[a] = GetElementById (a + 1);
			}
		}

		/// <summary>
		/// Applies a layout at once with no animation; entries with id -1 belong to no element and
		/// are skipped.
		/// </summary>
		public void SetState(GUIState state)
		{
			foreach (GUIElementState element in state.elements) {
				if (element.id != -1) {
					GUIElement current = (idMap[element.id - 1] != null)?idMap[element.id - 1]:GetElementById (element.id);
					if ( current != null) {
						current.SetBounds (element.bounds);
					}
				}
			}
		}

		/// <summary>
		/// Also resets timing and records the state as lastState, even when the name is not found;
		/// animationInProgress is left as it is.
		/// </summary>
		public void SetState(string stateName)
		{
			GUIState state = scene.GetState (stateName);
			if (state != null) SetState (state);
			elapsedMs = 0;
			maxElapsedMs = 0;
			lastState = state;
		}

		public void UpdateStringLocale(Dugen.Localisation locale)
		{
			foreach (GUIElement el in elements) {
				el.UpdateLocale (locale);
			}
		}
	}

	/// <summary>
	/// Data read from a scene description. Each subclass reports its element type, and Construct
	/// builds the matching element by passing the descriptor itself. The base version builds a
	/// plain GUIElement.
	/// </summary>
	public class GUISceneDescElement 
	{
		public int id;
		public Rectangle bounds;
		public bool enabled;
		public bool visible;
		public string name;

		public virtual GUIElementType GetElementType() {return GUIElementType.GUI_NONE;}
		public virtual GUIElement Construct() {return new GUIElement (false, false);}
	}

	public class GUIImageButtonDesc : GUISceneDescElement
	{
		public string imageName; // only name in the Texture store
		public Rectangle imageSource; // coordinates in Texture
		public override GUIElementType GetElementType() {return GUIElementType.GUI_IMAGE_BUTTON;}
		public override GUIElement Construct() {return new GUIImageButton (this);}
	}

	public class GUIPotionRibbonDesc : GUISceneDescElement
	{
		public override GUIElementType GetElementType() {return GUIElementType.GUI_POTION_RIBBON;}
		public override GUIElement Construct() {return new PotionRibbon (this);}
	}

	public class GUICheckBoxDesc : GUISceneDescElement
	{
		public string imageName; // only name in the Texture store
		public Rectangle checkedSource; // coordinates in Texture
		public Rectangle uncheckedSource;
		public string text;
		public Color color;
		public bool noText;
		public override GUIElementType GetElementType() {return GUIElementType.GUI_IMAGE_BUTTON;}
		public override GUIElement Construct() {return new GUICheckBox(this);}
	}

	public class GUISliderDesc : GUISceneDescElement
	{
		public Color color;
		public int value;

		public override GUIElementType GetElementType() {return GUIElementType.GUI_SLIDER;}
		public override GUIElement Construct() {return new GUISlider (this);}
	}

	public class GUIStaticImageDesc : GUISceneDescElement
	{
		public string imageName; // only name in the Texture store
		public Rectangle imageSource; // coordinates in Texture
		public Color color;		
		public override GUIElementType GetElementType() {return GUIElementType.GUI_STATIC_IMAGE;}
		public override GUIElement Construct() {return new GUIStaticImage (this);}
	}

	public class GUISkillButtonDesc : GUISceneDescElement
	{
		public string imageName; // only name in the Texture store
		public Rectangle imageSource; // coordinates in Texture
		public override GUIElementType GetElementType() {return GUIElementType.GUI_SKILL_BUTTON;}
		public override GUIElement Construct() {return new SkillButton (this);}
	}

	public class GUIWeaponButtonDesc : GUISceneDescElement
	{
		public string imageName; // only name in the Texture store
		public Rectangle imageSource; // coordinates in Texture
		public override GUIElementType GetElementType() {return GUIElementType.GUI_WEAPON_BUTTON;}
		public override GUIElement Construct() {return new WeaponButton (this);}
	}

	public class GUIPotionButtonDesc : GUISceneDescElement
	{
		public override GUIElementType GetElementType() {return GUIElementType.GUI_POTION_BUTTON;}
		public override GUIElement Construct() {return new PotionButton (this);}
	}

	public class GUIDrinkButtonDesc : GUISceneDescElement
	{
		public string imageName; // only name in the Texture store
		public Rectangle imageSource; // coordinates in Texture
		public override GUIElementType GetElementType() {return GUIElementType.GUI_DRINK_BUTTON;}
		public override GUIElement Construct() {return new DrinkButton (this);}
	}

	public class GUITakeButtonDesc : GUISceneDescElement
	{
		public override GUIElementType GetElementType() {return GUIElementType.GUI_TAKE_BUTTON;}
		public override GUIElement Construct() {return new ItemTakeButton (this);}
	}

	public class GUISaveSlotDesc : GUISceneDescElement
	{
		public override GUIElementType GetElementType() {return GUIElementType.GUI_SAVE_SLOT;}
		public override GUIElement Construct() {return new GUISaveSlot (this);}
		/// <summary>
		/// Defaults to true, so save slots show details unless the description turns them off.
		/// </summary>
		public bool showSaveDetails = true;
	}

	public class GUIPlayerFaceDesc : GUISceneDescElement
	{
		public override GUIElementType GetElementType() {return GUIElementType.GUI_PLAYER_FACE;}
		public override GUIElement Construct() {return new PlayerFace (this);}
	}

	public class GUIStatusDrawerDesc : GUISceneDescElement
	{
		public override GUIElementType GetElementType() {return GUIElementType.GUI_STATUS_DRAWER;}
		public override GUIElement Construct() {return new StatusDrawer (this);}
	}

	public class GUIItemStatsDesc : GUISceneDescElement
	{
		public override GUIElementType GetElementType() {return GUIElementType.GUI_ITEM_STATS;}
		public override GUIElement Construct() {return new GUIItemStats (this);}
	}

	public class GUISpriteDrawerDesc : GUISceneDescElement
	{
		public string spriteName;
		public Color color;

		public override GUIElementType GetElementType() {return GUIElementType.GUI_SPRITE;}
		public override GUIElement Construct() {return new GUISpriteImage (this);}
	}

	/// <summary>
	/// Maps the names "left", "right" and "center" to horizontal alignments.
	/// </summary>
	public struct TextAlignmentName
	{
		public TextAlignment type;
		public string name;

		public TextAlignmentName(TextAlignment type, string name)
		{
			this.type = type;
			this.name = name;
		}

		static public TextAlignmentName left = new TextAlignmentName (TextAlignment.TEXT_LEFT, "left");
		static public TextAlignmentName right = new TextAlignmentName (TextAlignment.TEXT_RIGHT, "right");
		static public TextAlignmentName center = new TextAlignmentName (TextAlignment.TEXT_CENTER, "center");

		static public TextAlignmentName[] alignmentNames = new TextAlignmentName[] {left, right, center};

		/// <summary>
		/// Exact, case-sensitive match; an unknown or null name gives TEXT_CENTER.
		/// </summary>
		public static TextAlignment GetAlignment(string str)
		{
			for (int a = 0; a < alignmentNames.Length; a ++) {
				if (alignmentNames [a].name == str)
					return alignmentNames [a].type;
			}
			return TextAlignment.TEXT_CENTER;
		}
	}

	public struct TextVAlignmentName
	{
		public VerticalAlignment type;
		public string name;

		public TextVAlignmentName(VerticalAlignment type, string name)
		{
			this.type = type;
			this.name = name;
		}

		static public TextVAlignmentName top = new TextVAlignmentName (VerticalAlignment.TEXT_TOP, "top");
		static public TextVAlignmentName bottom = new TextVAlignmentName (VerticalAlignment.TEXT_BOTTOM, "bottom");
		static public TextVAlignmentName center = new TextVAlignmentName (VerticalAlignment.TEXT_CENTER, "center");

		static public TextVAlignmentName[] alignmentNames = new TextVAlignmentName[] {top, bottom, center};

		/// <summary>
		/// Exact, case-sensitive match; an unknown or null name falls back to TEXT_TOP, unlike the
		/// horizontal lookup.
		/// </summary>
		public static VerticalAlignment GetAlignment(string str)
		{
			for (int a = 0; a < alignmentNames.Length; a ++) {
				if (alignmentNames [a].name == str)
					return alignmentNames [a].type;
			}
			return VerticalAlignment.TEXT_TOP;
		}
	}

	public class GUILabelDesc : GUISceneDescElement
	{
		public string text;
		public Color color;
		public string font;
		public TextAlignment halignment;
		public VerticalAlignment valignment;

		public override GUIElementType GetElementType() {return GUIElementType.GUI_LABEL;}
		public override GUIElement Construct() {return new GUILabel (this);}
	}

	/// <summary>
	/// A panel uses the WINDOW type and white tint unless the description sets them.
	/// </summary>
	public class GUIPanelDesc : GUISceneDescElement
	{
		public string texture;
		public PanelType panelType = PanelType.WINDOW;
		public Color color = Color.White;

		public override GUIElementType GetElementType() {return GUIElementType.GUI_PANEL;}
		public override GUIElement Construct() {return new GUIPanelElement (this);}
	}

	public class GUIImagePanelDesc : GUISceneDescElement
	{
		public string texture;
		public string imageName;
		public Rectangle imageSource;
		public PanelType panelType = PanelType.WINDOW;
		public Color color = Color.White;

		public override GUIElementType GetElementType() {return GUIElementType.GUI_IMAGE_PANEL;}
		public override GUIElement Construct() {return new GUIImagePanelElement (this);}
	}

	public class GUIEquipmentDrawerDesc : GUISceneDescElement
	{
		public override GUIElementType GetElementType() {return GUIElementType.GUI_EQUIPMENT_DRAWER;}
		/// <summary>
		/// The drawer's second argument is 2 in the desktop build and 1 otherwise.
		/// </summary>
		public override GUIElement Construct() {return new GUIEquipmentDrawer (this, (DrawingSettings.desktopVersion)?2:1);}
	}

	public class GUITraitInfoDesc : GUISceneDescElement
	{
		public override GUIElementType GetElementType() {return GUIElementType.GUI_TRAIT_INFO;}
		public override GUIElement Construct() {return new GUITraitInfo (this);}
	}

	public class GUITraitButtonDesc : GUISceneDescElement
	{
		public string imageName; // only name in the Texture store
		public Rectangle imageSource; // coordinates in Texture
		public string traitSprite;
		public override GUIElementType GetElementType() {return GUIElementType.GUI_TRAIT_BUTTON;}
		public override GUIElement Construct() {return new GUITraitButton (this);}
	}

	public class GUIFlatButtonDesc : GUISceneDescElement
	{
		public string imageName; // only name in the Texture store
		public Rectangle imageSource; // coordinates in Texture
		public string label;
		public Color color;
		public Color textColor;
		public override GUIElementType GetElementType() {return GUIElementType.GUI_TRAIT_BUTTON;}
		public override GUIElement Construct() {return new GUIFlatButton (this);}
	}

	public class GUIResistanceButtonDesc : GUISceneDescElement
	{
		public string imageName; // only name in the Texture store
		public Rectangle imageSource; // coordinates in Texture
		public string traitSprite;
		public override GUIElementType GetElementType() {return GUIElementType.GUI_RESISTANCE_BUTTON;}
		public override GUIElement Construct() {return new GUIResistanceButton (this);}
	}

	public class GUIEquipmentPlaceDesc : GUISceneDescElement
	{
		public override GUIElementType GetElementType() {return GUIElementType.GUI_EQUIPMENT_PLACE;}
		public override GUIElement Construct() {return new GUIEquipmentPlace (this);}
	}

	public class GUISkillTabWindowsDesc : GUISceneDescElement
	{
		public string texture;
		public override GUIElementType GetElementType() {return GUIElementType.GUI_SKILL_TAB_WINDOW;}
		public override GUIElement Construct() {return new SkillTabWindow (this);}
	}

}
