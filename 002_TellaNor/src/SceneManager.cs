/*
 * Keeps a fixed-depth stack of game screens over a registry of pre-built scenes indexed by
 * SceneType, and drives their drawing, updating and touch input each frame. Screen changes are
 * requested as queued scene events, and the type-specific Push methods hand each screen its data
 * before putting it on the stack. Events go into two alternating lists, so an event raised while
 * the queue is being handled waits for the next Process call. A tutorial state, when set, decides
 * where the helper overlay is drawn, can block input actions, and moves to its next step when a
 * matching scene or input event arrives. Once the crash scene is on top, almost every push, finish
 * and event is ignored until the stack is reset.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Dugen;

namespace TellaNor {
public class SceneManager {
	/// <summary>
	/// Slots 0..sceneCount-1 are in use, with the top at sceneCount-1; there are at most MAX_LAYERS
	/// entries, and a push onto a full stack is dropped.
	/// </summary>
	private SceneNode[] sceneStack;
	private int sceneCount;

	/// <summary>
	/// Mirrors the scene in the top slot (null when the stack is empty); Render, Process, input and
	/// the crash check all read it instead of the stack.
	/// </summary>
	private Scene lastScene;
	/// <summary>
	/// Registry filled through SetScene, one slot per SceneType value; scenes are reused, not
	/// created, each time they are pushed.
	/// </summary>
	Scene[] allScenes;

	private DungeonProcessor dungeonProcessor;
	private GameLogics gameLogics = null;

	private EducationFactory eduFactory;

	/// <summary>
	/// Either 0 or 1; it picks which of the two event lists receives new events.
	/// </summary>
	private int curEventList;

	private static int MAX_LAYERS	= 10;
	private static SceneManager		instance = null;

	private HelperScene helperScene;
	
	private EducationState currentEducationState;

	/// <summary>
	/// When true, ProcessMouse reports touches as unhandled without passing them to any scene.
	/// </summary>
	private bool blockTouchProcessing = false;
	
	/// <summary>
	/// Set to the scene that was on top just before a dialog is pushed.
	/// </summary>
	private Scene beforeDialog = null;

	/// <summary>
	/// Does nothing if the singleton was never created, so it does not create the manager just to
	/// reload resources.
	/// </summary>
	public static void StaticReloadResources() {
		if(instance == null) return;
		instance.ReloadResources();
	}

	public void ReloadResources() {
		for(int i = 0; i < allScenes.Length; i++) {
			Scene scene = allScenes[i];
			if(scene != null) scene.ReloadResources();
		}
	}

	public void UpdateLocalizedResources() {
		Localisation loc = Localisation.GetInstance();
		for(int i = 0; i < allScenes.Length; i++) {
			Scene scene = allScenes[i];
			if(scene != null) scene.UpdateStringLocale(loc);
		}
	}

	/// <summary>
	/// Private so that GetInstance is the only way to create the manager; the registry gets one
	/// slot per SceneType below SCENE_ALL.
	/// </summary>
	private SceneManager() {
		allScenes = new Scene[(int)SceneType.SCENE_ALL];
		sceneStack = new SceneNode[MAX_LAYERS];
		eduFactory = EducationFactory.GetInstance();
	}

	public static void Destroy() {
	}

	public bool IsCrashScene() {
		if(lastScene == null) return false;
		return lastScene.GetSceneType() == SceneType.SCENE_CRASH;
	}
	
	public void SetGameLogics(GameLogics gameLogics) {
		this.gameLogics = gameLogics;
		if(gameLogics != null) dungeonProcessor = gameLogics.GetDungeonProcessor();
	}

	public void SetDungeonProcessor(DungeonProcessor dProcessor) {
		dungeonProcessor = dProcessor;
	}

	public DungeonProcessor GetDungeonProcessor() {
		return dungeonProcessor;
	}

	public void InitHelperScene() {
		helperScene = new HelperScene();
		helperScene.Init();
		SetScene(SceneType.SCENE_HELPER, helperScene);
	}

	public void SetBlockTouchProcessing(bool toSet) {
		blockTouchProcessing = toSet;
	}
	
	/// <summary>
	/// SCENE_ALL marks "no scene" throughout this class, so it is rejected here and never
	/// used as an index.
	/// </summary>
	public void SetScene(SceneType sceneType, Scene scene) {
		if(sceneType == SceneType.SCENE_ALL) return;
		if(allScenes == null) return;
		allScenes[(int)sceneType] = scene;
	}
	
	/// <summary>
	/// Lazily creates the single shared manager; the Static helpers below use it so callers do not
	/// need a reference.
	/// </summary>
	public static SceneManager GetInstance() {
		if(instance == null) {
			instance = new SceneManager();
		}

		return instance;
	}

	/// <summary>
	/// Refuses null scenes, a full stack and any push while the crash screen is on top. Init runs
	/// on every push and the GUI input is reset, so a reused scene starts without input left over
	/// from its last visit.
	/// </summary>
	private void Push(Scene scene, bool autoRemove, bool alwaysRender) {
		if(scene == null) return;
		if(sceneCount == MAX_LAYERS) return;
		if(IsCrashScene()) return;

		scene.SetSceneManager(this);
		scene.Init();

		GUIProcessor processor = scene.GetGUIProcessor();
		if(processor != null) {
			processor.ResetInput();
		}
		
		// The scene below stays in the stack; alwaysRender decides whether it keeps being drawn
		// and updated while covered, and autoRemove decides whether Process finishes it once it
		// reports IsFinished.
		sceneStack[sceneCount].scene = scene;
		sceneStack[sceneCount].removeAfterProcessing = autoRemove;
		sceneStack[sceneCount].alwaysRender = alwaysRender;
		sceneCount++;
		
		// The old top is told which scene covers it, and a finish-info event is queued for it
		// before the start-info event of the new top, so tutorial checks see them in that order on
		// the next event pass.
		if(lastScene != null) {
			lastScene.Leave(scene.GetSceneType());
			PushSceneEvent(lastScene.GetSceneType(), SceneEventType.SCENE_INFO_FINISHED, null);
		}
		lastScene = scene;

		PushSceneEvent(lastScene.GetSceneType(), SceneEventType.SCENE_INFO_STARTED, null);
	}

	/// <summary>
	/// Looks the scene up in the registry; an unregistered type gives null, which the private Push
	/// ignores.
	/// </summary>
	public void Push(SceneType sceneType, bool autoRemove, bool alwaysRender) {
		if(sceneType == SceneType.SCENE_ALL) return;
		Scene scene = allScenes[(int)sceneType];
		Push(scene, autoRemove, alwaysRender);
	}

	public static void StaticPush(SceneType sceneType, bool autoRemove, bool alwaysRender) {
		if(sceneType == SceneType.SCENE_ALL) return;
		if(instance == null) instance = GetInstance();
		instance.Push(sceneType, autoRemove, alwaysRender);
	}
	
	public static void StaticRemoveLast() {
		if(instance == null) instance = GetInstance();
		instance.RemoveLast();
	}

	public Scene GetScene(SceneType sceneType) {
		if(sceneType == SceneType.SCENE_ALL) return null;
		return allScenes[(int)sceneType];
	}
	
	public static Scene StaticGetScene(SceneType sceneType) {
		if(sceneType == SceneType.SCENE_ALL) return null;
		if(instance == null) instance = GetInstance();
		return instance.GetScene(sceneType);
	}

	public bool HaveSceneInStack(SceneType sceneType) {
		if(sceneCount == 0) return false;

		for(int i = 0; i < sceneCount; i++) {
			if(sceneStack[i].scene != null && sceneStack[i].scene.GetSceneType() == sceneType) return true;
		}
		return false;
	}

	/// <summary>
	/// Returns SCENE_ALL for an empty stack, the same "no scene" marker used elsewhere.
	/// </summary>
	public SceneType GetCurrentScene() {
		if(sceneCount == 0) return SceneType.SCENE_ALL;
		return sceneStack[sceneCount - 1].scene.GetSceneType();
	}

	public GUIProcessor GetSceneGUIProcessor(SceneType sceneType) {
		Scene scene = GetScene(sceneType);
		if(scene != null) return scene.GetGUIProcessor();
		return null;
	}
	
	/// <summary>
	/// Pops only the top entry and queues a finish-info event for it; the scene uncovered below
	/// gets no Resume call or start event here, which FinishScene adds.
	/// </summary>
	public void RemoveLast() {
		if(sceneCount == 0) return;
		
		sceneCount--;
		Scene old = lastScene;
		
		// The new top is read from the slot under the removed one, before that removed slot is
		// cleared.
		if(sceneCount > 0) lastScene = sceneStack[sceneCount - 1].scene;
		else lastScene = null;
		
		sceneStack[sceneCount].scene = null;
		// Leave receives SCENE_ALL when the stack became empty, otherwise the type of the
		// uncovered scene.
		if(old != null) {
			PushSceneEvent(old.GetSceneType(), SceneEventType.SCENE_INFO_FINISHED, null);
			if(lastScene != null) {
				old.Leave(lastScene.GetSceneType());
			} else {
				old.Leave(SceneType.SCENE_ALL);
			}
		}
	}
	
	/// <summary>
	/// Draws from bottom to top so the top scene appears over everything below it.
	/// </summary>
	public void Render() {
		if(sceneCount == 0) return;
		bool edStateOnly = currentEducationState != null && currentEducationState.sceneOnly != SceneType.SCENE_ALL;
		// Covered scenes are drawn only when pushed with alwaysRender; when the tutorial state
		// names a sceneOnly type, the helper is drawn right after that scene so later scenes can
		// cover it.
		for(int i = 0; i < sceneCount - 1; i++) {
			if(sceneStack[i].alwaysRender && sceneStack[i].scene != null) {
				sceneStack[i].scene.Render();
				if(edStateOnly && helperScene != null) {
					if(sceneStack[i].scene.GetSceneType() == currentEducationState.sceneOnly) {
						helperScene.Render();
					}
				}
			}
		}
		// The top scene is always drawn, whatever its alwaysRender flag.
		if(lastScene != null) {
			lastScene.Render();
			if(edStateOnly && helperScene != null) {
				if(lastScene.GetSceneType() == currentEducationState.sceneOnly) {
					helperScene.Render();
				}
			}
		}

		// With a tutorial state that names no particular scene, the helper is drawn last, over
		// every scene.
		if(currentEducationState == null) return;
		if(edStateOnly) return;
		if(helperScene != null) helperScene.Render();
	}

	/// <summary>
	/// Queued events run first, so a scene pushed or finished by an event is already on the stack
	/// or gone before this frame's updates.
	/// </summary>
	public void Process(GameTime gm) {
		ProcessSceneEvents();
		
		if(sceneCount == 0) return;
		if(lastScene == null) return;
		
		// Covered alwaysRender scenes get Update with false and the top scene gets true; only the
		// top scene processes input.
		for(int i = 0; i < sceneCount - 1; i++) {
			if(sceneStack[i].alwaysRender && sceneStack[i].scene != null) sceneStack[i].scene.Update(gm, false);
		}
		lastScene.Update(gm, true);
		lastScene.ProcessInput();
		// A finished auto-remove scene is not popped here; FinishLastScene queues a finish event,
		// which runs at the start of the next Process call, and pending input is dropped so it
		// cannot reach the next scene.
		if(lastScene.IsFinished() && sceneCount > 0 && sceneStack[sceneCount - 1].removeAfterProcessing) {
			FinishLastScene(false);
			InputQueue.Clear();
		}
		if(currentEducationState == null) return;
		if(helperScene != null) helperScene.Update(gm, true);
	}

	/// <summary>
	/// Only the top scene receives touches; the result is whatever it reports, and false when touch
	/// is blocked or the stack is empty.
	/// </summary>
	public bool ProcessMouse(int x, int y, bool pressed) {
		if(blockTouchProcessing) return false;
		
		if(sceneCount == 0) return false;
		if(lastScene == null) return false;
		return lastScene.ProcessMouse(x, y, pressed);
	}
	
	/// <summary>
	/// Empties every slot, but does nothing while the crash screen is on top unless ignoreCrash is
	/// true.
	/// </summary>
	public void ResetScenes(bool ignoreCrash) {
		if(IsCrashScene() && !ignoreCrash) return;

		sceneCount = 0;
		for(int i = 0; i < MAX_LAYERS; i++) {
			SceneNode node = sceneStack[i];
			node.alwaysRender = false;
			node.removeAfterProcessing = true;
			node.scene = null;
			sceneStack[i] = node;
		}
		// lastScene is cleared only when ignoreCrash is set; otherwise it keeps its reference
		// while the stack is empty.
		if(ignoreCrash) lastScene = null;
	}

	/// <summary>
	/// Removes every entry of the given type, not only the top one, then resumes whichever scene is
	/// left on top.
	/// </summary>
	public void FinishScene(SceneType stype) {
		if(lastScene == null) return;
		if(IsCrashScene()) return;

		// When the top matches, RemoveLast pops it and updates lastScene, so the compaction below
		// only sees deeper entries.
		if(lastScene.GetSceneType() == stype) RemoveLast();

		// Compacts in place while keeping order; for example
		// [SCENE_MAIN, SCENE_GAMEMENU, SCENE_STATS] finishing SCENE_GAMEMENU becomes
		// [SCENE_MAIN, SCENE_STATS] with sceneCount 2, and SCENE_STATS stays the top.
		int count = 0;
		for(int i = 0; i < sceneCount; i++) {
			Scene scene = sceneStack[i].scene;
			if(scene != null) {
				if(scene.GetSceneType() != stype) {
					if(i != count) sceneStack[count] = sceneStack[i];
					count++;
				} else {
					sceneStack[i].scene = null;
				}
			}
		}
		sceneCount = count;
		// The top scene is told which type was finished and gets a new start-info event, even when
		// it was not the scene being closed.
		if(lastScene != null) {
			lastScene.Resume(stype);
			PushSceneEvent(lastScene.GetSceneType(), SceneEventType.SCENE_INFO_STARTED, null);
		}
	}

	/// <summary>
	/// Two lists used alternately: one collects new events while the other is handled.
	/// </summary>
	private List<SceneEvent> sceneEventList1 = new List<SceneEvent>(8);
	private List<SceneEvent> sceneEventList2 = new List<SceneEvent>(8);
	private Object syncObj = new object();

	/// <summary>
	/// Exceptions thrown by any event handler are logged and swallowed, so one bad event does not
	/// stop the frame.
	/// </summary>
	public void ProcessSceneEvents() {
		List<SceneEvent> list = null;
		try {
			if(curEventList == 0) list = sceneEventList1;
			else list = sceneEventList2;
			// The list is switched before handling, so events pushed by the handlers below go to
			// the other list and run on the next call instead of extending this loop.
			curEventList = 1 - curEventList;
			int count = list.Count;

			Dungeon dungeon = null;
			var dp = GetDungeonProcessor();
			if(dp != null) dungeon = dp.GetDungeon();
			for(int i = 0; i < count; i++) {
				ProcessSceneEvent(list[i], dungeon);
			}
			// Cleared after the loop so the list is empty when it becomes the collecting list
			// again two calls later.
			list.Clear();
		} catch(Exception e) {
			Logger.Log("Caught exception: {0}", new object[] { e.ToString() });
			// The handled list is emptied here too, so the failing event is not handled again.
			list.Clear();
		}
	}
	
	/// <summary>
	/// Adds the event to the list currently collecting; nothing runs until the next
	/// ProcessSceneEvents.
	/// </summary>
	public void PushSceneEvent(SceneType sType, SceneEventType eType, object obj = null) {
		try {
			if(curEventList == 0) {
				sceneEventList1.Add(new SceneEvent(sType, eType, obj));
			} else {
				sceneEventList2.Add(new SceneEvent(sType, eType, obj));
			}
		} catch(Exception e) {
			Logger.Log("Caught exception: {0}", new object[] { e.ToString() });
		}
	}

	public static void StaticPushSceneEvent(SceneType sType, SceneEventType eType, object obj) {
		if(instance == null) instance = GetInstance();
		instance.PushSceneEvent(sType, eType, obj);
	}

	public void PushSceneEvent(SceneEvent se) {
		if(curEventList == 0) {
			sceneEventList1.Add(se);
		} else {
			sceneEventList2.Add(se);
		}
	}

	/// <summary>
	/// Turns a start request into the matching Push method, which first hands the scene its data;
	/// the event's object data is cast to whatever that scene type expects, so the sender must pass
	/// the right type.
	/// </summary>
	public void ProcessSceneStartEvent(SceneEvent se, Dungeon dungeon) {
		EquippedMonster player = dungeon != null ? dungeon.GetPlayer() : null;
		SceneType sType = se.GetSceneType();
		switch(sType) {
			case SceneType.SCENE_LEVELUP: PushLevelUpScene(player); break;
			case SceneType.SCENE_STATS: PushStatsScene(player); break;
			case SceneType.SCENE_EQUIPMENT: PushEquipmentScene(player); break;
			case SceneType.SCENE_SELECT_SKILL: PushSkillSelectionScene(dungeon, (int)se.GetObjectData()); break;
			case SceneType.SCENE_SKILLINFO: PushSkillInfoScene((UpgradeableSkill)se.GetObjectData(), player); break;
			case SceneType.SCENE_TRAITINFO:  PushTraitInfoScene((TraitData)se.GetObjectData()); break;
			case SceneType.SCENE_CLASSINFO: PushClassInfoScene((MonsterDefinition)se.GetObjectData()); break;
			case SceneType.SCENE_SELECT_MODE: PushSelectModeScene((MonsterDefinition)se.GetObjectData()); break;
			case SceneType.SCENE_SELECT_ENDING: PushSelectEndingScene(player); break;
			case SceneType.SCENE_MINIMAP: PushMinimapScene(dungeon); break;
			case SceneType.SCENE_GAMEMENU: PushGameMenuScene(dungeon); break;
			case SceneType.SCENE_GAME_OVER: PushGameOverScene(player); break;
			case SceneType.SCENE_DIALOG: PushDialogScene(se.GetObjectData() as Dialog); break;
			case SceneType.SCENE_CONFIRM: PushConfirmScene((string)se.GetObjectData()); break;
			case SceneType.SCENE_MAIN: PushMainScene(); break;
			case SceneType.SCENE_SETTINGS: PushSettingsScene(); break;
			case SceneType.SCENE_CREDITS: PushCreditsScene((string)se.GetObjectData()); break;
			case SceneType.SCENE_ASSIGNSKILL: PushAssignSkillScene((Skill)se.GetObjectData()); break;
			case SceneType.SCENE_RATE_US: PushRateUsScene(); break;
			// Types without a dedicated method are pushed with auto-remove and always-render both
			// on.
			default: Push(sType, true, true); break;
		}
	}

	public void ProcessSceneStartInfoEvent(SceneEvent se, Dungeon dungeon) {
	}

	public void ProcessSceneFinishEvent(SceneEvent se, Dungeon dungeon) {
		FinishScene(se.GetSceneType());
	}

	public void ProcessSceneFinishInfoEvent(SceneEvent se, Dungeon dungeon) {
	}

	/// <summary>
	/// A null name clears the tutorial state; otherwise the named state is looked up and the helper
	/// overlay is re-initialised with it.
	/// </summary>
	public void ProcessSetHelper(string helper) {
		if(helper == null) {
			currentEducationState = null;
			helperScene.InitData(null);
		} else {
			currentEducationState = eduFactory.GetState(helper);
			helperScene.InitData(currentEducationState);
		}
	}

	/// <summary>
	/// Called only while a tutorial state is set. A state whose sceneType is SCENE_ALL
	/// matches events from any scene; otherwise only events from its own scene count.
	/// </summary>
	public void CheckEducationState(SceneType sType, SceneEventType eType, InputAction action) {
		if(currentEducationState.sceneType != SceneType.SCENE_ALL &&
		   currentEducationState.sceneType != sType) return;

		// The event type must equal the state's exit event, and for input events the action must
		// also equal exitAction.
		if(currentEducationState.exitEvent != eType) return;

		if(currentEducationState.exitEvent == SceneEventType.SCENE_INPUT_ACTION && action != currentEducationState.exitAction) return;

		// When the step ends, its dialog is queued as a start event, so it opens on the next event
		// pass.
		if(currentEducationState.startDialog != null) {
			var df = DialogFactory.GetInstance();
			Dialog dlg = df.GetDialog(currentEducationState.startDialog);
			if(dlg != null) {
				PushSceneEvent(SceneType.SCENE_DIALOG, SceneEventType.SCENE_CMD_START, dlg);
			}
		}

		// Advances to the next step by name, or ends the tutorial when none is named; the helper
		// is re-initialised either way.
		if(currentEducationState.nextState != null) {
			currentEducationState = eduFactory.GetState(currentEducationState.nextState);
		} else {
			currentEducationState = null;
		}
		
		helperScene.InitData(currentEducationState);
	}

	/// <summary>
	/// Queues a finish event instead of popping directly, so the scene is removed on the next event
	/// pass; ignoreCrash lets this also close the crash screen.
	/// </summary>
	public void FinishLastScene(bool ignoreCrash) {
		if(lastScene == null) return;
		if(!ignoreCrash && IsCrashScene()) return;
		SceneType lst = lastScene.GetSceneType();
		PushSceneEvent(lst, SceneEventType.SCENE_CMD_FINISH, null);
	}

	/// <summary>
	/// The top scene's Exit decides whether it may close; when it returns true, the scene is
	/// finished even if it is the crash screen.
	/// </summary>
	public void ExitScene() {
		if(lastScene == null) return;
		if(!lastScene.Exit()) return;

		FinishLastScene(true);
	}

	public void ConfirmScene() {
		if(lastScene == null) return;
		lastScene.Confirm();
	}
	
	public void ProcessSceneEvent(SceneEvent se, Dungeon dungeon) {
		SceneEventType et = se.GetSceneEventType();
		// While the crash screen is on top, only input actions and a request to start the main
		// menu get through.
		if(IsCrashScene() && et != SceneEventType.SCENE_INPUT_ACTION && !(et == SceneEventType.SCENE_CMD_START && se.GetSceneType() == SceneType.SCENE_MAINMENU)) return;
		switch(et) {
			default: break;
			case SceneEventType.SCENE_CMD_START:
				ProcessSceneStartEvent(se, dungeon);
				break;
			case SceneEventType.SCENE_CMD_FINISH:
				ProcessSceneFinishEvent(se, dungeon);
				break;
			case SceneEventType.SCENE_INFO_STARTED:
				ProcessSceneStartInfoEvent(se, dungeon);
				if(currentEducationState != null) CheckEducationState(se.GetSceneType(), se.GetSceneEventType(), InputAction.NONE);
				break;
			case SceneEventType.SCENE_INFO_FINISHED:
				ProcessSceneFinishInfoEvent(se, dungeon);
				if(currentEducationState != null) CheckEducationState(se.GetSceneType(), se.GetSceneEventType(), InputAction.NONE);
				break;
			case SceneEventType.SCENE_INPUT_ACTION:
				{
					InputAction iAction = (InputAction)se.GetObjectData();
					// A tutorial state with lockActions drops every input action except its
					// exitAction, so the player can only do what the current step asks.
					if(currentEducationState != null && currentEducationState.lockActions && currentEducationState.exitAction != iAction) return;
					InputQueue.Add(iAction);
					if(currentEducationState != null) CheckEducationState(se.GetSceneType(), se.GetSceneEventType(), iAction);
				}
				break;
			// The object data is a tutorial state name, or null to clear the tutorial.
			case SceneEventType.SCENE_SET_HELPER:
				ProcessSetHelper((string)se.GetObjectData());
				break;
		}
	}

	public void PushGameMenuScene(Dungeon dungeon) {
		GameMenuScene gameMenu = GetScene(SceneType.SCENE_GAMEMENU) as GameMenuScene;
		// Each typed Push ignores a request for the scene that is already on top, so repeated
		// requests open only one copy.
		if(lastScene == gameMenu) return;
		
		if(gameMenu != null) {
			gameMenu.InitWithData(dungeon);
			Push(SceneType.SCENE_GAMEMENU, true, true);
		}
	}

	public void PushMinimapScene(Dungeon dungeon) {
		var scene = GetScene(SceneType.SCENE_MINIMAP) as MinimapScene;
		if(lastScene == scene) return;

		GameScreenScene gsc = GetScene(SceneType.SCENE_MAIN) as GameScreenScene;
		
		if(scene == null || gsc == null) return;
		GameRender gameRender = gsc.GetRender();

		// Pushed without alwaysRender, so the map stops being drawn once another scene covers it;
		// its data is set after Push, once Init has run.
		Push(SceneType.SCENE_MINIMAP, true, false);
		scene.InitWithData(dungeon, gameRender);
	}

	public void PushEquipmentScene(EquippedMonster player) {
		EquipmentScene scene = GetScene(SceneType.SCENE_EQUIPMENT) as EquipmentScene;
		if(lastScene == scene) return;
		if(scene != null) {
			scene.InitData(player.GetEquipment());
			Push(SceneType.SCENE_EQUIPMENT, true, true);
		}
	}

	public void PushStatsScene(EquippedMonster player) {
		StatsScene scene = GetScene(SceneType.SCENE_STATS) as StatsScene;
		if(lastScene == scene) return;
		if(scene != null) {
			scene.InitWithMonster(player);
			Push(SceneType.SCENE_STATS, true, true);
		}
	}

	public void PushCrashScene(string crashInfo) {
		CrashScene scene = GetScene(SceneType.SCENE_CRASH) as CrashScene;
		if(lastScene == scene) return;
		if(scene != null) {
			scene.InitData(crashInfo);
			// The stack is cleared with ignoreCrash so that lastScene is null and the crash check
			// in Push does not block this push.
			ResetScenes(true);
			Push(SceneType.SCENE_CRASH, true, false);
		}
	}

	public void PushSelectEndingScene(EquippedMonster player) {
		var scene = GetScene(SceneType.SCENE_SELECT_ENDING) as EndingScene;
		if(lastScene == scene) return;
		if(scene != null) {
			scene.InitWithData(player);
			Push(SceneType.SCENE_SELECT_ENDING, true, false);
		}
	}
	
	public void PushLevelUpScene(EquippedMonster player) {
		LevelUpScene scene = GetScene(SceneType.SCENE_LEVELUP) as LevelUpScene;
		if(lastScene == scene) return;
		if(scene != null) {
			scene.InitData(player);
			Push(SceneType.SCENE_LEVELUP, true, true);
		}
	}

	public void PushDialogScene(Dialog dlg) {
		if(dlg == null) return;

		DialogScene scene = GetScene(SceneType.SCENE_DIALOG) as DialogScene;
		if(lastScene == scene) return;
		if(scene != null) {
			var dungeon = dungeonProcessor.GetDungeon();
			var player = dungeon != null ? dungeon.GetPlayer() : null;
			// Records the current top before the dialog covers it; the dialog then gets its data
			// after Push, once Init has run.
			beforeDialog = lastScene;
			Push(SceneType.SCENE_DIALOG, true, true);
			// Without a player, the dialog is shown with the CHARACTER_STRONG character.
			PlayerCharacter character = player != null ? player.GetCharacter() : PlayerCharacter.CHARACTER_STRONG;
			scene.InitData(dlg, dungeon, character, gameLogics);
		}
	}

	public void PushGameOverScene(EquippedMonster player) {
		GameOverScene scene = GetScene(SceneType.SCENE_GAME_OVER) as GameOverScene;
		GameScreenScene gsc = GetScene(SceneType.SCENE_MAIN) as GameScreenScene;

		if(scene != null && gsc != null) {
			GameRender render = gsc.GetRender();
			HeroDrawer heroDrawer = render.GetHeroDrawer();
			
			//need to pass hero drawing to game over scene
			scene.InitWithData(heroDrawer);
			// The hero drawer is passed again even when the game-over screen is already on top;
			// only the push is skipped then.
			if(lastScene == scene) return;
			Push(SceneType.SCENE_GAME_OVER, true, false);
		}
	}
	
	public void PushSkillSelectionScene(Dungeon dungeon, int index) {
		EquippedMonster player = dungeon.GetPlayer();
		SkillSet ss = player.GetSkillSet();

		SceneManager manager = GetInstance();
		SkillSelection ss_scene = manager.GetScene(SceneType.SCENE_SELECT_SKILL) as SkillSelection;
		if(ss_scene == null) return;
		
		ss_scene.SetDungeon(dungeon);
		// The scene is pushed only when InitSkillSet returns a non-zero value; on zero nothing
		// opens.
		int res = ss_scene.InitSkillSet(ss, index);
		if(res != 0) manager.Push(SceneType.SCENE_SELECT_SKILL, true, true);
	}

	public void PushSkillInfoScene(UpgradeableSkill uskill, EquippedMonster player) {
		SkillInfoScene ss_scene = GetScene(SceneType.SCENE_SKILLINFO) as SkillInfoScene;
		if(lastScene == ss_scene) return;
		if(ss_scene == null) return;

		ss_scene.SetData(uskill, player.GetCrystalls());
		Push(SceneType.SCENE_SKILLINFO, true, true);
	}

	public void PushConfirmScene(string str) {
		ConfirmScene scene = GetScene(SceneType.SCENE_CONFIRM) as ConfirmScene;
		if(lastScene == scene) return;
		if(scene == null) return;
		
		scene.InitData(str);
		Push(SceneType.SCENE_CONFIRM, true, false);
	}
	
	public void PushTraitInfoScene(TraitData td) {
		TraitInfoScene scene = GetScene(SceneType.SCENE_TRAITINFO) as TraitInfoScene;
		if(lastScene == scene) return;
		if(scene == null) return;
		
		Dungeon dungeon = dungeonProcessor.GetDungeon();
		if(dungeon == null) return;
		Monster monster = dungeon.GetPlayer();
		if(monster == null) return;
		scene.SetData(monster, td.trait, td.drawer);
		Push(SceneType.SCENE_TRAITINFO, true, false);
	}

	public void PushMainScene() {
		GameScreenScene gsc = GetScene(SceneType.SCENE_MAIN) as GameScreenScene;
		if(gsc != null) gsc.ClearFromItem();
		Push(SceneType.SCENE_MAIN, true, true);
	}

	public void PushSettingsScene() {
		SettingsScene scene = GetScene(SceneType.SCENE_SETTINGS) as SettingsScene;
		if(scene == null) return;
		scene.SetData();
		Push(SceneType.SCENE_SETTINGS, true, true);
	}

	public void PushCreditsScene(string name) {
		if(name == null) return;
		StoryFactory sFact = StoryFactory.GetInstance();
		StoryData story = sFact.GetStory(name);
		if(story == null) return;

		CreditsScene scene = GetScene(SceneType.SCENE_CREDITS) as CreditsScene;
		if(scene == null) return;
		scene.InitData(story);
		Push(SceneType.SCENE_CREDITS, true, true);
	}

	public void PushAssignSkillScene(Skill skill) {
		if(skill == null) return;
		if(dungeonProcessor == null) return;
		Dungeon dungeon = dungeonProcessor.GetDungeon();
		if(dungeon == null) return;

		AssignSkillScene scene = GetScene(SceneType.SCENE_ASSIGNSKILL) as AssignSkillScene;
		if(scene == null) return;
		scene.SetData(dungeon.GetPlayer(), skill);
		Push(SceneType.SCENE_ASSIGNSKILL, true, true);
	}

	public void PushClassInfoScene(MonsterDefinition mdef) {
		if(mdef == null) return;
		ClassInfoScene cis = GetScene(SceneType.SCENE_CLASSINFO) as ClassInfoScene;
		if(cis == null) return;
		PlayerClass pc = PlayerClassName.GetClass(mdef.monsterName);
		cis.InitData(pc);
		Push(SceneType.SCENE_CLASSINFO, true, true);
	}

	public void PushSelectModeScene(MonsterDefinition mdef) {
		if(mdef == null) return;
		var sms = GetScene(SceneType.SCENE_SELECT_MODE) as SelectModeScene;
		if(sms == null) return;

		string pcName = mdef.monsterName;
		// Two keys come from the class name: for monsterName "Mage" they are "education:Mage" for
		// the level check and "Mage0" for the player-class check.
		string education = "education:" + pcName;
		pcName += "0";

		var settings = gameLogics.GetSettings();
		bool completed = false;
		// The mode counts as completed only when both the education level and the class entry
		// exist.
		if(gameLogics.HaveLevel(education) && gameLogics.HavePlayerClass(pcName)) {
			completed = true;
		}

		sms.InitData(gameLogics, mdef, completed);
		
		Push(SceneType.SCENE_SELECT_MODE, true, true);
	}

	public void PushRateUsScene() {
		RateScene rs = GetScene(SceneType.SCENE_RATE_US) as RateScene;
		if(rs == null) return;
		rs.InitData(gameLogics);
		Push(SceneType.SCENE_RATE_US, true, true);
	}


	public EducationState GetEducation() {
		return currentEducationState;
	}

	/// <summary>
	/// True only while a tutorial state is active and restricts input actions to its exit action.
	/// </summary>
	public bool IsLockedEducation() {
		if(currentEducationState == null) return false;
		return currentEducationState.lockActions;
	}
}//class SceneManager

}//namespace TellaNor
