/*
 * Samples the keyboard, gamepad one, the mouse and touch on each Update, and keeps the previous
 * keyboard and gamepad states so that presses can be edge-detected. Update must run once per frame
 * before any query. A second call in the same frame makes the old and new states equal and hides
 * new presses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace TellaNor
{
	// keyboard, mouse and touch state of the current and the previous frame
	public class Input
	{
		public int maxTouchPoints;

		private KeyboardState keys, oldKeys;
		private GamePadState pad, oldPad;
		private MouseState mouse;
		private TouchCollection touches;

		public Input()
		{
			maxTouchPoints = TouchPanel.GetCapabilities().MaximumTouchCount;
		}

		public void Update()
		{
			// The old state is copied before the new one is read; IsNewKeyPress and IsStillPressed
			// compare these two.
			oldKeys = keys;
			keys = Keyboard.GetState();
			oldPad = pad;
			pad = GamePad.GetState(PlayerIndex.One);
			mouse = Mouse.GetState();
			// The touch panel is read only when it reports touch points.
			if (maxTouchPoints > 0)
			{
				touches = TouchPanel.GetState();
			}
		}

		public bool IsPressed(Keys key)
		{
			return keys.IsKeyDown(key);
		}

		public bool IsNewKeyPress(Keys key)
		{
			return keys.IsKeyDown(key) && oldKeys.IsKeyUp(key);
		}

		public bool IsStillPressed(Keys key)
		{
			return keys.IsKeyDown(key) && oldKeys.IsKeyDown(key);
		}

		public TouchInfo GetTouchInfo()
		{
			TouchInfo info = new TouchInfo();
			info.count = touches.Count;
			if (info.count > 0)
			{
				TouchLocation t = touches[0];
				info.X = (int)t.Position.X;
				info.Y = (int)t.Position.Y;
				// Only the first touch is reported; it counts as pressed while it is down or
				// moving.
				info.Pressed = t.State == TouchLocationState.Pressed || t.State == TouchLocationState.Moved;
			}
			return info;
		}

		public MouseState GetMouseState()
		{
			return mouse;
		}

		// Back button (Android) or Escape
		public bool IsPauseGame()
		{
			// Back counts only on the frame it goes from released to pressed, like Escape.
			return (pad.Buttons.Back == ButtonState.Pressed && oldPad.Buttons.Back == ButtonState.Released)
				|| IsNewKeyPress(Keys.Escape);
		}
	}
}
