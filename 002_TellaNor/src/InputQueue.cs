/*
 * Keeps a static first-in first-out queue of input actions shared by all callers; Next returns
 * NONE instead of throwing when the queue is empty.
 */
using System.Collections.Generic;

namespace TellaNor
{
	public static class InputQueue
	{
		private static Queue<InputAction> actions = new Queue<InputAction>();

		public static void Add(InputAction action)
		{
			actions.Enqueue(action);
		}

		public static InputAction Next()
		{
			return actions.Count > 0 ? actions.Dequeue() : InputAction.NONE;
		}

		public static void Clear()
		{
			actions.Clear();
		}
	}
}
