/*
 * Picks one of a few fixed rendering presets from the device's pixel size and screen diagonal,
 * then copies it into shared static settings. From the virtual target resolution to the real
 * window it derives the scale, the viewport and the pointer mapping. SetDimensions must run first,
 * because the resolution updates divide by targetWidth/targetHeight and compare against
 * targetAspectRatio. Window changes go through UpdateDisplayResolution, which letterboxes or
 * pillarboxes into nonscaledViewport and rebuilds transformMatrix. RenderState keeps per-view
 * camera state: the top-left tile, the pixel scroll while a one-tile move animates over
 * maxTurnFrameMs, and a translation matrix combined with transformMatrix for the Begin overload
 * that takes it.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Dugen;

namespace TellaNor
{
	/// <summary>
	/// One rendering configuration: sprite tile size in pixels, the three monster zoom levels, the
	/// virtual resolution the game lays out against, the diagonal in inches used for matching, and
	/// a GUI asset subdirectory.
	/// </summary>
	internal struct DrawingPreset
	{
		public int spriteWidth;
		public int spriteHeight;
		public float smallZoom;
		public float zoom;
		public float zoomForBig;
		public int targetWidth;
		public int targetHeight;
		public float targetAspectRatio;
		public float inches;
		public string dir;
		public float guiZoom;
		public bool desktopVersion;			

		public DrawingPreset (int spriteWidth, int spriteHeight, float smallZoom, float zoom, float zoomForBig, int targetWidth, int targetHeight, float inches, float guiZoom, string dir, bool desktopVersion)
		{
			this.spriteHeight = spriteHeight;
			this.spriteWidth = spriteWidth;
			this.targetHeight = targetHeight;
			this.targetWidth = targetWidth;
			this.zoom = zoom;
			this.zoomForBig = zoomForBig;
			this.smallZoom = smallZoom;
			this.dir = dir;
			this.inches = inches;
			this.guiZoom = guiZoom;
			// Computed once here so ChoosePreset can compare ratios directly; 1366x768 gives about
			// 1.779 and 800x480 about 1.667.
			this.targetAspectRatio = (float)targetWidth / (float)targetHeight;
			this.desktopVersion = desktopVersion;
		}
	}

	internal class DrawingSettings
	{	
		public const int maxTurnFrame = 15;
		public const int maxEffectFrame = 12;
		public const int maxFinishFrame = 0;
		public const int msPerFrame = 33;
		public const float msPerFrameFloat = 33.0f;
		public const float msPerFrame1x = 0.03f;

		/// <summary>
		/// A move lasts 15 frames of 33 ms, which is 495 ms; the effect span is 12 × 33 = 396 ms.
		/// </summary>
		public const int maxTurnFrameMs = maxTurnFrame * msPerFrame;
		public const int maxEffectFrameMs = maxEffectFrame * msPerFrame;

		/// <summary>
		/// Order matters: ChoosePreset starts from index 0, and a later entry replaces the current
		/// best only when it is strictly closer in inches, so the first entry is also the fallback.
		/// </summary>
		public static DrawingPreset[] presets = new DrawingPreset[] {
			new DrawingPreset( 96, 63, 0.50f, 0.75f, 1.0f, 1366, 768, 6.5f, 1.0f, "1366x768/", true),
			new DrawingPreset( 96, 63, 0.50f, 0.75f, 1.0f, 800,  480,  3.0f, 1.0f, "", 			 false),
			new DrawingPreset(128, 84, 0.75f, 1.0f,  1.33f, 1366, 768, 4.0f, 1.6f,  "1366x768-hdpi/", false)
		};

		/// <summary>
		/// These defaults match the 800x480 entry until SetDimensions overwrites them; the _2
		/// fields hold halves rounded down, e.g. 63 / 2 = 31.
		/// </summary>
		public static int spriteWidth = 96;
		public static int spriteWidth_2 = 48;
		public static int spriteHeight = 63;
		public static int spriteHeight_2 = 31;
		/// <summary>
		/// SetDimensions sets this to spriteWidth, so a full monster is as tall as a tile is wide
		/// (96 or 128), and spriteHeightRest becomes that minus spriteHeight (33 or 44).
		/// </summary>
		public static int spriteHeightFull = 96;
		// for moving vertically for download X monsters full height - only rest is displayed
		public static int spriteHeightRest = 33;
		public static float zoom = 0.75f;
		public static float basicZoom = 1.00f;
		public static float guiZoom = 1.0f;
		public static int targetWidth = 800;
		public static int targetHeight = 480;
		public static int widthInTiles = 20;
		public static int heightInTiles = 20;
		public static int targetWidth_2 = 0;
		public static int targetHeight_2 = 0;
		/// <summary>
		/// After UpdateDisplayResolutionBase these are the inverse of scaleX/scaleY, mapping
		/// display pixels back to target pixels; mouseOffsetX/Y hold the box offset in window
		/// pixels.
		/// </summary>
		public static float mouseScaleX = 1.0f;
		public static float mouseScaleY = 1.0f;
		public static float scaleX = 1.0f;
		public static float scaleY = 1.0f;
		/// <summary>
		/// Indexed small, normal, big; SetDimensions fills them with the chosen preset's smallZoom,
		/// zoom and zoomForBig.
		/// </summary>
		public static float[] monsterSize = { 0.5f, 0.75f, 1.0f };
		public static Vector2 playerScreenPos = Vector2.Zero;
		public static string guiSubDir = "";
		public static bool desktopVersion = false;
		public static int displayWidth = 800;
		public static int displayHeight = 480;
		/// <summary>
		/// nonscaledViewport is the boxed game area in window pixels; restofViewport is only set
		/// for the Snap1Quarter letterbox and covers the strip below the box.
		/// </summary>
		public static Viewport nonscaledViewport = new Viewport();
		public static Viewport restofViewport = new Viewport();
		public static bool useViewport = false;
		public static int mouseOffsetX = 0;
		public static int mouseOffsetY = 0;
		public static float targetAspectRatio = 1.0f;
		/// <summary>
		/// Scales target coordinates to the display; UpdateDisplayResolutionBase rebuilds it, and
		/// it keeps its default value until the first call.
		/// </summary>
		public static Matrix transformMatrix;

		/// <summary>
		/// Applies three criteria in a fixed priority. A preset is taken only if its aspect
		/// difference and its summed width-plus-height difference are both no larger than the
		/// current best, and its inch difference is strictly smaller. Example: at 1366x768 and 4.0
		/// in, entry 0 matches ratio and size exactly with an inch gap of 2.5 and is taken. Entry 1
		/// has a ratio gap of about 0.11 and is skipped. Entry 2 matches ratio and size with gap 0
		/// and wins. 800x480 at 3.0 in picks entry 1 the same way.
		/// </summary>
		public static DrawingPreset ChoosePreset(int width, int height, float inches)
		{
			float aspectRatio = (float)width / (float)height;
			int bestIndex = 0;
			// Seeded from entry 0 so that the loop, which also visits index 0, accepts it whenever
			// its inch gap is under 100.
			float bestDistance = Math.Abs (presets [0].targetAspectRatio - aspectRatio);

			// is this maybe an tablet?
			float bestInchDistance = 100.0f;
			float bestScaleDistance = Math.Abs (width - presets [0].targetWidth) + Math.Abs (height - presets [0].targetHeight);

			for (int index = 0; index < presets.Length; index++) {
				float dist = Math.Abs (presets [index].targetAspectRatio - aspectRatio);

				if (dist <= bestDistance) {
					float scaleDist = Math.Abs (width - presets [index].targetWidth) + Math.Abs (height - presets [index].targetHeight);				

					if (scaleDist <= bestScaleDistance)
					{
						float inchDist = Math.Abs (presets [index].inches - inches);

						if (inchDist < bestInchDistance) {
							bestInchDistance = inchDist;
							bestDistance = dist;
							bestIndex = index;
							bestScaleDistance = scaleDist;
						}
					}
				}
			}

			return presets [bestIndex];
		}

		/// <summary>
		/// Copies the chosen preset into the statics and derives the halves and tile counts; call
		/// it before any resolution update, since those read targetWidth, targetHeight and
		/// targetAspectRatio.
		/// </summary>
		public static void SetDimensions(int width, int height, float inches)
		{
			DrawingPreset chosenPreset = ChoosePreset (width, height, inches);

			// any gfx dependant settings
			guiSubDir = chosenPreset.dir;
			spriteWidth = chosenPreset.spriteWidth;
			spriteHeight = chosenPreset.spriteHeight;
			zoom = chosenPreset.zoom;
			basicZoom = chosenPreset.zoomForBig;
			targetWidth = chosenPreset.targetWidth;
			targetHeight = chosenPreset.targetHeight;

			spriteWidth_2 = spriteWidth / 2;
			spriteHeight_2 = spriteHeight / 2;
			spriteHeightFull = spriteWidth;
			spriteHeightRest = spriteHeightFull - spriteHeight;

			monsterSize [0] = chosenPreset.smallZoom;
			monsterSize [1] = chosenPreset.zoom;
			monsterSize [2] = chosenPreset.zoomForBig;

			targetWidth_2 = targetWidth / 2;
			targetHeight_2 = targetHeight / 2;

			targetAspectRatio = chosenPreset.targetAspectRatio;
			guiZoom = chosenPreset.guiZoom;

			// The extra tile covers a partial column and row: 800/96 = 8 gives 9 and 480/63 = 7
			// gives 8, while the hdpi entry gives 1366/128 = 10 → 11 and 768/84 = 9 → 10.
			widthInTiles = 1 + targetWidth / spriteWidth;
			heightInTiles = 1 + targetHeight / spriteHeight;

			desktopVersion = chosenPreset.desktopVersion;
		}

		/// <summary>
		/// Recomputes the pointer scales for a window of w by h pixels relative to the target size,
		/// multiplied by the current scaleX/scaleY.
		/// </summary>
		public static void UpdateMouseScales(float w, float h)
		{
			mouseScaleX = scaleX * targetWidth / w;
			mouseScaleY = scaleY * targetHeight / h;
		}

		/// <summary>
		/// rw and rh are only logged. Example: an 800x480 target on a 1600x960 display gives a
		/// scale of 2 and a mouse scale of 0.5.
		/// </summary>
		public static void UpdateDisplayResolutionBase(int w, int h, int rw, int rh)
		{
			Logger.Log ("Setting resolution: {0}x{1}, real {2}x{3}", w, h, rw, rh);
			displayWidth = w;
			displayHeight = h;			

			scaleX = (float)displayWidth / (float)targetWidth;
			scaleY = (float)displayHeight / (float)targetHeight;

			transformMatrix = Matrix.CreateScale (scaleX, scaleY, 1.0f);

			mouseScaleX = 1.0f / scaleX;
			mouseScaleY = 1.0f / scaleY;
		}

		/// <summary>
		/// Used when no box is needed: the game fills the whole window, with no pointer offset and
		/// a full-size viewport.
		/// </summary>
		public static void UpdateDisplayResolutionNativeAspectRatio (float newWidth, float newHeight)
		{				
			UpdateDisplayResolutionBase((int)newWidth, (int)newHeight, (int)newWidth, (int)newHeight);
			mouseOffsetX = 0;
			mouseOffsetY = 0;
			nonscaledViewport = new Viewport (0, 0, (int)newWidth, (int)newHeight);
			useViewport = true;
		}

		public static void UpdateDisplayResolution(float newWidth, float newHeight, WindowState wState)
		{
			mouseOffsetX = 0;
			mouseOffsetY = 0;

			float newAspectRatio = newWidth / newHeight;

			// use the "barely different aspect" case for 800x480 and 1366x768
			if (Math.Abs (newAspectRatio - targetAspectRatio) < 0.01) {
				UpdateDisplayResolutionNativeAspectRatio (newWidth, newHeight);
				return;
			}
				
			/*
			 * Detect the best fit. Two cases possible: 
			 * A) our new height is the limiting factor => letter boxed
			 * B) our new width is the limiting factor => pillar boxed
			 */

			// the height limiting factor basically means reducing the size of the width
			int taskBarHeight = (int)newHeight;
			int newRealWidth = (int)newWidth;
			// Despite the name, this is the height the game area needs when it spans the full
			// window width; if that fits, the window has spare rows and the picture is
			// letterboxed.
			float possibleNewWidth = newWidth / targetAspectRatio;

			int boxedwidth;
			int colOffset, rowOffset;
			// 800x480 => 800x325 => row Offset: 77
			if (possibleNewWidth <= newHeight) {
				boxedwidth = (int)possibleNewWidth;				
				colOffset = 0;
				// A quarter snap pins the box to the top, so the remaining strip below can become
				// restofViewport.
				if (wState == WindowState.Snap1Quarter) {
					rowOffset = 0;
				} else {
					rowOffset = (taskBarHeight - boxedwidth) / 2;
				}

				int missingForFullOffset = taskBarHeight - (rowOffset + boxedwidth);
				// With no offset and no leftover rows the box already fills the window, so the
				// full-window path is used instead.
				if (rowOffset == 0 && missingForFullOffset == 0) {
					UpdateDisplayResolutionNativeAspectRatio (newWidth, newHeight);
					return;
				}

				// move our mouse returns to nonscaled view
				mouseOffsetY = rowOffset;

				// create non scaled viewport
				nonscaledViewport = new Viewport (0, rowOffset, newRealWidth, boxedwidth); 

				if (wState == WindowState.Snap1Quarter) {
					restofViewport = new Viewport (0, boxedwidth, newRealWidth, taskBarHeight - boxedwidth);
				}

				// update our display width and height
				UpdateDisplayResolutionBase(newRealWidth, boxedwidth, newRealWidth, taskBarHeight);
				useViewport = true;

				return;
			}

			// This is the width the game area needs at full window height; it is reached only when
			// the letterbox test failed, meaning the window is wider than the target ratio.
			float possibleNewHeight = newHeight * targetAspectRatio;

			if (possibleNewHeight <= newWidth) {
				int boxheight = (int)possibleNewHeight;
				// Centres the pillarbox: the 800x480 preset in a 1200x480 window gives a box about
				// 800 wide and about 200 pixels free on each side.
				colOffset = (newRealWidth - boxheight) / 2;
				rowOffset = 0;

				int missingForFullOffset = newRealWidth - (colOffset + boxheight);

				if (colOffset == 0 && missingForFullOffset == 0) {
					UpdateDisplayResolutionNativeAspectRatio (newWidth, newHeight);
					return;
				}

				// move our mouse returns to nonscaled view
				mouseOffsetX = colOffset;

				// create non scaled viewport
				nonscaledViewport = new Viewport (colOffset, 0, boxheight, taskBarHeight);

				// update our display width and height
				UpdateDisplayResolutionBase(boxheight, taskBarHeight, newRealWidth, taskBarHeight);
				useViewport = true;

				return;
			}

			// Reached only when neither fit test passes; the game then fills the whole window.
			UpdateDisplayResolutionNativeAspectRatio (newWidth, newHeight);
		}

		/// <summary>
		/// Draws in target coordinates scaled to the display, using non-premultiplied blending.
		/// </summary>
		public static void Begin(SpriteBatch batch)
		{
			batch.Begin (SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, transformMatrix);
		}

		/// <summary>
		/// The view's translation matrix already includes the display scale, so world pixel
		/// positions are drawn relative to the camera.
		/// </summary>
		public static void Begin(SpriteBatch batch, RenderState rState)
		{			
			batch.Begin (SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, rState.translationMatrix);
		}

		public static void BeginAlphaBlend(SpriteBatch batch)
		{
			batch.Begin (SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, transformMatrix);
		}

		/// <summary>
		/// With the identity transform, coordinates are raw display pixels, unaffected by scale or
		/// camera.
		/// </summary>
		public static void BeginAlphaBlendIdentity(SpriteBatch batch)
		{
			batch.Begin (SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, Matrix.Identity);
		}
	}

	/// <summary>
	/// Camera and move-animation state for one view of the dungeon; orgX/orgY is the top-left tile,
	/// and windowsPos is the pixel scroll derived from it on each update.
	/// </summary>
	public class RenderState
	{
		public Direction moveDirection = Direction.NONE;
		/// <summary>
		/// Counts milliseconds since the move began, not frames; it is -1 until the first move or
		/// reset.
		/// </summary>
		public int turnFrame = -1;
		public int turnFinishFrame = -1;
		public int orgX = 0;
		public int orgY = 0;
		public bool moving = false;
		public bool turnFinish = false;
		public int moveOffsetX = 0;
		public int moveOffsetY = 0;
		public Vector2 windowsPos = Vector2.Zero;
		public Vector2 offsetPos = Vector2.Zero;
		public Vector2 oldWindowsPos = Vector2.Zero;
		public float monsterPathShare = 0.0f;
		public int monsterPathShareWidth = 0;
		public int monsterPathShareHeight = 0;

		public int frame = 0;
		public int frameCounter = 0;
		
		public DungeonRectangle visibleRectangle = new DungeonRectangle (0, 0, 5, 5);

		public int startOffsetX = 0;
		public int startOffsetY = 0;

		public Matrix translationMatrix;

		// only used for drawing hazards etc in update
		public int offX;
		public int offY;

		public Vector2 GetWindowPosition()
		{
			return windowsPos;
		}

		/// <summary>
		/// Subtracts the camera position before applying DrawingSettings.transformMatrix, so the
		/// result maps world pixels straight to display pixels.
		/// </summary>
		public void UpdateTranslationMatrix (Vector2 wndPos)
		{
			translationMatrix =  Matrix.CreateTranslation (new Vector3 (-wndPos.X, -wndPos.Y, 0));
			translationMatrix *= DrawingSettings.transformMatrix;
		}

		/// <summary>
		/// Rebuilds the matrix only when windowsPos differs from oldWindowsPos.
		/// </summary>
		public void UpdateMatrix ()
		{
			if (windowsPos != oldWindowsPos) {
				UpdateTranslationMatrix (windowsPos);
			}
		}

		public void ResetTurnFrame()
		{
			turnFrame = 0;
		}

		public bool IsMoving()
		{
			return moving || turnFinish;
		}

		/// <summary>
		/// Sets orgX/orgY so the player sits in the middle column and row, and records where the
		/// player's sprite is drawn on screen. Example with 96x63 tiles on 800x480: 8 columns
		/// become 9 and 7 rows stay 7, so orgX = px − 4 and orgY = py − 3. playerScreenPos is (352,
		/// 209), startOffsetX = 352 − 4·96 = −32 and startOffsetY = 209 − 3·63 = 20. Nothing
		/// changes when the dungeon has no player.
		/// </summary>
		public void CenterByPlayer(Dungeon dungeon)
		{		
			int tilesWidth = DrawingSettings.targetWidth / DrawingSettings.spriteWidth;
			int tilesHeight = DrawingSettings.targetHeight / DrawingSettings.spriteHeight;

			// An odd column count leaves an equal number of tiles on both sides of the player.
			if (tilesWidth % 2 == 0) {
				tilesWidth++;
			}

			Monster mon = dungeon.GetPlayer ();
			if (mon != null) {				
				this.orgX = mon.GetPosX () - tilesWidth / 2;
				this.orgY = mon.GetPosY () - tilesHeight / 2;

				// where should left/top be when moving?
				DrawingSettings.playerScreenPos = new Vector2( DrawingSettings.targetWidth_2 - DrawingSettings.spriteWidth_2,
					                                            DrawingSettings.targetHeight_2 - DrawingSettings.spriteHeight_2);

				this.startOffsetX = (int)(DrawingSettings.playerScreenPos.X - (tilesWidth / 2) * DrawingSettings.spriteWidth);
				this.startOffsetY = (int)(DrawingSettings.playerScreenPos.Y - (tilesHeight / 2) * DrawingSettings.spriteHeight);
			}
		}

		/// <summary>
		/// Derives windowsPos from orgX/orgY and the start offsets, adding a partial-tile scroll
		/// while moving. When the elapsed time reaches maxTurnFrameMs, the origin steps one tile
		/// and the direction is cleared. The offset switch below then leaves the start offsets in
		/// place, so the scroll snaps to the new tile.
		/// </summary>
		private void UpdateMovingFrame(int ms)
		{			
			this.moveOffsetX = startOffsetX;
			this.moveOffsetY = startOffsetY;

			if (moving) {			
				turnFrame += ms;
				if (turnFrame >= DrawingSettings.maxTurnFrameMs) {
					switch (moveDirection) {
					case Direction.NONE:
						break;
					case Direction.NORTH:
						orgY--;
						break;
					case Direction.SOUTH:
						orgY++;
						break;
					case Direction.WEST:
						orgX--;
						break;
					case Direction.EAST:
						orgX++;
						break;
					}
					moveDirection = Direction.NONE;
					moving = false;
					turnFinish = true;
					turnFinishFrame = -1;

					moveOffsetX = startOffsetX;
					moveOffsetY = startOffsetY;
				}

				// Multiplying before dividing keeps integer precision: after 165 ms on a 96-wide
				// tile, 96·165/495 = 32 pixels, whereas dividing first would give 0.
				offY = DrawingSettings.spriteHeight * turnFrame / (DrawingSettings.maxTurnFrameMs);
				offX = DrawingSettings.spriteWidth * turnFrame / (DrawingSettings.maxTurnFrameMs);

				// Moving east subtracts from moveOffsetX, which raises windowsPos.X, so the camera
				// scrolls along with the step; north adds to moveOffsetY and lowers windowsPos.Y.
				switch (moveDirection) {
				case Direction.NORTH:
					moveOffsetY = startOffsetY + offY;
					break;
				case Direction.SOUTH:
					moveOffsetY = startOffsetY - offY;
					break;
				case Direction.WEST:
					moveOffsetX = startOffsetX + offX;
					break;
				case Direction.EAST:
					moveOffsetX = startOffsetX - offX;
					break;
				default:
					break;
				}

				// This is the fraction of the step done, e.g. 165/495 ≈ 0.33, which gives a
				// monsterPathShareWidth of 32 on a 96-pixel tile.
				monsterPathShare = (float)(turnFrame) / (DrawingSettings.maxTurnFrameMs);

				offsetPos.X = orgX * DrawingSettings.spriteWidth;
				offsetPos.Y = orgY * DrawingSettings.spriteHeight;

				windowsPos.X = offsetPos.X - moveOffsetX;
				windowsPos.Y = offsetPos.Y - moveOffsetY;

				monsterPathShareWidth = (int)(monsterPathShare * DrawingSettings.spriteWidth);
				monsterPathShareHeight = (int)(monsterPathShare * DrawingSettings.spriteHeight);
			} else {
				offsetPos.X = orgX * DrawingSettings.spriteWidth;
				offsetPos.Y = orgY * DrawingSettings.spriteHeight;

				windowsPos.X = offsetPos.X - startOffsetX;
				windowsPos.Y = offsetPos.Y - startOffsetY;
				monsterPathShareWidth = 0;
				monsterPathShareHeight = 0;
			}
			UpdateMatrix ();
		}			

		/// <summary>
		/// turnFinishFrame is -1 when a move completes and is raised to 0 in the same UpdateFrame
		/// call; that equals maxFinishFrame, so turnFinish is cleared before UpdateFrame returns.
		/// </summary>
		private void UpdateFinishFrames(int ms)
		{
			if (turnFinish) {
				turnFinishFrame++;
				if (turnFinishFrame == DrawingSettings.maxFinishFrame) {
					turnFinish = false;
				}
			}
		}

		/// <summary>
		/// Order matters: the moving step sets turnFinish, and the finish step then counts it down.
		/// </summary>
		public void UpdateFrame(int ms)
		{
			UpdateMovingFrame (ms);
			UpdateFinishFrames(ms);
		}

		/// <summary>
		/// While a move is in progress, any real direction is refused and false is returned.
		/// Direction.NONE is still accepted and restarts the timer with no direction, so the view
		/// stays on the current tile until the timer runs out.
		/// </summary>
		public bool StartHandling(Direction dir)
		{
			if (moving) {
				if (dir != Direction.NONE) {
					return false;
				}
			}

			this.turnFrame = 0;
			this.moveDirection = dir;
			this.moving = true;
			return true;
		}

		/// <summary>
		/// Cancels without shifting orgX/orgY, so the next update snaps back to the current tile.
		/// </summary>
		public void StopHandling()
		{
			this.turnFrame = 0;
			this.moveDirection = Direction.NONE;
			this.moving = false;
		}

		/// <summary>
		/// Computes the tile bounds to draw: two tiles before the origin and three past the visible
		/// tile count, clamped to 0 and to the dungeon width and height. Example: orgX = −4 with 9
		/// tiles across gives x = −6, clamped to 0, and maxx = 8. Without a dungeon, a fixed 0..5
		/// square is used.
		/// </summary>
		public void GetVisibleRectangle(Dungeon dungeon)
		{
			if (dungeon == null) {
				this.visibleRectangle.x = 0;
				this.visibleRectangle.y = 0;
				this.visibleRectangle.maxx = 5;
				this.visibleRectangle.maxy = 5;
				return;
			}
			
			this.visibleRectangle.x = orgX - 2;
			this.visibleRectangle.y = orgY - 2;
			this.visibleRectangle.maxx = orgX + DrawingSettings.widthInTiles + 3;
			this.visibleRectangle.maxy = orgY + DrawingSettings.heightInTiles + 3;

			int width = dungeon.GetWidth ();
			int height = dungeon.GetHeight ();

			if (this.visibleRectangle.x < 0) {
				this.visibleRectangle.x = 0;
			}
			if (this.visibleRectangle.maxx >= width) {
				this.visibleRectangle.maxx = width;
			}

			if (this.visibleRectangle.y < 0) {
				this.visibleRectangle.y = 0;
			}
			if (this.visibleRectangle.maxy >= height) {
				this.visibleRectangle.maxy = height;
			}
		}
	}
}
