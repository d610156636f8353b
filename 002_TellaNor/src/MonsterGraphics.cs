/*
 * Holds the artwork for one monster type: four still frames by direction, a 4×4 table of
 * SpriteDrawers by action state and direction, and a texture loaded on demand. The table is filled
 * mostly in row 0 through SetSpriteDrawer, then InitializeRest makes empty rows share existing
 * drawers. Because entries can be the same object, ReportRequireAssets and UpdateSpriteDrawerFrame
 * skip shared entries so each drawer is handled once. Copy gives an instance its own drawer
 * objects but shares the frames and texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Dugen;

namespace TellaNor
{
	/// <summary>
	/// The constructor sets the source to a 128×128 rectangle at the texture origin.
	/// </summary>
	public struct ImageFrame{
		public Rectangle source;
		public SpriteEffects effect;
		public ImageFrame(SpriteEffects effect){
			this.effect =effect;
			this.source = new Rectangle(0, 0, 128, 128);
		}
	}
	public class MonsterGraphics
	{
		public string name;
		public ImageFrame[] view;
		public SpriteDrawer[,] spriteDrawer;
		public Texture2DWrapper textureWrapper;
		public Texture2D texture;
		public string textureName;
		public float scale = 1.0f;
		public MonsterGraphics (int positions)
		{
			// Four frames and four rows of four drawers; the positions argument does not change
			// these sizes.
			this.view = new ImageFrame[4];
			this.spriteDrawer = new SpriteDrawer[4,4];
			this.texture = null;
			this.textureWrapper = null;
			this.textureName = null;
			this.name = null;
		}
		/// <summary>
		/// Leaves view and spriteDrawer null, so Copy or direct assignment must fill them before
		/// other methods index them.
		/// </summary>
		public MonsterGraphics(){
		}
		public MonsterGraphics(MonsterGraphics other){
			this.Copy(other);
			// The copy keeps no name of its own.
			this.name = null;
		}
		public void Copy(MonsterGraphics graphics){
			// The view array is shared, so SetSpriteFrame on either object changes both.
			this.view = graphics.view;
			this.textureName = graphics.textureName;
			this.texture = graphics.texture;
			this.textureWrapper = graphics.textureWrapper;
			this.scale = graphics.scale;
			// Each entry becomes a new object, so rows that shared a drawer in the source no
			// longer share it here and are all updated separately.
			this.spriteDrawer = new SpriteDrawer[4,4];
			for (int i = 0; i < 4; i++) {
				for (int j = 0; j < 4; j++) {
					this.spriteDrawer [i,j] = new SpriteDrawer(graphics.spriteDrawer [i,j]);
				}
			}
		}
		public void SetSpriteFrame (Direction dir, ImageFrame frame)
		{
			this.view [(int)dir] = frame;
		}
		public void SetSpriteDrawer (MonsterActionState state, Direction dir, SpriteDrawer drawer)
		{
			// ACTION_ALL is stored in row 0, the row other states fall back to.
			if (state == MonsterActionState.ACTION_ALL) {
				this.spriteDrawer [0,(int)dir] = drawer;
			} else {
				this.spriteDrawer [(int)state, (int)dir] = drawer;
			}
		}
		public void InitializeRest ()
		{
			// Rows 1 and 2 are filled from row 0 first, so row 3 can then take row 2 even when
			// that is row 0's drawer.
			for (int i = 1; i < 3; i++) {
				for (int j = 0; j < 4; j++) {
					if (this.spriteDrawer [i,j] == null)
						this.spriteDrawer [i,j] = this.spriteDrawer [0,j];
				}
			}
			for (int i = 0; i < 4; i++) {
				if (this.spriteDrawer [3,i] ==null)
					this.spriteDrawer [3,i] = this.spriteDrawer [2,i];
			}
		}
		public void InitTexture ()
		{
			// Loads only once; a wrapper already fetched is reused when the texture is still null.
			if (this.texture == null && this.textureName!=null) {
				if (this.textureWrapper == null) {
					this.textureWrapper = ContentProxy.GetTexture2D (this.textureName, false);
				}
				if (this.textureWrapper != null) {
					this.texture = this.textureWrapper.GetTexture ();
				}
			}
		}
		public void ReportRequireAssets()
		{
			if (this.textureName != null) {
				ContentProxy.RequireAsset (this.textureName, AssetType.ASSET_TEXTURE2D);
			}
			for (int i = 0; i < 4; i++) {
				if ( this.spriteDrawer[0, i] !=null)
					this.spriteDrawer[0, i].ReportRequiredAssets ();
			}
			for (int i = 1; i <= 3; i++) {
				for (int j = 0; j < 4; j++) {
					// Identity comparison: entries shared with row 0 were already reported in the
					// loop above.
					if (this.spriteDrawer [i,j] != this.spriteDrawer [0,j]) {
						this.spriteDrawer[i, j].ReportRequiredAssets ();
					}
				}
			}
		}

		public void UpdateSpriteDrawerFrame (int ms)
		{
			for (int i = 0; i < 4; i++) {
				if (this.spriteDrawer [0, i] != null) {
					this.spriteDrawer [0, i].Update (ms);
				}
			}
			for (int i = 0; i < 4; i++) {
				for (int j = 0; j < 4; j++) {
					// Row 0 always matches itself and is skipped here, and row 3 is skipped when
					// it shares row 2; with only row 0 set, just its four drawers advance.
					if (this.spriteDrawer [i, j] != this.spriteDrawer [0, j] && this.spriteDrawer [i, j] != null
					    && (i != 3 || this.spriteDrawer [3, j] != this.spriteDrawer [2, j])) {
						this.spriteDrawer [i, j].Update (ms);
					}
				}
			}
		}

		/// <summary>
		/// Returns only the direction-0 drawer of the state's row.
		/// </summary>
		public SpriteDrawer GetSpriteDrawersFor (MonsterActionState aState)
		{
			if (aState == MonsterActionState.ACTION_ALL) {
				return null;
			}
			return this.spriteDrawer [(int)aState, 0];
		}
	}
}
