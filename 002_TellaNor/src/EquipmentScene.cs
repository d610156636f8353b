/*
 * Shows the items equipped in each slot, the selected item's names and trait changes, and lets the
 * player drop an uncursed item. InitGUI fetches the elements of the "equipment" GUI layout by
 * fixed ids, and each slot is a GUIEquipmentPlace. InitData fills the slots and selects the first
 * occupied one. Taps on slots go through ProcessInput to ShowStatsFor. ShowStatsFor records the
 * selected slot in currentPlaceIndex, which DropItem and GetDropppedItem then read. Init animates
 * the GUI onto the screen, and Leave moves it back off.
 */
using System;


using System.Xml.Linq;



using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using Android.App;
using Android.OS;
using Android.Animation;
using Android.Webkit;
using Android.Widget;

using Dugen;
using Dugen.Items;

namespace TellaNor
{
    /// <summary>
    /// One equipment slot: a background square with the item icon inset 2 pixels on every side.
    /// Touching the slot shifts both images by 2 pixels to give a pressed look.
    /// </summary>
    public class GUIEquipmentPlace : GUIElement
    {
        private GUIStaticImage itemIcon;
        private GUIStaticImage bgImage;
        EquipmentItem item;

        public override void ReloadResources() {
            if(itemIcon != null) {
                itemIcon.ReloadResources();
            }
            if(bgImage != null) {
                bgImage.ReloadResources();
            }
        }

        /// <summary>
        /// The desc argument is not read. The background is always the 32x32 region at 480,352 of
        /// gui/base_gui.
        /// </summary>
        public GUIEquipmentPlace(GUIEquipmentPlaceDesc desc) {
            bgImage = new GUIStaticImage( new Rectangle(480, 352, 32, 32), "gui/base_gui" );
            bgImage.SetColor( Color.White );
            bgImage.Enable();
            itemIcon = new GUIStaticImage();
        }

        public void SetColor(Color color)
        {
            bgImage.SetColor( color );
        }

        public EquipmentItem GetItem()
        {
            return item;
        }

        /// <summary>
        /// A null item, or an item with no graphics, leaves the icon's previous texture and source
        /// rectangle in place. Draw only shows the icon while an item is set.
        /// </summary>
        public void SetItem(EquipmentItem item, ItemGraphicsFactory igf) {
            this.item = item;

            if ( item != null) {
                ItemGraphics lig = igf.GetGraphicsForItem(item);

                if (lig != null) {
                    itemIcon.UpdateSourceRectangle( lig.src );
                    itemIcon.UpdateTexture( lig.uniqueWrapper );
                }
            }
        }

        public override void Draw( SpriteBatch sb )
        {
            bgImage.Draw( sb );

            if (item != null) {
                itemIcon.Draw( sb );
            }
        }

        /// <summary>
        /// StartTouch and FinishTouch must come in pairs, because each one undoes the other's
        /// 2-pixel shift. An unmatched call leaves the images offset.
        /// </summary>
        public override bool StartTouch( Point p, GUIProcessor processor ) {
            itemIcon.OffsetMove(2,2);
            bgImage.OffsetMove(2,2);

            return true;
        }

        public override bool FinishTouch( Point p, GUIProcessor processor ) {
            itemIcon.OffsetMove(-2,-2);
            bgImage.OffsetMove(-2,-2);

            return true;
        }

        public override void SetBounds(int x, int y, int width, int height) {
            base.SetBounds(x,y,width,height);

            // The icon is 4 pixels smaller in each dimension and is centred inside the background.
            // For example, a 40x40 slot at 100,100 gets a 36x36 icon at 102,102.
            itemIcon.SetBounds( x + 2, y + 2, width - 4, height - 4);
            bgImage.SetBounds(x,y,width,height);
        }

        public override void SetBounds( Rectangle r ) {
            base.SetBounds(r);

            bgImage.SetBounds(r);
            itemIcon.SetBounds( 
                    r.X + 2, 
                    r.Y + 2, 
                    r.Width - 4, 
                    r.Height - 4);
        }
    }

    /// <summary>
    /// The scene's layout comes from fixed ids: 2 is the name divider, 4 to 6 are the name lines, 7
    /// is the cursed label, 8 is the set label, 9 is OK and 24 is Drop. Ids from 10 upward are the
    /// slots, and ids 18 to 23 are the trait rows.
    /// </summary>
    public class EquipmentScene : Scene
    {
        SpriteFont nameFont;
        SpriteFontWrapper nameFontWrapper;

        SpriteBatch guiSpriteBatch;

        GUIImageButton okButton;
        GUIImageButton dropButton;
        GUIEquipmentPlace[] equipmentPlace;
        GUILabel[] nameLabel;
        GUILabel cursedLabel;
        GUILabel setLabel;
        GUIStaticImage nameLine;

        bool finished;

        GUITraitInfo[] traitInfos;
        int allTraits;

        Dugen.Equipment equipment;
        GameLogics gameLogics;

        /// <summary>
        /// -1 means no occupied slot has been selected, so dropping is ignored and GetDropppedItem
        /// answers ALL.
        /// </summary>
        int currentPlaceIndex = -1;

        public EquipmentScene( GameLogics gameLogics )
        {
            this.gameLogics = gameLogics;
            // The constructor calls Init, so the GUI elements exist before the first InitData.
            this.Init();
        }

        public override SceneType GetSceneType()
        {
            return SceneType.SCENE_EQUIPMENT;
        }

        public override void Render()
        {
            DrawingSettings.BeginAlphaBlend( guiSpriteBatch );
                guiProcessor.Draw( guiSpriteBatch );
            guiSpriteBatch.End();
        }

        public void OkPressed() {
            finished = true;
        }

        /// <summary>
        /// Does nothing until ShowStatsFor has selected a slot that holds an item.
        /// </summary>
        public void DropItem() {
            if( currentPlaceIndex == -1) {
                return;
            }
            gameLogics.HandleDropItem();
        }

        /// <summary>
        /// Converts the selected slot index into its EquipmentPlace through
        /// StaticData.equipmentOrder, the same order InitData uses to fill the slots.
        /// </summary>
        public Dugen.Items.EquipmentPlace GetDropppedItem() {
            if ( currentPlaceIndex == -1) {
                return Dugen.Items.EquipmentPlace.ALL;
            }
            return StaticData.equipmentOrder[ currentPlaceIndex ];
        }

        public override void ProcessInput()
        {
            GUIEvent e;

            // Drains the event queue, but OK and Drop return at once, so any events queued after
            // them stay in the queue.
            while( (e = guiProcessor.NextEvent()) != null) {
                if (e.type == GUIEventType.EVENT_TAP) {
                    if (okButton == e.source) {
                        OkPressed();
                        return;
                    } else if ( dropButton == e.source) {
                        DropItem();
                        return;
                    } else {
                        // Slots have GUI ids starting at 10, so subtracting 10 gives the slot
                        // index. For example, id 12 selects slot 2.
                        int id = e.source.GetGuiId();
                        if ( id != -1) {
                            ShowStatsFor( id - 10 );
                        }
                    }
                }
            }

        }

        public override bool IsFinished()
        {
            return finished;
        }

        public override void Confirm()
        {
            OkPressed();
        }

        private void InitGUI() {
            // The sprite batch is recreated whenever it is missing or disposed. The GUI elements
            // are looked up only once, while guiProcessor is still null.
            if (guiSpriteBatch == null || guiSpriteBatch.IsDisposed) {
                guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
            }

            if(guiProcessor == null) {
                GUIFactory factory = GUIFactory.GetInstance();
                guiProcessor = factory.GetGUIProcessor("equipment");
                nameLine = (GUIStaticImage) guiProcessor.GetElementById(2);

                nameLabel = new GUILabel[3];
                for(int i=0; i<3; i++) {
                    nameLabel[i] = (GUILabel)guiProcessor.GetElementById(4+i);
                }

                cursedLabel = (GUILabel)guiProcessor.GetElementById(7);
                setLabel = (GUILabel)guiProcessor.GetElementById(8);
                okButton = (GUIImageButton)guiProcessor.GetElementById(9);
                dropButton = (GUIImageButton)guiProcessor.GetElementById(24);

                // Slot i is looked up as element 10 + i, in the same order as
                // StaticData.equipmentOrder.
                equipmentPlace = new GUIEquipmentPlace[ StaticData.allEquipmentPlaces ];
                for(int i=0; i < StaticData.allEquipmentPlaces; i++) {
                    equipmentPlace[i] = (GUIEquipmentPlace)guiProcessor.GetElementById(10 + i);
                }

                traitInfos = new GUITraitInfo[ MAX_TRAIT_INFOS ];
                for(int i=0; i < MAX_TRAIT_INFOS; i++) {
                    traitInfos[i] = (GUITraitInfo)guiProcessor.GetElementById(18 + i); 
                }

                nameFontWrapper = ContentProxy.GetBaseFont();

                ReloadResources();
            }
        }

        override public void ReloadResources() {
            base.ReloadResources();
            if ( nameFontWrapper != null) {
                nameFont = nameFontWrapper.GetFont();
            }
        }

        /// <summary>
        /// Clears the details panel and takes away the Drop button. It leaves currentPlaceIndex
        /// unchanged.
        /// </summary>
        private void HideStats() {
            for( int i=0; i<MAX_TRAIT_INFOS;i++) {
                traitInfos[i].Hide();
            }
            for(int i=0;i<3;i++) {
                nameLabel[i].Hide();
            }

            cursedLabel.Hide();
            setLabel.Hide();

            dropButton.Disable();
            dropButton.Hide();
        }

        /// <summary>
        /// An empty slot hides the details panel. Otherwise the method lays out up to three name
        /// lines, lists the visible trait changes and shows the cursed and set labels. It then
        /// enables Drop unless the item is cursed, and finally records index as the selected slot.
        /// </summary>
        public void ShowStatsFor( int index ) {
            EquipmentItem eqItem = equipmentPlace[ index ].GetItem();

            if ( eqItem == null ) {
                HideStats();
                return;
            }

            string[] name;
            name = eqItem.GetLocalizedNames();
            // The item's value type picks the colour used for all of its name lines.
            Color itemColor = StaticData.itemColors[ (int)eqItem.GetItemValueType()] ;

            int usedLines = 0;
            String accumulated = name[0];
            String[] nameToShow = new String[3];

            for( int i=1; i<3; i++) {
                if( name[i] == null ) {
                    continue;
                }
                // Name parts may be null. A part that arrives when nothing is pending only starts
                // a new line and does not use up a line yet.
                if( accumulated == null) {
                    accumulated = name[i];
                    continue;
                }

                String test = accumulated + " " + name[i];
                Microsoft.Xna.Framework.Vector2 bbox = nameFont.MeasureString( test );
                if ( bbox.X < 260) {
                    nameToShow[ usedLines ] = test;
                    accumulated = null;
                } else {
                    // The pair is too wide, so the pending text gets its own line and the new part
                    // is carried forward.
                    nameToShow[ usedLines ] = accumulated;
                    accumulated = name[i];
                }
                usedLines++;
            }

            if ( accumulated != null) {
                nameToShow[usedLines] = accumulated;
                usedLines++;
            }

            int nameShowedLines = 0;
            // Labels beyond the number of lines used are hidden, so a shorter name does not leave
            // text from a previously shown item.
            for( int i=0; i < 3; i++) {
                if( i >= usedLines) {
                    nameLabel[i].Hide();
                    continue;
                }
                nameLabel[ nameShowedLines ].Show();
                nameLabel[ nameShowedLines ].SetText( nameToShow[ i ] );
                nameLabel[ nameShowedLines ].SetColor(itemColor);
                nameShowedLines++;
            }

            // The divider sits 20 pixels below each shown name line. For example, 2 lines put it
            // at y 135.
            nameLine.SetBounds( 
                    430, 
                    95 + 20 * nameShowedLines, 
                    280, 
                    4);


            int allChanges = eqItem.GetTraitChangesNumber();

            if( allChanges >= MAX_TRAIT_INFOS) {
                allChanges = MAX_TRAIT_INFOS;
            }

            int showedChanges = 0;

            // Every trait row is hidden first; the loop then shows only as many rows as it fills.
            for( int i=0; i < MAX_TRAIT_INFOS; i++) {
                traitInfos[i].Hide();
            }


            // The loop walks all trait changes but stops once MAX_TRAIT_INFOS rows are filled.
            // Skipped traits do not use up a row.
            for( int i=0; i < eqItem.GetTraitChangesNumber(); i++) {
                if( showedChanges >= MAX_TRAIT_INFOS) {
                    break;
                }

                TraitChange tc = eqItem.GetTraitChange(i);
                int value = tc.value;

                switch(tc.trait) {
                    case Trait.REGENERATION_HP:
                    case Trait.REGENERATION_MP:
                    case Trait.RAGE:
                    case Trait.RAGE_GROWTH:
                    case Trait.POTION_BONUS_HP:
                    case Trait.BALL_BONUS_MP:
                    case Trait.POTION_BONUS_MP:
                    case Trait.BALL_BONUS_HP:
                        // Inside the switch, continue moves on to the next trait change, so these
                        // traits never get a row.
                        continue;
                    case Trait.MAX_HP:
                        // Integer division, so for example 25 becomes 4. The reduced value is also
                        // used to choose the row's colour.
                        value = value / 6;
                        break;
                    case Trait.RESISTANCE_PHYSICAL:
                    case Trait.RESISTANCE_FREEZE:
                    case Trait.RESISTANCE_LIGHTNING:
                    case Trait.RESISTANCE_FIRE:
                    case Trait.RESISTANCE_CHARM:
                    case Trait.RESISTANCE_POISON:
                        break;
                }
                traitInfos[showedChanges].SetTrait( tc.trait, value, tc.type );
                traitInfos[showedChanges].SetTraitColor( StaticData.GetColorForValue(value) );
                traitInfos[showedChanges].Show();

                showedChanges++;
            }
            // This is the total number of trait changes capped at MAX_TRAIT_INFOS, not the number
            // of rows shown.
            allTraits = allChanges;

            if (eqItem.IsFlagSet(ItemFlags.ITEM_CURSED)) {
                cursedLabel.Show();
            } else {
                cursedLabel.Hide();
            }

            // The set label needs the equipment from InitData. It checks this slot's place in the
            // same equipmentOrder mapping.
            if (equipment != null && equipment.IsPartOfSet( StaticData.equipmentOrder[index])){
                setLabel.Show();
            } else {
                setLabel.Hide();
            }

            // A cursed item cannot be dropped, so the button is both disabled and hidden.
            if ( eqItem.IsFlagSet( ItemFlags.ITEM_CURSED ) ) {
                dropButton.Disable();
                dropButton.Hide();
            } else {
                dropButton.Enable();
                dropButton.Show();
            }
            currentPlaceIndex = index;
        }
        /// <summary>
        /// Each slot is tinted dark gray, and occupied slots are then recoloured from the item and
        /// the equipment's bonus set. The first occupied slot is selected, or slot 0 if every slot
        /// is empty, which hides the details panel.
        /// </summary>
        public void InitData( Dugen.Equipment equipment )
        {
            ItemGraphicsFactory igf = ItemGraphicsFactory.GetInstance();

            int lowestNonEmpty = -1;

            EquipmentSet eqSets = equipment.GetBonusSet();
            for (int i = 0; i < StaticData.allEquipmentPlaces; i++)
            {
                EquipmentItem item = equipment.GetItemAt(StaticData.equipmentOrder[i] );
                equipmentPlace[i].SetItem( item, igf );
                equipmentPlace[i].SetColor( Color.DarkGray );

                if (item != null)
                {
                    Color itemColor = StaticData.GetItemColor(item, eqSets);
                    equipmentPlace[i].SetColor(itemColor);

                    if (lowestNonEmpty < 0)
                    {
                        lowestNonEmpty = i;
                    }
                }
            }
            if (lowestNonEmpty < 0)
            {
                lowestNonEmpty = 0;
            }
            this.equipment = equipment;
            // Resetting the selection before ShowStatsFor means an all-empty equipment leaves
            // nothing selected for dropping.
            currentPlaceIndex = -1;
            ShowStatsFor( lowestNonEmpty );
        }
        public override void Init()
        {
            finished = false;

            InitGUI();

            if (guiProcessor != null)
            {
                // Runs the GUI's transition from the off-screen state to the on-screen state.
                // Leave sets the off-screen state again, so each Init slides the panel back in.
                guiProcessor.Animate("outscreen", "onscreen", 10);
            }
        }

        public override void Leave(SceneType nextScene)
        {
            if (nextScene == SceneType.SCENE_MAIN)
            {
                // When returning to the main game scene, that scene is asked to bring its own UI
                // back on screen.
                GameScreenScene gss = SceneManager.StaticGetScene(SceneType.SCENE_MAIN) as GameScreenScene;

                if (gss != null)
                {
                    gss.MoveUIToScreen();
                }
            }

            guiProcessor.SetState("outscreen");
        }

        /// <summary>
        /// Sets the number of trait rows; their GUI ids run from 18 to 18 + MAX_TRAIT_INFOS − 1.
        /// </summary>
        private static int MAX_TRAIT_INFOS = 6;
    }
}
