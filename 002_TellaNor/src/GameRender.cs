/*
 * Draws the dungeon each frame and keeps its light map current. Init runs once and builds the
 * sprite batches, the drawers, the effects processor and a cache of visible objects; SetDungeon
 * must come after it. SetDungeon binds one dungeon to every drawer, sets the background light and
 * darkness, centres the view and fills the cache. Update advances animations and, once more than
 * MAX_LIGHTMAP_AGE ms have built up, rebuilds the shared LightMap singleton; EndTurnUpdateLightMap
 * forces that rebuild at once. Render draws the map, the bottom effects and the cached objects,
 * then particles, then the light map with the top effects, then the GUI overlays.
 */
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Dugen;
using Dugen.Items;
using System.Collections.Generic;

namespace TellaNor {
	public class GameRender {
		SpriteBatch spriteBatch, guiSpriteBatch, lightMapBatch;
		SpriteFont font;
		SpriteFontWrapper fontWrapper;

		MapDrawer mapDrawer;
		MonsterLayerDrawer monsterLayer;

		GraphicsEffectsProcessor effectsProcessor;

		ItemGraphicsFactory itemGraphicsFactory;

		VisiblesCache cache;

		MiniMap minimap;
		TransparentMap transparentMap;

		public Dungeon dungeon;

		/// <summary>
		/// Milliseconds that must build up before Update rebuilds the light map. With 16 ms frames,
		/// lightMapMs is 96 after six frames and 112 after seven, so the seventh frame rebuilds.
		/// </summary>
		static int MAX_LIGHTMAP_AGE = 100;

		/// <summary>
		/// Subtracted from the player's view range when the player light is seeded. SetDungeon sets
		/// it from the level definition, or to 0 when there is none.
		/// </summary>
		public float darkness;

		Color debugColor = new Color(200, 100, 100, 180);

		/// <summary>
		/// Shared view state (visible rectangle, origin, movement) that is passed to every drawer
		/// call and to the effect factory.
		/// </summary>
		RenderState renderState = new RenderState();

		public bool showDebugMap;
		public bool showTransparentMap;

		MinimapScene minimapScene;

		/// <summary>
		/// Registers renderState with the effect factory before any drawer exists, so effects
		/// created later read the same view state.
		/// </summary>
		public GameRender() {
			// setting up render state 
			GraphicsEffectFactory.SetRenderState (renderState);
		}

		public void ToggleDebugMap() {
			showDebugMap = !showDebugMap;
		}

		/// <summary>
		/// Returns the new flag. Turning the map on rebuilds it 160 pixels wide, centred, 10 pixels
		/// from the top; with displayWidth 800 it starts at x = 320. Before Init, transparentMap is
		/// null, so only the flag changes.
		/// </summary>
		public bool ToggleTransparentMap() {

			showTransparentMap = !showTransparentMap;

			if (showTransparentMap) {
				Vector2 position = new Vector2 ((DrawingSettings.displayWidth - 160) / 2, 10);
				if (transparentMap != null) {
					transparentMap.PrepareMap (position, dungeon, mapDrawer);
				}
			}

			return showTransparentMap;
		}

		/// <summary>
		/// Each part is null-checked, so this can run before Init. Init calls it once every drawer
		/// and fontWrapper exist, which loads the font the first time.
		/// </summary>
		public void ReloadResources() {
			if (fontWrapper != null) {
				font = fontWrapper.GetFont ();
			}
			if (mapDrawer != null) {
				mapDrawer.ReloadResources ();
			}
			if (minimap != null) {
				minimap.ReloadResources ();
			}
			if (transparentMap != null) {
				transparentMap.ReloadResources ();
			}
			if (monsterLayer != null) {
				monsterLayer.ReloadResources ();
			}
			if (effectsProcessor != null) {
				effectsProcessor.ReloadResources ();
			}
		}

		/// <summary>
		/// A non-null spriteBatch marks Init as done, so later calls return at once. The effects
		/// processor is handed to GraphicsEffectFactory before the drawers are built. The minimap
		/// shares mapDrawer, so mapDrawer is built first.
		/// </summary>
		public void Init() {
			if (spriteBatch != null)
				return;


			itemGraphicsFactory = ItemGraphicsFactory.GetInstance ();

			effectsProcessor = new GraphicsEffectsProcessor ();
			GraphicsEffectFactory.Init (effectsProcessor);

			mapDrawer = new MapDrawer ();
			minimap = new MiniMap (mapDrawer);
			transparentMap = new TransparentMap ();
			monsterLayer = new MonsterLayerDrawer ();

			spriteBatch = SpriteBatchFactory.GetSpriteBatch();
			guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
			lightMapBatch = SpriteBatchFactory.GetSpriteBatch();

			fontWrapper = ContentProxy.GetBaseFont ();

			cache = new VisiblesCache ();


			minimapScene = new MinimapScene (minimap);
			SceneManager sm = SceneManager.GetInstance ();

			ReloadResources ();

			// The minimap scene is registered only if a SceneManager instance exists.
			if (sm != null) {
				sm.SetScene (SceneType.SCENE_MINIMAP, minimapScene);
			}
		}

		/// <summary>
		/// A null dungeon is ignored and the previous one stays bound. Every drawer is dereferenced
		/// here, so Init must have run. The visible rectangle is computed before cache.Update
		/// because the cache reads it from renderState. The static light map is rebuilt last, after
		/// the cache holds the new level.
		/// </summary>
		public void SetDungeon (Dungeon dungeon, DungeonDrawTile [,] mapLayer) {
			if (dungeon == null) {
				return;
			}

			this.dungeon = dungeon;
			mapDrawer.SetDungeon (dungeon, mapLayer);
			minimap.SetDungeon (dungeon);

			monsterLayer.SetDungeon (dungeon);

			// darkness



			LevelDefinition ld = dungeon.GetLevelDefinition ();
			LightMap lm = LightMap.GetInstance ();


			// Levels without a definition get no background light and no darkness.
			if (ld != null) {
				lm.SetBGLight (ld.backgoundLight);

				darkness = ld.darkness;
			}else {
				lm.SetBGLight (0);
				darkness = 0;
			}



			CenterByPlayer ();


			UpdatePlayerEquipmentGraphics (-1);

			cache.ReportCacheData ();
			cache.SetDungeon (dungeon);



			// renderstate shit
			renderState.GetVisibleRectangle (this.dungeon);
			cache.Update (dungeon, renderState);


			cache.PrepareBinds (dungeon);


			cache.ReportCacheData ();


			mapDrawer.UpdateStaticLightMap ();
		}





		public void CenterByPlayer() {
			renderState.CenterByPlayer (this.dungeon);
		}


		/// <summary>
		/// Walks the cached objects. Monster and item lights are added only when updateLight is
		/// set, because the light map was just cleared in StartUpdateLightMap. Adding them on other
		/// frames would pile light onto a map that was not reset. Decorations and the player
		/// animate on every call, and ladders need no update.
		/// </summary>
		public void UpdateMonstersAndObjects(int ms, bool updateLight) {
			// updating monsters
			monsterLayer.Update (ms);
			monsterLayer.UpdateMonsterDrawers(ms);

			LightMap lm = LightMap.GetInstance ();

			List<CachedObjectStruct> objects = cache.GetCachedObjects ();

			foreach (CachedObjectStruct cos in objects) {
				if (cos.obj == null)
					continue;

				switch (cos.objType) {
				case CachedObjectType.LADDER:
					continue;
					
				case CachedObjectType.MONSTER:
					if (!updateLight) {
						continue;
					}

					MonsterDrawerBind mdb = (cos.obj as MonsterDrawerBind);

					Monster m = mdb.monster;
					if (m == null)
						continue;

					// A light of zero or below adds nothing, so it is skipped.
					if (mdb.light <= 0.0f)
						continue;

					DungeonPos dp = m.GetPos ();
						
					lm.AddLightAtTile (dp, mdb.light);
						
						
					break;

				case CachedObjectType.ITEM:
					if (!updateLight) {
						continue;
					}
					ItemContainerBind idb = (cos.obj as ItemContainerBind);

					// Hidden items give off no light.
					if (idb.isHidden) {
						continue;
					}

					if (idb.light <= 0.0f) {
						continue;
					}

					
					lm.AddLightAtTile (idb.itemContainer.GetPos (), idb.light);
						
						
						
					break;
				case CachedObjectType.DECORATION_OBJECT:

						
					DecorationObjectBind dob = (cos.obj as DecorationObjectBind);

					if (dob.drawer == null) {
						continue;
					}
					dob.drawer.Update (ms);
						
						
					break;
				case CachedObjectType.PLAYER:
					monsterLayer.UpdatePlayer (ms);
					break;
				}
			}
		}

		/// <summary>
		/// Objects are drawn in the cache's list order, so that order decides which sprite covers
		/// which. Entries whose cast gives null are skipped. Teleport entries hold a boxed
		/// DungeonPos and are unboxed directly.
		/// </summary>
		public void RenderMonstersAndObjects(SpriteBatch batch, VisiblesCache cache) {

			List<CachedObjectStruct> objects = cache.GetCachedObjects ();

			foreach (CachedObjectStruct cos in objects) {
				if (cos.obj == null)
					continue;

				

				switch (cos.objType) {
				case CachedObjectType.LADDER:
					RenderLadder (batch, cos.obj as LadderBind);
					break;
				
				case CachedObjectType.MONSTER:
					MonsterDrawerBind mdb = (cos.obj as MonsterDrawerBind);

					Monster m = mdb.monster;
					if (m == null)
						continue;
					
					monsterLayer.RenderMonster (batch, mdb, renderState, 0);
					
					break;

				case CachedObjectType.DEAD_MONSTER:
					MonsterDrawerBind mdb2 = (cos.obj as MonsterDrawerBind);

					Monster m2 = mdb2.monster;

					if (m2 == null) {
						continue;
					}
					
					monsterLayer.RenderDeadMonster (batch, renderState, mdb2);
					
					break;

				case CachedObjectType.ITEM:
					ItemContainerBind idb = (cos.obj as ItemContainerBind);

					if (!idb.isHidden) {
						mapDrawer.RenderItem (batch, renderState, idb);
					}else {
						mapDrawer.RenderHiddenItem (batch, renderState, idb);
					}
					break;
				case CachedObjectType.DOOR:
					Door d = (cos.obj as Door);
					if (d == null) {
						continue;
					}
					mapDrawer.RenderClosedDoor (batch, renderState, d);
					break;
				case CachedObjectType.OPENED_DOOR:

					Door od = (cos.obj as Door);
					if (od == null) {
						continue;
					}
					mapDrawer.RenderOpenedDoor (batch, renderState, od);
					break;
				case CachedObjectType.DECORATION_OBJECT:

					DecorationObjectBind dob = (cos.obj as DecorationObjectBind);

					mapDrawer.RenderDungeonDecoration (batch, renderState, dob);

					break;
				case CachedObjectType.PLAYER:
					monsterLayer.RenderPlayer (batch, renderState);
					break;
				case CachedObjectType.DEAD_PLAYER:
					monsterLayer.RenderDeadPlayer (batch, renderState);
					break;
				case CachedObjectType.TRAP:
					Trap t = (cos.obj as Trap);
					if (t == null) {
						continue;
					}
					mapDrawer.RenderTrap (batch, renderState, t);
					break;

				case CachedObjectType.TELEPORT:
					DungeonPos tpos = (DungeonPos)cos.obj;

					mapDrawer.RenderTeleport (batch, renderState, tpos);
					break;
				}
			}
		}


		/// <summary>
		/// Invisible ladders are not drawn. A visible one is drawn at the bind's visualPos, not at
		/// the ladder's tile.
		/// </summary>
		public void RenderLadder(SpriteBatch sb, LadderBind bind) {
			if (bind.ladder.IsFlagSet (LadderFlags.LADDER_VISBLE) == false)
				return;

			bind.drawer.Draw (sb, bind.visualPos);
		}

		public GraphicsEffectsProcessor GetEffectsProcessor() {
			return effectsProcessor;
		}


		public void RenderMap(SpriteBatch sb){

			mapDrawer.Render (sb, renderState, cache);
		}

		public void RenderMonsters(SpriteBatch sb) {
			RenderMonstersAndObjects (sb, cache);
		}

		/// <summary>
		/// Bottom effects go into the main batch under the monsters. The other effects go into the
		/// light map batch, above the lighting.
		/// </summary>
		public void RenderEffects(SpriteBatch sb, bool isBottom) {

			if (!isBottom) {
				effectsProcessor.Draw (sb);
			}else {
				effectsProcessor.DrawBottomEffects (sb);
			}
		}

		public void RenderParticleEffects() {
			effectsProcessor.DrawParticleEffects();
		}

		public void RenderDebugInfo(SpriteBatch sb) {
			if (dungeon == null) {
				return;
			}
		}



		/// <summary>
		/// Draws in three batches in a fixed order: the world, then the light map on top of it,
		/// then the GUI batch. The GUI batch starts without DrawingSettings, so the view does not
		/// move it.
		/// </summary>
		public void Render() {

			if (renderState == null) {
				return;
			}

			// render normal sprite batch

			if (spriteBatch != null) {
				// starting drawing
				DrawingSettings.Begin (spriteBatch, renderState);

				// The map rectangle is recalculated from the current renderState before the map is
				// drawn.
				mapDrawer.CalculateRectangle(renderState);

				// rendering map
				RenderMap (spriteBatch);
				// Render Effects
				RenderEffects (spriteBatch, true);

				RenderMonsters(spriteBatch);
				spriteBatch.End ();
			}



			// render particle shit
			RenderParticleEffects();

			// render light map

			DrawingSettings.Begin (lightMapBatch, renderState);
			mapDrawer.RenderLightMap (lightMapBatch, renderState, cache);

			// Render Effects
			RenderEffects(lightMapBatch, false);

			lightMapBatch.End ();



			guiSpriteBatch.Begin(SpriteSortMode.Deferred,
				BlendState.NonPremultiplied);

			if (showDebugMap) {
				minimap.DrawDebugMap (guiSpriteBatch);
			}

			if (showTransparentMap) {
				transparentMap.Draw (guiSpriteBatch);
			}


			RenderDebugInfo (guiSpriteBatch);

			guiSpriteBatch.End ();
		}



		public void StopHandlePlayerAction() {
			renderState.StopHandling ();

		}

		/// <summary>
		/// The result is inverted: it returns false when renderState accepts the direction and
		/// starts handling it, and true when it refuses.
		/// </summary>
		public bool HandlePlayerAction(Direction dir) {


			if (renderState.StartHandling (dir)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Recomputes the visible rectangle before refilling the cache, then rebuilds the
		/// transparent map at the same spot ToggleTransparentMap uses.
		/// </summary>
		public void UpdateCache() {
			renderState.GetVisibleRectangle (this.dungeon);
			cache.Update (dungeon, renderState);

			// update transparent map stuff

			Vector2 position = new Vector2 ((DrawingSettings.displayWidth - 160) / 2, 10);
			transparentMap.PrepareMap (position, dungeon, mapDrawer);
		}



		public void RemoveItemFromCache(ItemContainer itemContainer) {
			cache.RemoveItemFromeCache (itemContainer);
		}



		public RenderState GetRenderState() {
			return renderState;
		}

		public void AddEffect(GraphicsEffect g, GameEvent ge) {
			if (effectsProcessor != null) {
				effectsProcessor.Add (g, ge);
			}
		}

		public HeroDrawer GetHeroDrawer() {
			return monsterLayer.GetPlayerDrawer ();
		}

		public void UpdatePlayerEquipmentGraphics(int num) {
			HeroDrawer hd = monsterLayer.GetPlayerDrawer ();
			if (hd != null) {
				hd.UpdateEquipmentGraphics (num);
			}
		}



		public bool IsMoving() {
			return renderState.IsMoving ();
		}

		public void SetPlayerMoving (bool toSet) {
			if (monsterLayer == null)
				return;

			monsterLayer.SetMoving (toSet);
		}

		public void UpdateMonsterDrawers() {
			monsterLayer.UpdateMonsterDrawers(true);
		}

		/// <summary>
		/// First half of a light rebuild: it moves the origin, clears the map and sizes it to the
		/// visible rectangle, then seeds the player light. With view range 6 and darkness 2 the
		/// player adds 4. If darkness is at least the view range, no player light is added.
		/// </summary>
		public void StartUpdateLightMap(LightMap lightMap) {
			this.renderState.GetVisibleRectangle (this.dungeon);
			lightMap.SetOrg (renderState.orgX, renderState.orgY);
			lightMap.Clear ();
			lightMap.Init (renderState.visibleRectangle);

			if (dungeon != null) {
				Monster p = dungeon.GetPlayer ();
				DungeonPos dp = p.GetValidPos ();

				float playerLight = p.GetViewRange () - darkness;

				if (playerLight > 0) {
					lightMap.AddLightAtTile (dp, playerLight);
				}
			}
				
		}

		/// <summary>
		/// Second half of a light rebuild: it adds decoration lights from the map layer, builds the
		/// map, then makes sure the player's tile has a minimum light. Callers add effect and
		/// object lights between StartUpdateLightMap and this call.
		/// </summary>
		public void UpdateLightMap(LightMap lightMap) {
			lightMap.UpdateDecorLights (mapDrawer.GetMapLayer (), dungeon.GetMap ());
			lightMap.BuildLightMap ();
		
			if (dungeon != null ) {
				Monster p = dungeon.GetPlayer ();
				lightMap.MinimumLightForPlayer (p.GetPos());
			}
		}

		/// <summary>
		/// Milliseconds since the last light map rebuild; Update resets it to 0 after each rebuild.
		/// </summary>
		int lightMapMs;

		public MapDrawer GetMapDrawer() {
			return mapDrawer;
		}

		// mostly for re-rendering of light
		public void EndTurnUpdateLightMap() {

			// Rebuilds at once, whatever time has built up. Passing 0 ms means effects and
			// animations do not advance while their lights are refreshed.
			LightMap lm = LightMap.GetInstance ();

			this.StartUpdateLightMap (lm);
			effectsProcessor.UpdateLightMap (lm, 0);
			UpdateMonstersAndObjects (0,true);
			this.UpdateLightMap (lm);



		}

		/// <summary>
		/// Advances the render state every frame. On a rebuild frame, the effects get the full time
		/// built up since the last rebuild, not just this frame's ms.
		/// </summary>
		public void Update(int ms) {

			renderState.UpdateFrame (ms);

			bool updateLight = false;

			lightMapMs += ms;

			LightMap lm = LightMap.GetInstance ();

			updateLight = lightMapMs > MAX_LIGHTMAP_AGE;

			if (updateLight) {


				this.StartUpdateLightMap (lm);
				effectsProcessor.UpdateLightMap (lm, lightMapMs);


			}

			UpdateMonstersAndObjects (ms, updateLight);
			effectsProcessor.Update (ms);

	
			if (mapDrawer != null) {
				mapDrawer.Update(ms);
			}

			// The rebuild is finished only after the objects and effects have added their lights.
			// The reset makes the next rebuild wait for more than MAX_LIGHTMAP_AGE ms again.
			if (updateLight) {
				this.UpdateLightMap (lm);
				lightMapMs = 0;
			}



		}
	}
}
