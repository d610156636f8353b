/*
 * Maps script strings to InputAction values through a fixed table of name and action pairs.
 * GetInputAction does a linear, case-sensitive search of actionNames and returns InputAction.NONE
 * for an unknown or null string.
 */
using Dugen;

namespace TellaNor
{
	public struct InputActionName {
		public InputAction action;
		public string name;
		public static InputActionName move_north = new InputActionName(InputAction.MOVE_NORTH, "move_north");
		public static InputActionName move_south = new InputActionName(InputAction.MOVE_SOUTH, "move_south");
		public static InputActionName move_east = new InputActionName(InputAction.MOVE_EAST, "move_east");
		public static InputActionName move_west = new InputActionName(InputAction.MOVE_WEST, "move_west");
		public static InputActionName take_item = new InputActionName(InputAction.TAKE_ITEM, "take_item");
		public static InputActionName rotate = new InputActionName(InputAction.ROTATE, "rotate");
		public static InputActionName attack = new InputActionName(InputAction.ATTACK, "attack");
		/// <summary>
		/// The helper entries drop the "helper_" prefix in their strings; for example,
		/// "skill_selected" maps to HELPER_SKILL_SELECTED.
		/// </summary>
		public static InputActionName helper_skill_selected = new InputActionName(InputAction.HELPER_SKILL_SELECTED, "skill_selected");
		public static InputActionName helper_first_skill_selected = new InputActionName(InputAction.HELPER_FIRST_SKILL_SELECTED, "first_skill_selected");
		public static InputActionName helper_take_item_pressed = new InputActionName(InputAction.HELPER_TAKE_ITEM_PRESSED, "take_item_pressed");
		public static InputActionName helper_skill_bought = new InputActionName(InputAction.HELPER_SKILL_BOUGHT, "skill_bought");
		/// <summary>
		/// Only entries listed in this array can be found, so a new static pair must also be added
		/// here. If two names were equal, the earlier entry would win.
		/// </summary>
		public static InputActionName[] actionNames = {
			move_north, move_south, move_east, move_west, take_item, rotate, attack,
			helper_take_item_pressed, helper_skill_selected, helper_first_skill_selected, helper_skill_bought
		};
		public InputActionName(InputAction action, string name) {
			this.action = action;
			this.name = name;
		}
		public static InputAction GetInputAction(string str) {
			for (int i = 0; i < actionNames.Length; ++i) {
				if (actionNames[i].name == str) {
					return actionNames[i].action;
				}
			}
			return InputAction.NONE;
		}
	}
}
