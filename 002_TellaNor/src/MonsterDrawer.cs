/*
 * Draws one monster on the dungeon view by picking a SpriteDrawer from its MonsterGraphics table
 * by action state and facing index, falling back to the first still frame of the texture when the
 * facing is 10 or no drawer exists. Alongside drawing it keeps a short list of status flags that
 * UpdateStatuses rebuilds from the monster and Update cycles through, so GetCurrentStatus can show
 * one at a time. The first Draw overload also drives the optional effect emitter and calls Update;
 * the other two only draw. DrawDead uses a separate drawer built from the monster definition.
 */
using System.Xml.Linq;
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
	public class MonsterDrawer
	{
		Monster monster;
		/// <summary>
		/// Replaced in the constructor by the entry for the monster's own size.
		/// </summary>
		float size = DrawingSettings.monsterSize[1];
		Rectangle srcDead = new Rectangle (0,0,128,84);
		SpriteDrawer deadMonster;
		MonsterGraphics graphics;
		MonsterEffectEmitter effectEmitter;
		/// <summary>
		/// Counts Update calls since the shown status last changed.
		/// </summary>
		int frame = 0;
		/// <summary>
		/// allStatuses is how many leading entries of statuses are valid; currentStatus indexes the
		/// one shown.
		/// </summary>
		int allStatuses=0, currentStatus=0;
		/// <summary>
		/// Five slots hold invisibility plus the four masked flags, the most UpdateStatuses can
		/// add.
		/// </summary>
		StateFlag[] statuses = new StateFlag[5];
		public void ReportRequiredAssets()
		{
			if (this.graphics != null) {
				this.graphics.ReportRequireAssets ();
			}
		}
		/// <summary>
		/// Each status stays 20 calls: with two statuses, calls 1 to 19 return early, the 20th
		/// moves to index 1, and 20 more wrap back to 0.
		/// </summary>
		public void Update(){
			if (this.allStatuses == 0)
				return;
			this.frame++;
			if(this.frame < 20 )
				return;
			this.frame = 0;
			this.currentStatus++;
			if (this.currentStatus >= this.allStatuses)
				this.currentStatus = 0;
		}
		public void UpdateStatuses(){
			if (this.monster == null)
				return;
			Status statuses = this.monster.GetStatus ();
			// Only shackled, madness, horror and weakness bits of the status word are kept for
			// display.
			int sts= statuses.GetStatusWord()&((int)StateFlagMask.SHACKLED
				|(int)StateFlagMask.MADNESS
				|(int)StateFlagMask.HORROR
				|(int)StateFlagMask.WEAKNESS);
			this.allStatuses = 0;

			// Invisibility is a monster flag, not a status bit, so it is added first and still
			// shows when no masked bit is set.
			if(this.monster.IsFlagSet(MonsterFlag.MONSTER_INVISIBLE)){
				this.statuses[this.allStatuses++] = StateFlag.INVISIBLE;
			}
			if (sts == 0)
				return;
			if((sts & (int)StateFlagMask.WEAKNESS) == (int)StateFlagMask.WEAKNESS){
				this.statuses[this.allStatuses++] = StateFlag.WEAKNESS;
			}
			if((sts &  (int)StateFlagMask.MADNESS) == (int)StateFlagMask.MADNESS){
				this.statuses[this.allStatuses++] = StateFlag.MADNESS;
			}
			if((sts & (int)StateFlagMask.SHACKLED) == (int)StateFlagMask.SHACKLED){
				this.statuses[this.allStatuses++] = StateFlag.SHACKLED;
			}
			if((sts &(int)StateFlagMask.HORROR) == (int)StateFlagMask.HORROR){
				this.statuses[this.allStatuses++] = StateFlag.HORROR;
			}
		}
		public StateFlag GetCurrentStatus(){
			if(this.allStatuses == 0){
				// ALL stands for no status to display.
				return StateFlag.ALL;
			}
			return this.statuses [this.currentStatus];
		}
		public StateFlag[] GetStatuses(){
			// Returns the whole array; only the first allStatuses entries belong to the current
			// list.
			return this.statuses;
		}

		public MonsterDrawer (Monster monster, MonsterGraphics graphics)
		{

			this.monster = monster;
			this.graphics = graphics;
			MonsterDefinition mDef = monster.GetMonsterDefinition ();
			this.size = DrawingSettings.monsterSize [monster.GetSize ()];
			if (mDef != null) {
				// Only the definition named "goldenman" gets an emitter; all others draw without
				// one.
				if (mDef.monsterName == "goldenman") {
					this.effectEmitter = new GoldenManShineEmitter ();
				}

				// deadMonster is only created when a definition exists, and DrawDead relies on it.
				this.deadMonster = new SpriteDrawer(mDef.deadMonsterAnimation);
				this.deadMonster.SetScale (DrawingSettings.basicZoom);
			}
		}

		public void Draw (SpriteBatch batch, Rectangle dest, bool moving)
		{
			if (this.graphics == null || this.graphics.texture == null) {
				return;
			}
			// Sprites are drawn 20 pixels above the top of the destination rectangle.
			Vector2 destVec = new Vector2 (dest.X, dest.Y-20);
			MonsterActionState state = this.monster.GetActionState();
			int dirIndex = this.monster.LookingToIndex ();
			// Facing 10 means no direction; a missing table entry is also turned into 10 so the
			// still frame is drawn instead.
			SpriteDrawer spritedrawer = dirIndex != 10 ? this.graphics.spriteDrawer [(int)state, dirIndex] : null;
			if (spritedrawer == null) {
				dirIndex = 10;
			}
			switch (dirIndex) {
			case 0:
			case 1:
			case 2:
			case 3:
				if (spritedrawer != null) {
					// The tint comes from StaticData per monster, whereas the other overloads take
					// it as an argument.
					spritedrawer.SetColor (StaticData.GetColorForMonster(this.monster));
					spritedrawer.SetScale (this.size);
					spritedrawer.SetPosition (destVec);
					spritedrawer.Draw (batch);
				}
				break;
			default:
				// Only this overload lifts the still frame a further 128 pixels.
				destVec.Y -= 128;

				
				batch.Draw (this.graphics.texture, destVec, this.graphics.view [0].source, Color.White);
				break;
			}
			// The emitter and the status cycle advance once per call of this overload, so they run
			// at its draw rate.
			if (this.effectEmitter != null) {
				this.effectEmitter.Update ();
				this.effectEmitter.Emit (this.monster.LookingTo (), this.monster);
			}
			Update ();
		}
		/// <summary>
		/// Same choice as above with a caller colour, but a missing drawer for facings 0 to 3 draws
		/// nothing, and neither emitter nor status cycle is advanced.
		/// </summary>
		public void Draw (SpriteBatch batch, Rectangle dest, bool moving, Color color)
		{
			if (this.graphics == null || this.graphics.texture == null) {
				return;
			}
			Vector2 destVec = new Vector2 (dest.X, dest.Y-20);
			MonsterActionState state = this.monster.GetActionState();
			int dirIndex = this.monster.LookingToIndex ();
			SpriteDrawer spritedrawer = dirIndex != 10 ? this.graphics.spriteDrawer [(int)state, dirIndex] : null;
			if (spritedrawer != null)
				spritedrawer.SetColor (color);
			switch (dirIndex) {
			case 0:
			case 1:
			case 2:
			case 3:
				if (spritedrawer != null) {
					spritedrawer.SetScale(this.size);
					spritedrawer.SetPosition (destVec);
					spritedrawer.Draw (batch);
				}
				break;
			default:
				batch.Draw (this.graphics.texture, destVec, this.graphics.view [0].source, color);
				break;
			}
		}
		/// <summary>
		/// Uses the given facing instead of the monster's own, otherwise as the colour overload.
		/// </summary>
		public void Draw (SpriteBatch batch, Rectangle dest, bool moving,int lookingTo, Color color)
		{
			Vector2 destVec = new Vector2 (dest.X, dest.Y-20);
			if (this.graphics == null || this.graphics.texture == null) {
				return;
			}
			MonsterActionState state = this.monster.GetActionState();
			int dirIndex = lookingTo;
			SpriteDrawer spritedrawer = dirIndex != 10 ? this.graphics.spriteDrawer [(int)state, dirIndex] : null;
			if (spritedrawer != null)
				spritedrawer.SetColor (color);
			switch (dirIndex) {
			case 0:
			case 1:
			case 2:
			case 3:
				if (spritedrawer != null) {
					spritedrawer.SetScale(this.size);
					spritedrawer.SetPosition (destVec);
					spritedrawer.Draw (batch);
				}
				break;
			default:
				batch.Draw (this.graphics.texture, destVec, this.graphics.view [0].source, color);
				break;
			}
		}
		public void DrawDead(SpriteBatch batch, Vector2 dest){
			this.deadMonster.Draw (batch, dest);
		}
		public Monster GetMonster(){
			return this.monster;
		}
	}
}
