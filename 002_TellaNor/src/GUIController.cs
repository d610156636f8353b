/*
 * Turns raw keyboard, mouse and touch input into game actions and pointer events, and passes turn,
 * map and panel requests on to the GameRender and the main scene. Update refreshes the Input
 * object, and ProcessKeys, CheckOldAction, ProcessMouse and BackButtonPressed all read from it.
 * ProcessKeys scans keyBindings and pushes matching actions onto the shared static InputQueue.
 * ProcessMouse maps pointer coordinates into scene space and hands them to the SceneManager. The
 * remaining methods either forward render and turn requests to gameRender or look up the main
 * scene and update it when that scene is a GameScreenScene.
 */
using Microsoft.Xna.Framework.Input;

using Dugen;


namespace TellaNor {
public class GUIController {
	private GameRender gameRender;
	private SceneManager sceneManager;
	private Input input = new Input();

	public GUIController
( GameRender gameRender
 , SceneManager sceneManager) {

		this.gameRender = gameRender;
		this.sceneManager = sceneManager;
    }
	public void Update( ) {
		input.Update();
    }
	public void ProcessKeys() {

		// Alt+Enter is checked before the binding table, and the method returns after it, so that
		// press never also queues the CONFIRM action bound to Enter in the same call.
		if(input.IsNewKeyPress(Keys.Enter)) {
			if(input.IsPressed(Keys.LeftAlt) || input.IsPressed(Keys.RightAlt)) {
				InputQueue.Add(InputAction.TOGGLE_FULLSCREEN);
				return;
			}
		}
		bool shifted =  input.IsPressed(Keys.LeftShift) || input.IsPressed(Keys.RightShift);


		for(int i = 0; i < keyBindings.Length; i++) {
			// Bindings with single set use the new-press test, so holding the key doesn't repeat
			// them; the others use the held test and can queue their action on every call while
			// the key is down.
			bool val = (keyBindings[i].single)? input.IsNewKeyPress(keyBindings[i].key) : input.IsPressed(keyBindings[i].key);
			if(val) {
				// A shift binding queues its action only while either Shift key is held, and then
				// ends the scan, so no later binding is checked in that call; without Shift it is
				// skipped.
				if(keyBindings[i].shift) {
					if(shifted) {
						InputQueue.Add(keyBindings[i].action);
						return;
					}
				}

				// Non-shift bindings queue whether or not Shift is held, and the scan goes on, so
				// one call can queue several actions, one for each matching entry.
				if(!keyBindings[i].shift) {
					InputQueue.Add(keyBindings[i].action);
				}
			}
		}
	}

	/// <summary>
	/// Order matters here: a matched shift entry returns at once, so non-shift entries for the same
	/// key are queued in that call only if they come before it in the array.
	/// </summary>
	KeyActionMapping[] keyBindings = new KeyActionMapping[] {

		new KeyActionMapping(Keys.Up, InputAction.LOOK_NORTH),
		new KeyActionMapping(Keys.Down, InputAction.LOOK_SOUTH),
		new KeyActionMapping(Keys.Left, InputAction.LOOK_WEST),
		new KeyActionMapping(Keys.Right, InputAction.LOOK_EAST),

		new KeyActionMapping(Keys.Up, InputAction.MOVE_NORTH, false, false),
		new KeyActionMapping(Keys.Down, InputAction.MOVE_SOUTH, false, false),
		new KeyActionMapping(Keys.Left, InputAction.MOVE_WEST, false, false),
		new KeyActionMapping(Keys.Right, InputAction.MOVE_EAST, false, false),
		new KeyActionMapping(Keys.Space, InputAction.TAKE_ITEM, false, true),
		new KeyActionMapping(Keys.U, InputAction.DRINK_POTION, false, true),


		new KeyActionMapping(Keys.A, InputAction.LOOK_WEST, true),
		new KeyActionMapping(Keys.D, InputAction.LOOK_EAST, true),
		new KeyActionMapping(Keys.W, InputAction.LOOK_NORTH, true),
		new KeyActionMapping(Keys.S, InputAction.LOOK_SOUTH, true),

		new KeyActionMapping(Keys.A, InputAction.MOVE_WEST, false, false),
		new KeyActionMapping(Keys.D, InputAction.MOVE_EAST, false, false),
		new KeyActionMapping(Keys.W, InputAction.MOVE_NORTH, false, false),
		new KeyActionMapping(Keys.S, InputAction.MOVE_SOUTH, false, false),

		new KeyActionMapping(Keys.F, InputAction.ATTACK, false),
		new KeyActionMapping(Keys.LeftControl, InputAction.ATTACK, false),
		new KeyActionMapping(Keys.RightControl, InputAction.ATTACK, false),
		new KeyActionMapping(Keys.Q, InputAction.CHANGE_WEAPON, false, true),
		new KeyActionMapping(Keys.Z, InputAction.DRINK_HP_POTION, false, true),
		new KeyActionMapping(Keys.X, InputAction.DRINK_MP_POTION, false, true),
		new KeyActionMapping(Keys.U, InputAction.DRINK_POTION, false, true),
		new KeyActionMapping(Keys.I, InputAction.TOGGLE_EQUIPMENT, false, true),
		new KeyActionMapping(Keys.T, InputAction.TOGGLE_LEVELUP, false, true),
		new KeyActionMapping(Keys.C, InputAction.TOGGLE_STATS, false, true),
		new KeyActionMapping(Keys.Escape, InputAction.EXIT, false, true),
		new KeyActionMapping(Keys.Enter, InputAction.CONFIRM, false, true),

		new KeyActionMapping(Keys.M, InputAction.TOGGLE_MINIMAP, true, true),
		new KeyActionMapping(Keys.M, InputAction.TOGGLE_MAP, false, true),

		new KeyActionMapping(Keys.Tab, InputAction.TOGGLE_MINIMAP, false, true),
		new KeyActionMapping(Keys.OemMinus, InputAction.DRINK_HP_POTION, false, true),
		new KeyActionMapping(Keys.OemPlus, InputAction.DRINK_MP_POTION, false, true),
		new KeyActionMapping(Keys.D1, InputAction.TOGGLE_SKILL_SELECT_1, true, true),
		new KeyActionMapping(Keys.D2, InputAction.TOGGLE_SKILL_SELECT_2, true, true),
		new KeyActionMapping(Keys.D3, InputAction.TOGGLE_SKILL_SELECT_3, true, true),
		new KeyActionMapping(Keys.D4, InputAction.TOGGLE_SKILL_SELECT_4, true, true),
		new KeyActionMapping(Keys.D1, InputAction.PRESS_SKILL1, false, true),
		new KeyActionMapping(Keys.D2, InputAction.PRESS_SKILL2, false, true),
		new KeyActionMapping(Keys.D3, InputAction.PRESS_SKILL3, false, true),
		new KeyActionMapping(Keys.D4, InputAction.PRESS_SKILL4, false, true),

	};

	/// <summary>
	/// Returns true if any key bound to the action is still held, so an action bound to several
	/// keys (ATTACK on F and both Control keys) counts when any one of them is down; NONE always
	/// gives false.
	/// </summary>
	public bool CheckOldAction(InputAction action) {
		if(action == InputAction.NONE) {
			return false;
		}
		for(int i = 0; i < keyBindings.Length; i++) {
			if(keyBindings[i].action == action && input.IsStillPressed(keyBindings[i].key)) {
				return true;
			}
		}
		return false;
	}

	public void ProcessMouse() {
		// A positive maxTouchPoints selects touch input; otherwise the mouse is read.
		if( input.maxTouchPoints > 0) {
			TouchInfo tinfo = input.GetTouchInfo();

			// Converts screen to scene coordinates by subtracting the offset, scaling, then
			// truncating to int. For example, X 300 with offset 60 and scale 0.5 gives 120.
			int x = (int)(( tinfo.X - DrawingSettings.mouseOffsetX) * DrawingSettings.mouseScaleX );
			int y = (int)(( tinfo.Y - DrawingSettings.mouseOffsetY) * DrawingSettings.mouseScaleY );

			// Only a single touch point is forwarded; with more than one, the scene gets nothing
			// on this call.
			if(tinfo.count == 1 ) {
				sceneManager.ProcessMouse(x, y, tinfo.Pressed);
			}

		} else {
			MouseState state = input.GetMouseState();
			int x = (int)(( state.X - DrawingSettings.mouseOffsetX) * DrawingSettings.mouseScaleX );
			int y = (int)(( state.Y - DrawingSettings.mouseOffsetY) * DrawingSettings.mouseScaleY );
			// Only the left button counts as pressed.
			sceneManager.ProcessMouse(x, y, state.LeftButton == ButtonState.Pressed);

		}
	}

	public GameRender GetRender() {
		return gameRender;
    }

	public bool BackButtonPressed() {

		return input.IsPauseGame();
	}

	/// <summary>
	/// The turn switch counts as finished once the render state is no longer moving.
	/// </summary>
	public bool IsSwitchTurnFinished() {

		RenderState state = gameRender.GetRenderState();

		return !state.IsMoving();
	}
	public void ResetTurnFrame() {
		RenderState state = gameRender.GetRenderState();
		state.ResetTurnFrame();
	}

	public GraphicsEffectsProcessor GetEffectsProcessor() {
		return gameRender.GetEffectsProcessor();
	}

	/// <summary>
	/// The render handles the player action first, then UpdateCache refreshes the render cache and
	/// the end-of-turn light map.
	/// </summary>
	public void SwitchRenderTurn(Direction dir) {
		gameRender.HandlePlayerAction(dir);
		UpdateCache();
	}
	/// <summary>
	/// Clears the render's moving flag before the player action is stopped.
	/// </summary>
	public void StopRenderTurn() {
		SetPlayerMoving(false);
		gameRender.StopHandlePlayerAction();
	}

	public void UpdateItem(Dugen.Items.Item item) {
		// Does nothing when the main scene is missing or is not a GameScreenScene.
		GameScreenScene world = SceneManager.StaticGetScene(SceneType.SCENE_MAIN) as GameScreenScene;
		if(world != null) {
			world.UpdateItemPanel(item);
		}
	}

	public void UpdatePlayerStats() {
		GameScreenScene world = SceneManager.StaticGetScene(SceneType.SCENE_MAIN) as GameScreenScene;
		if(world != null) {
			world.UpdatePlayerStats();
		}
	}

	public void UpdatePlayerEquipment(Dugen.Items.EquipmentPlace place) {
		// The equipment place is passed by its integer enum value.
		gameRender.UpdatePlayerEquipmentGraphics((int) place);
	}

	public void SetPlayerMoving(bool toSet) {

		// Returns quietly when no render is set.
		if(gameRender == null) return;
		gameRender.SetPlayerMoving(toSet);
    }

	public void SetDungeon( Dungeon dungeon) {
		gameRender.SetDungeon(dungeon, null);
	}
	public void CenterByPlayer() {
		gameRender.CenterByPlayer();
	}
	public void UpdateMonsterDrawers() {
		gameRender.UpdateMonsterDrawers();
	}

	/// <summary>
	/// The cache is refreshed first, then the end-of-turn light map; SwitchRenderTurn calls this
	/// after every player action.
	/// </summary>
	public void UpdateCache() {
		gameRender.UpdateCache();
		gameRender.EndTurnUpdateLightMap();
	}

	public void RemoveItemFromCache(Dugen.Items.ItemContainer itemContainer) {
		gameRender.RemoveItemFromCache(itemContainer);
	}

	public MapDrawer GetMapDrawer() {
		return gameRender.GetMapDrawer();
	}

	public void ToggleDebugMap() {
		gameRender.ToggleDebugMap();
	}

	/// <summary>
	/// Returns whatever ToggleTransparentMap reports after toggling.
	/// </summary>
	public bool ToggleMiniMap() {
		return gameRender.ToggleTransparentMap();
	}
}


}
