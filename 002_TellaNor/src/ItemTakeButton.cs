/*
 * A pop-up panel for the item under the player: it shows the item's icon (or a layered potion
 * sprite) and its name, fades out over time, and on tap expands with confirm and cancel buttons.
 * PrepareItemPanel is the entry point: it measures the name, sizes and centres the panel, stores
 * the player, then hands off to SetItem or SetPotion. ShowButtons, OkPressed and CancelPressed
 * turn taps into scene events for the main scene. Draw calls Update once per frame, so the fade
 * timer and the button event queue both advance with drawing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;
using Dugen.Items;

namespace TellaNor
{
	class ItemTakeButton : GUIElement
	{
		private GUIProcessor processor = null;
		private SpriteFont statsFont = null;
		private SpriteFontWrapper statsFontWrapper = null;
		private SpriteDrawer potionBack = null;
		private SpriteDrawer potionFront = null;
		private GUIPanel itemLabelPanel = null;
		/// <summary>
		/// Initial panel rectangle; PrepareItemPanel replaces it through UpdateBounds before the
		/// panel is used.
		/// </summary>
		private Rectangle itemLabelPanelDst = new Rectangle( 655, 4, 100, 80 );
		private ItemGraphics itemGraphics = null;
		/// <summary>
		/// Destination of the item icon or potion sprite; only the X and Y are moved later, the
		/// size stays 60 by 60 scaled by guiZoom.
		/// </summary>
		private Rectangle guiItemDst = new Rectangle( 608, 403, (int)(60 * DrawingSettings.guiZoom), (int)(60 * DrawingSettings.guiZoom) );
		private Vector2 namePos;
		private String itemName;
		private Color textColor = Color.White;
		private bool haveItem = false;

		private PotionType potionType = PotionType.NONE;

		private SceneManager sceneManager = null;

		private GUIImageButton okButton = null;
		private GUIImageButton cancelButton = null;
		private bool showButtons = false;
		/// <summary>
		/// Set by SetPotion for a known health or mana potion the player cannot take; ShowButtons
		/// then takes the item at once without showing buttons.
		/// </summary>
		private bool instantTake = false;
		/// <summary>
		/// Panel width while buttons are shown, computed in PrepareItemPanel as at least 380 scaled
		/// units.
		/// </summary>
		private int widthWithButtons = 0;

		/// <summary>
		/// Index into StaticData.transparent32 and btransparent32; 32 is the start value and the
		/// only one at which Draw uses the item's own text color, and Update lowers it no further
		/// than 15.
		/// </summary>
		private int colorSelector = 32;
		/// <summary>
		/// colorSelector held at 20 or above, so the name fades less than the panel.
		/// </summary>
		private int textColorSelector = 32;
		/// <summary>
		/// Frames counted by Update for the fade; -1 stops counting and so freezes the fade.
		/// </summary>
		private int frame = 0;

		private EquippedMonster player = null;

		public ItemTakeButton( GUITakeButtonDesc desc  )
		{
			sceneManager = SceneManager.GetInstance();
			statsFontWrapper = ContentProxy.GetBaseFont();

			itemLabelPanel = new GUIPanel( itemLabelPanelDst, "gui/base_gui", PanelType.BUTTON );
			itemLabelPanel.SetBodyColor( Microsoft.Xna.Framework.Color.White );
			itemLabelPanel.SetColor( Microsoft.Xna.Framework.Color.White );
			SetName( "Button:Take" );

			potionBack  = new SpriteDrawer( "potion/back",  DrawingSettings.guiZoom );
			potionFront = new SpriteDrawer( "potion/front", DrawingSettings.guiZoom );

			processor = new GUIProcessor();
			okButton     = new GUIImageButton( new Rectangle( 0, 0, 128, 64 ), "gui/base_gui" );
			cancelButton = new GUIImageButton( new Rectangle( 0, 64, 128, 64 ), "gui/base_gui" );

			processor.Add( okButton );
			processor.Add( cancelButton );

			okButton.Disable();
			okButton.Hide();
			cancelButton.Disable();
			cancelButton.Hide();

			// Fetches the font from the wrapper; statsFont must be set before PrepareItemPanel
			// measures the name.
			ReloadResources();
		}

		public override void ReloadResources()
		{
			if ( statsFontWrapper != null ) {
				statsFont = statsFontWrapper.GetFont();
			}
			itemLabelPanel.ReloadResources();
		}

		public void UpdateBounds( Rectangle rect )
		{
			itemLabelPanel.UpdatePosition( rect );
			SetBounds( rect );
		}

		public void SetPotion( PotionType potionType, Vector2 posToSet, String nameToSet, Color color )
		{
			this.potionType = potionType;
			// The potion sprite sits 6 and 8 pixels inside the given position, and the name starts
			// 75 scaled units to its right.
			guiItemDst.X = (int)posToSet.X + 6;
			guiItemDst.Y = (int)posToSet.Y + 8;
			namePos = posToSet;
			namePos.X += (int)(75*DrawingSettings.guiZoom);
			namePos.Y += (int)(22*DrawingSettings.guiZoom);

			PotionTable potionTable = PotionTable.GetInstance();
			int colorIndex = potionTable.GetColorIndexForPotion( potionType );

			potionBack.SetColor( StaticData.potionColors[colorIndex] );
			itemName = nameToSet;
			textColor = color;
			potionBack.SetPosition( guiItemDst.X, guiItemDst.Y );
			potionFront.SetPosition( guiItemDst.X, guiItemDst.Y );
			Show();
			Enable();

			// textColor is set again below: white, or StaticData.hitColor for a known potion that
			// IsGoodPotion rejects.
			haveItem = true;

			textColor = Color.White;
			if ( potionTable.IsKnown( potionType ) ) {
				if ( !PotionTable.IsGoodPotion( potionType ) ) {
					textColor = StaticData.hitColor;
				}

				// Reads player, so PrepareItemPanel stores it before calling this method.
				if ( potionType == PotionType.MANA || potionType == PotionType.HEALTH ) {
					if ( !player.CanTakePotion( potionType ) ) {
						instantTake = true;
					}
				}
			}
		}

		public void SetItem( ItemGraphics itemGraphicsToSet, Vector2 posToSet, String nameToSet, Color color, Vector2 nameSize )
		{
			this.potionType = PotionType.NONE;
			this.itemGraphics = itemGraphicsToSet;
			this.namePos = posToSet;
			this.itemName = nameToSet;
			this.textColor = color;
			Show();
			Enable();
			// The icon takes namePos.X before the name is moved right, and is centred vertically
			// in bounds; e.g. bounds Y 300, height 110, zoom 1 gives icon Y 300 + (110 - 60) / 2 =
			// 325.
			guiItemDst.X = (int)namePos.X;
			guiItemDst.Y = bounds.Y + (bounds.Height - (int)(60 * DrawingSettings.guiZoom)) / 2;
			namePos.X += (int)(75*DrawingSettings.guiZoom);
			namePos.Y = bounds.Y + (bounds.Height - nameSize.Y) / 2.0f;
			haveItem = true;
		}

		public void Clear()
		{
			itemGraphics = null;
			Hide();
			Disable();
			haveItem = false;
			potionType = PotionType.NONE;
			// Also hides the buttons, so a cleared panel never leaves them active.
			HideButtons();
		}

		public bool IsButtonsShown()
		{
			return showButtons;
		}

		public void ShowButtons()
		{
			// With instantTake the take action is sent directly and the panel layout is left
			// unchanged.
			if ( instantTake ) {
				sceneManager.PushSceneEvent( SceneType.SCENE_MAIN, SceneEventType.SCENE_INPUT_ACTION, InputAction.TAKE_ITEM );
				return;
			}

			// Restores full color and sets frame to -1 so the fade stays paused while the buttons
			// are up.
			colorSelector = 32;
			UpdateColor();
			frame = -1;
			sceneManager.PushSceneEvent( SceneType.SCENE_MAIN, SceneEventType.SCENE_INPUT_ACTION, InputAction.HELPER_TAKE_ITEM_PRESSED );

			showButtons = true;

			// Confirm goes 158 scaled units left of targetWidth_2 and cancel 30 to its right, both
			// 15 pixels below the panel; at zoom 1 each is 128 by 64 with a 60 pixel gap.
			okButton.SetBounds( DrawingSettings.targetWidth_2 - (int)(158 * DrawingSettings.guiZoom),
				bounds.Y + bounds.Height + 15,
				(int)(128 * DrawingSettings.guiZoom), (int)(64 * DrawingSettings.guiZoom) );

			cancelButton.SetBounds( DrawingSettings.targetWidth_2 + (int)(30 * DrawingSettings.guiZoom),
				bounds.Y + bounds.Height + 15,
				(int)(128 * DrawingSettings.guiZoom), (int)(64 * DrawingSettings.guiZoom) );

			// Widens the panel to widthWithButtons, centres it on screen and adds 100 scaled units
			// of height for the buttons; HideButtons takes the same height off again.
			bounds.X = (DrawingSettings.targetWidth - widthWithButtons) / 2;
			bounds.Height += (int)(100 * DrawingSettings.guiZoom);
			bounds.Width = widthWithButtons;

			UpdateBounds( bounds );

			// For health and mana potions the cancel button uses a different sprite region,
			// matching the KEEP_POTION event CancelPressed sends.
			if ( potionType == PotionType.MANA || potionType == PotionType.HEALTH ) {
				cancelButton.UpdateRectangle( new Rectangle( 256, 0, 128, 64 ) );
			} else {
				cancelButton.UpdateRectangle( new Rectangle( 0, 64, 128, 64 ) );
			}
			okButton.Enable();
			okButton.Show();
			cancelButton.Enable();
			cancelButton.Show();
		}

		public void HideButtons()
		{
			showButtons = false;
			okButton.Disable();
			okButton.Hide();
			cancelButton.Disable();
			cancelButton.Hide();
			bounds.Height -= (int)(100 * DrawingSettings.guiZoom);
			bounds.Width = widthWithButtons;
			UpdateBounds( bounds );
		}

		public void HideButtonsOnly()
		{
			showButtons = false;
			okButton.Disable();
			okButton.Hide();
			cancelButton.Disable();
			cancelButton.Hide();
		}

		public override bool ProcessMouse( int x, int y, bool pressed )
		{
			// Child buttons always get the mouse; the return value says whether the input was
			// used, which is true only while buttons are shown.
			processor.ProcessMouse( x, y, pressed );

			if ( showButtons ) {
				return true;
			}

			return false;
		}

		public void OkPressed()
		{
			HideButtons();
			// Any potion is drunk on confirm; other items are picked up.
			if ( potionType != PotionType.NONE ) {
				sceneManager.PushSceneEvent( SceneType.SCENE_MAIN, SceneEventType.SCENE_INPUT_ACTION, InputAction.DRINK_POTION );
			} else {
				sceneManager.PushSceneEvent( SceneType.SCENE_MAIN, SceneEventType.SCENE_INPUT_ACTION, InputAction.TAKE_ITEM );
			}
		}

		public void CancelPressed()
		{
			// Cancel does nothing while SceneManager.GetEducation returns a non-null value.
			if ( sceneManager.GetEducation() != null ) {
				return;
			}
			if ( potionType == PotionType.MANA || potionType == PotionType.HEALTH ) {
				sceneManager.PushSceneEvent( SceneType.SCENE_MAIN, SceneEventType.SCENE_INPUT_ACTION, InputAction.KEEP_POTION );
			}
			Clear();
		}

		public void Update()
		{
			GUIEvent evt = null;
			// Drains every queued event; confirm keeps the loop going, but cancel returns at once
			// since Clear has reset the panel.
			while ( ( evt = processor.NextEvent() ) != null ) {
				if ( evt.type == GUIEventType.EVENT_TAP ) {
					if ( evt.source == okButton ) {
						OkPressed();
					}
					if ( evt.source == cancelButton ) {
						CancelPressed();
						return;
					}
				}
			}

			if ( frame >= 0 ) {
				frame += 1;
			}
			// Fade timing: from frame 0 at index 32, the 100th Update drops the index to 31, then
			// every third Update drops it by one; reaching 15 takes 100 + 16 * 3 = 148 updates,
			// after which frame keeps resetting with no further change.
			if ( ( colorSelector == 32 && frame == 100 ) ||
				( colorSelector < 32 && frame == 3 ) )
			{
				frame = 0;
				if ( colorSelector > 15 ) {
					colorSelector -= 1;
					UpdateColor();
				}
			}
		}

		public void UpdateColor()
		{
			itemLabelPanel.SetColor( StaticData.transparent32[colorSelector] );
			okButton.SetColor( StaticData.transparent32[colorSelector] );
			cancelButton.SetColor( StaticData.transparent32[colorSelector] );
			potionBack.UpdateTransparency( StaticData.btransparent32[colorSelector] );
			potionFront.UpdateTransparency( StaticData.btransparent32[colorSelector] );
			textColorSelector = colorSelector > 20 ? colorSelector : 20;
		}

		public override void Draw( SpriteBatch sb )
		{
			Update();

			itemLabelPanel.Draw( sb );

			if ( potionType == PotionType.NONE ) {
				// A plain item is drawn only when its graphics carry a uniqueWrapper; potions are
				// two sprite layers tinted in SetPotion.
				if ( itemGraphics != null && itemGraphics.uniqueWrapper != null ) {
					sb.Draw( itemGraphics.unique, guiItemDst, itemGraphics.src, StaticData.transparent32[colorSelector] );
				}
			} else {
				potionBack.Draw( sb );
				potionFront.Draw( sb );
			}

			if ( itemName != null ) {
				if ( colorSelector == 32 ) {
					sb.DrawString( statsFont, itemName, namePos, textColor );
				} else {
					sb.DrawString( statsFont, itemName, namePos, StaticData.transparent32[textColorSelector] );
				}
			}

			// Drawn last so the buttons appear over the panel.
			processor.Draw( sb );
		}

		public override bool StartTouch( Point p, GUIProcessor processor )
		{
			// Shifts the panel, icon and name 2 pixels down and right as a pressed effect;
			// FinishTouch undoes the exact shift, so the two calls must stay paired.
			bounds.X += 2;
			bounds.Y += 2;
			UpdateBounds( bounds );

			guiItemDst.X += 2;
			guiItemDst.Y += 2;
			potionBack.SetPosition( guiItemDst.X, guiItemDst.Y );
			potionFront.SetPosition( guiItemDst.X, guiItemDst.Y );

			namePos.X += 2;
			namePos.Y += 2;

			return true;
		}

		public override bool FinishTouch( Point p, GUIProcessor processor )
		{
			bounds.X -= 2;
			bounds.Y -= 2;
			UpdateBounds( bounds );

			guiItemDst.X -= 2;
			guiItemDst.Y -= 2;
			potionBack.SetPosition( guiItemDst.X, guiItemDst.Y );
			potionFront.SetPosition( guiItemDst.X, guiItemDst.Y );

			namePos.X -= 2;
			namePos.Y -= 2;

			return true;
		}

		public bool HaveItem()
		{
			return haveItem;
		}

		public void PrepareItemPanel( Dugen.Items.Item curItem, ItemGraphicsFactory itemGraphicsFactory, EquippedMonster player )
		{
			// Hides buttons left from an earlier item and restarts the fade from full color.
			if ( showButtons ) {
				HideButtons();
			}

			colorSelector = 32;
			frame = 0;
			UpdateColor();

			itemName = curItem.GetName();
			// Looks up graphics by the item's short name first, then by the prototype name of its
			// base item; the result may still be null.
			ItemGraphics itemGraphics = itemGraphicsFactory.GetGraphicsFor( itemName );

			if ( itemGraphics == null ) {
				ItemDefinition baseItem = curItem.GetBaseItem();
				itemGraphics = baseItem == null ? null : itemGraphicsFactory.GetGraphicsFor( ItemFactory.GetProtoItemName( baseItem ) );
			}

			itemName = curItem.GetFullName();

			int lines;
			if ( curItem.GetItemType() != ItemType.POTION ) {
				// Names of non-potion items are reformatted by GUIHelper.ItemName against a 300
				// pixel width; potions keep their full name.
				itemName = GUIHelper.ItemName( curItem, statsFont, 300, out lines );
			}

			Vector2 namePosSize = statsFont.MeasureString( itemName );
			int itemDxMinDefault = (int)(380 * DrawingSettings.guiZoom);
			int itemDx = (int)(namePosSize.X + 115 * DrawingSettings.guiZoom);
			// Worked case at zoom 1 with a 200 pixel wide name: itemDx 315 is below 380, so
			// widthWithButtons is 380; itemDxMin is 275, the name starts at (targetWidth - 275) /
			// 2, and the panel is 20 to its left, 315 wide and 60 plus the text height tall.
			widthWithButtons = ( itemDx < itemDxMinDefault ) ? itemDxMinDefault : itemDx;
			int itemDxMin = (int)namePosSize.X + (int)(75 * DrawingSettings.guiZoom);

			namePos = new Vector2( ( DrawingSettings.targetWidth - itemDxMin ) / 2, DrawingSettings.targetHeight / 3 );

			Rectangle rect = new Rectangle();
			rect.X = (int)namePos.X - (int)(20 * DrawingSettings.guiZoom);
			rect.Y = (int)namePos.Y - (int)(10 * DrawingSettings.guiZoom);
			rect.Width = itemDxMin + (int)(40 * DrawingSettings.guiZoom);
			rect.Height = (int)(60 * DrawingSettings.guiZoom + namePosSize.Y);

			UpdateBounds( rect );
			ItemType itemType = curItem.GetItemType();

			// instantTake and player are set before SetPotion, which reads player and may set
			// instantTake.
			instantTake = false;
			this.player = player;

			if ( itemType == ItemType.POTION ) {
				Potion potion = curItem as Potion;
				if ( potion != null ) {
					SetPotion( potion.GetPotionType(), namePos, itemName,
						StaticData.itemColors[(int)curItem.GetItemValueType()] );
				}
			} else {
				SetItem( itemGraphics, namePos, itemName,
					StaticData.itemColors[(int)curItem.GetItemValueType()],
					namePosSize );
			}
		}
	}
}
