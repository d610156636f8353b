/*
 * Base class for GUI widgets. It holds a bounding rectangle, enabled and visible flags, a name and
 * a numeric id that is -1 until assigned, and supplies virtual hooks for touch, drawing, locale
 * and timing. Hit tests depend only on the enabled flag and the bounds, not on visibility. The
 * default Tap and LongTap post an event with this element as its source to the GUIProcessor, which
 * is how scenes learn of presses; the other hooks do nothing by default.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Dugen;

namespace TellaNor
{
	public class GUIElement {
		public GUIElementType guiType;
		
		protected Rectangle bounds;
		protected bool enabled;
		protected bool visible;
		protected string name;
		/// <summary>
		/// A value of -1 means no id has been assigned.
		/// </summary>
		protected int guiId;
		
		public virtual void ReloadResources() {
		}
		
		public GUIElement() {
			enabled = true;
			visible = true;
			guiId = -1;
		}

		public GUIElement(bool isEnabled, bool isVisible) {
			enabled = isEnabled;
			visible = isVisible;
			guiId = -1;
		}

		public void SetGuiId(int guiId) {
			this.guiId = guiId;
		}

		public int GetGuiId() {
			return guiId;
		}

		public void SetName(string name) {
			this.name = name;
		}

		public string GetName() {
			return name;
		}
		
		public void Enable() {
			enabled = true;
		}

		public void Enable(bool toSet) {
			enabled = toSet;
		}

		public bool IsEnabled()	{
			return enabled;
		}

		public void Show() {
			visible = true;
		}

		public void Show(bool toSet) {
			visible = toSet;
		}

		public void Hide() {
			visible = false;
		}

		public bool IsVisible()	{
			return visible;
		}

		public void Disable() {
			enabled = false;
		}

		public void HideAndDisable() {
			enabled = false;
			visible = false;
		}

		public void ShowAndEnable() {
			enabled = true;
			visible = true;
		}

        /// <summary>
        /// A disabled element never hits, but a hidden enabled one still can.
        /// </summary>
        public virtual bool Hit(Point pos)
        {
            if (!enabled)
            {
                return false;
            }
			return bounds.Contains(pos);
		}

        public virtual bool Hit(int x, int y)
        {
			if (!enabled) {
				return false;
			}
			return bounds.Contains(x, y);
		}

        public virtual void SetBounds(Rectangle newBounds)
        {
			bounds = newBounds;
		}
		public virtual Rectangle GetBounds() {
			return bounds;
		}
        /// <summary>
        /// Routes through the virtual Rectangle overload, so subclasses that override it, such as
        /// GUITraitInfo, also lay out their children.
        /// </summary>
        public virtual void SetBounds(int x, int y, int width, int height)
        {
            SetBounds(new Rectangle(x, y, width, height));
		}
        /// <summary>
        /// Shifts the bounds directly instead of calling SetBounds, so overrides of SetBounds do
        /// not run.
        /// </summary>
        public virtual void OffsetMove(int x, int y)
        {
            bounds.X += x;
			bounds.Y += y;
		}

		/// <summary>
		/// The event records this element as its source; scenes compare the event source with their
		/// stored element references.
		/// </summary>
		public virtual bool Tap(Point p, GUIProcessor processor) {
			processor.AddEvent(GUIEventType.EVENT_TAP, this);
			return true;
		}
		public virtual bool LongTap(Point p, GUIProcessor processor) {
			processor.AddEvent(GUIEventType.EVENT_LONG_TAP, this);
			return true;
		}
		public virtual bool StartTouch(Point p, GUIProcessor processor) {
			return true;
		}
		public virtual bool FinishTouch(Point p, GUIProcessor processor) {
			return true;
		}
		public virtual bool Hold(Point p) {
			return false;
		}
		public virtual void Draw(SpriteBatch sb) {
		}
		public virtual bool ProcessMouse(int x, int y, bool pressed) {
			return false;
		}
		
		public virtual void UpdateLocale(Localisation locale) {
		}

		public virtual void Update(int ms) {
		}
	}
}
