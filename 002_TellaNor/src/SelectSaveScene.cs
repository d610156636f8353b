/*
 * Shows three save slots, each drawn by a GUISaveSlot that summarises a saved game, plus a delete
 * button per slot and a back button. Slot files are named "1.save" to "3.save"; the scene's
 * handlers use 1-based slot numbers, while its arrays are 0-based. Tapping a slot with a save
 * loads it through GameLogics, and tapping an empty slot moves on to class selection. Delete opens
 * the confirm scene and remembers the slot, and Resume reads the answer when control returns from
 * that scene, deleting the file and clearing the slot if the deletion was confirmed.
 */
using Dugen;
using Dugen.Items;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TellaNor
{
    /// <summary>
    /// A save-slot card made of a window panel and an equipment preview, plus, when showSaveDetails
    /// is set, labels for level, crystals, continues and play time with their icons. Only the panel
    /// is drawn until SetEquipment or SetLevelInfo marks the card ready.
    /// </summary>
    public class GUISaveSlot : GUIElement
    {
        private GUILabel        level;
        private GUILabel        crystals;
        private GUISpriteImage  crystalIcon;
        private GUISpriteImage  heartIcon;
        private GUILabel        timePlayed;
        private GUILabel        rip;
        private GUILabel        continues;
        private GUIEquipmentDrawer equipmentDrawer;
        private GUIPanelElement panel;

        private bool            ready;
        private bool            showSaveDetails = true;

        public GUISaveSlot( GUISaveSlotDesc desc )
        {
            // The detail labels and icons are created only when details are shown.
            showSaveDetails = desc.showSaveDetails;

            if( showSaveDetails )
            {
                level = new GUILabel();
                crystals = new GUILabel();
                timePlayed = new GUILabel();
                rip = new GUILabel( "RIP", "BaseFont", Color.LightGray );
                continues = new GUILabel( "0", "BaseFont", Color.White );
                level.SetAlignment( TextAlignment.TEXT_CENTER );
                crystals.SetAlignment( TextAlignment.TEXT_RIGHT );
                timePlayed.SetAlignment( TextAlignment.TEXT_RIGHT );
                continues.SetAlignment( TextAlignment.TEXT_RIGHT );
                rip.SetAlignment( TextAlignment.TEXT_LEFT );
                rip.Hide();
                crystalIcon = new GUISpriteImage( "crystal" );
                crystalIcon.SetScale( 0.25f * DrawingSettings.guiZoom );
                heartIcon = new GUISpriteImage( "smstats/heart" );
                heartIcon.SetScale( 0.5f * DrawingSettings.guiZoom );
            }

            panel = new GUIPanelElement( new GUIPanel( "gui/base_gui", PanelType.WINDOW ) );
            // The drawer's second argument is 2 on the desktop version and 1 otherwise.
            equipmentDrawer = new GUIEquipmentDrawer( new GUIEquipmentDrawerDesc(), ( DrawingSettings.desktopVersion ? 2 :1 ) );
        }

        public override void SetBounds( Rectangle newBounds )
        {
            base.SetBounds( newBounds );

            // The detail block is anchored 90 zoomed pixels above the slot's bottom edge; for
            // example, with guiZoom 1, Y 100 and height 300, labelY is 310.
            int labelY = newBounds.Y + bounds.Height - (int)( 90 * DrawingSettings.guiZoom );
            int labelX = newBounds.X + 50;


            panel.SetBounds( newBounds );

            // An 800-pixel-wide target uses a tighter drawer offset; other widths move the drawer
            // further in and raise the labels by 10 pixels.
            if( DrawingSettings.targetWidth == 800 )
            {
                equipmentDrawer.SetBounds( newBounds.X + 65, newBounds.Y + 65, 128, 128 );
            }
            else
            {
                equipmentDrawer.SetBounds( newBounds.X + 90, newBounds.Y + 85, 128, 128 );
                labelY -= 10;
            }

            if( showSaveDetails )
            {
                // Rows sit lheight apart below labelY: crystals, then continues, then play time
                // beside the RIP/FIN tag; the text starts 32 pixels right of the icon column.
                int size = (int)( 32 * DrawingSettings.guiZoom );
                int margin = (int)( 9 * DrawingSettings.guiZoom );
                int lheight = (int)( 20 * DrawingSettings.guiZoom );

                level.SetBounds( newBounds.X + 20, newBounds.Y + 15, newBounds.Width - 40, lheight );

                crystalIcon.SetBounds( labelX, labelY, size, size );
                heartIcon.SetBounds( labelX + margin, labelY + size - 5, size / 2, size / 2 );
                rip.SetBounds( labelX, labelY + 3 + lheight * 2, 40, 20 );
                crystals.SetBounds( labelX + 32, labelY + 3, bounds.Width - 130, lheight );
                continues.SetBounds( labelX + 32, labelY + 3 + lheight, bounds.Width - 130, lheight );
                timePlayed.SetBounds( labelX + 32, labelY + 3 + lheight * 2, bounds.Width - 130, lheight );
            }

        }

        /// <summary>
        /// Fills only the equipment preview; the detail labels keep whatever they held before.
        /// </summary>
        public void SetEquipment( Equipment equipment )
        {
            equipmentDrawer.SetEquipment( equipment );
            ready = true;
        }

        public void SetLevelInfo( LevelInfo li )
        {
            string time = GUIHelper.GetShortTimeString( li.secondsPlayed );

            crystals.SetText( li.crystals );
            timePlayed.SetText( time );
            continues.SetText( li.continuesLeft );

            equipmentDrawer.SetColor( Color.White );


            crystalIcon.SetAutoUpdate( true );
            rip.Hide();
            Enable();

            // A dead character stays selectable while continues remain; with none left, the slot
            // is disabled and the crystal icon stops auto-updating.
            if( ( li.flags & LevelInfo.FLAG_IS_DEAD ) == LevelInfo.FLAG_IS_DEAD )
            {
                if( li.continuesLeft == 0 )
                {
                    Disable();
                    crystalIcon.SetAutoUpdate( false );
                }
                rip.SetText( "RIP" );
                rip.Show();

                equipmentDrawer.SetColor( new Color( 80, 80, 80, 255 ) );

            }

            ItemFactory factory = ItemFactory.GetInstance();
            Equipment equipment = li.GetEquipment( factory );

            equipmentDrawer.SetEquipment( equipment );


            string lString = Localisation.StaticTranslate( "level" ) + " " + li.level.ToString();
            panel.SetColor( Color.White );

            // A finished game replaces the level text with the game-over string, shows FIN, turns
            // the panel gold and disables the slot; because this runs after the dead check, FIN
            // replaces RIP.
            if( ( li.flags & LevelInfo.FLAG_IS_FINISHED ) == LevelInfo.FLAG_IS_FINISHED )
            {
                Disable();
                crystalIcon.SetAutoUpdate( false );

                rip.SetText( "FIN" );
                rip.Show();
                panel.SetColor( Color.Gold );
                lString = Localisation.StaticTranslate( "gameover" );
            }

            level.SetText( lString );

            // A mode outside 0-2 leaves the level label with its previous color.
            switch( li.gameMode )
            {
            case 0://easy
                level.SetColor( Color.LightGreen );
                break;
            case 1://normal
                level.SetColor( Color.Yellow );
                break;
            case 2://hardcore
                level.SetColor( Color.IndianRed );
                break;
            }


            ready = true;
        }

        public override void Draw( SpriteBatch sb )
        {
            panel.Draw( sb );

            // A card that is not ready draws only its panel.
            if( !ready ) return;


            if( showSaveDetails )
            {
                level.Draw( sb );
                crystalIcon.Draw( sb );
                crystals.Draw( sb );
                timePlayed.Draw( sb );
                rip.Draw( sb );
                heartIcon.Draw( sb );
                continues.Draw( sb );
            }

            equipmentDrawer.Draw( sb );
        }

        /// <summary>
        /// Used for slots without a save; afterwards only the panel is drawn.
        /// </summary>
        public void ClearLevelInfo()
        {
            ready = false;
            rip.Hide();
            panel.SetColor( Color.White );
            Enable();
        }

        /// <summary>
        /// Pressing shifts the card 2 pixels right and down and lays out its children again;
        /// FinishTouch moves it back, so the two calls need to come in pairs.
        /// </summary>
        public override bool StartTouch( Point p, GUIProcessor processor )
        {
            bounds.X += 2;
            bounds.Y += 2;
            SetBounds( bounds );
            SoundPlayer.Play( "gui_button" );
            return true;
        }

        public override bool FinishTouch( Point p, GUIProcessor processor )
        {
            bounds.X -= 2;
            bounds.Y -= 2;
            SetBounds( bounds );
            return true;
        }

    }

    class SelectSaveScene : Scene	
	{
        private SpriteBatch     guiSpriteBatch;                  
        private GUISaveSlot[]   slots;
        private GUIImageButton[] deleteButtons;     
        private GUIImageButton  backButton;

        /// <summary>
        /// The 1-based slot awaiting delete confirmation, or -1 when there is none.
        /// </summary>
        private int             chosenSlot = -1;
        /// <summary>
        /// 0-based, indexed by slot number minus one.
        /// </summary>
        private bool[]          haveSave = new bool[3];
        private bool            finished;         


        private GameLogics      gameLogics;

        public static void RequestRequiredAssets()
        {
            ContentProxy.RequireAsset( "BaseFont", AssetType.ASSET_SPRITEFONT );      
            ContentProxy.RequireAsset( "gui/base_gui", AssetType.ASSET_TEXTURE2D );
        } 

	    public SelectSaveScene( GameLogics gameLogics )
	    {
            finished = false;
            this.gameLogics = gameLogics;
	    }

        public override SceneType GetSceneType()
        {
            return SceneType.SCENE_SELECT_SAVE;
        }


        void InitGUI()
        {
            if( guiSpriteBatch == null || guiSpriteBatch.IsDisposed )
            {
                guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
            }

            if( guiProcessor != null ) return;

            GUIFactory factory = GUIFactory.GetInstance();
            guiProcessor = factory.GetGUIProcessor( "selectsave" );

            slots = new GUISaveSlot[3];
            deleteButtons = new GUIImageButton[3];

            for( int i = 0; i < 3; i++ )
            {
                // Layout ids: slots 1-3, delete buttons 5-7, back button 10.
                slots[i] = ( GUISaveSlot )guiProcessor.GetElementById( i + 1 );
                deleteButtons[i] = ( GUIImageButton )guiProcessor.GetElementById( i + 5 );
            }
            backButton = ( GUIImageButton )guiProcessor.GetElementById( 10 );
        }

        public void InitData()
        {
            for( int i = 0; i < 3; i++ )
            {
                string name = ( i + 1 ).ToString() + ".save";
                LevelInfo li = SaveFile.LoadLevelInfo( name );

                // An invalid result leaves the slot empty and hides its delete button.
                if( li.valid == false )
                {
                    slots[i].ClearLevelInfo();
                    deleteButtons[i].Disable();
                    deleteButtons[i].Hide();
                    haveSave[i] = false;
                }
                else
                {
                    haveSave[i] = true;
                    slots[i].SetLevelInfo( li );
                    deleteButtons[i].Enable();
                    deleteButtons[i].Show();
                }
            }
        }



        public override void Init()
        {
            finished = false;
            InitGUI();
            InitData();

            if( guiProcessor != null )
            {
                guiProcessor.Animate( "outscreen", "onscreen", 10 );
            }
        }

        /// <summary>
        /// slot is 1-based, as ProcessInput passes it; GameLogics is told the slot before either
        /// branch runs.
        /// </summary>
        public void SlotPressed( int slot )
        {
            finished = true;
            gameLogics.SetSaveSlot( slot );

            if( haveSave[slot-1] )
            {
                gameLogics.StartLoadLevelFromSave( slot );
            }
            else
            {
                // An empty slot starts a new game: this scene ends and class selection starts with
                // no data.
                sceneManager.PushSceneEvent( SceneType.SCENE_SELECT_SAVE, SceneEventType.SCENE_CMD_FINISH, null );
                sceneManager.PushSceneEvent( SceneType.SCENE_SELECT_CLASS, SceneEventType.SCENE_CMD_START, null );
            }
        }

        public void DeletePressed( int slot )
        {
            chosenSlot = slot;
            // The answer is read in Resume when the confirm scene hands control back.
            sceneManager.PushSceneEvent( SceneType.SCENE_CONFIRM, SceneEventType.SCENE_CMD_START, "confirm:delete_slot" );

        }

        public override void Render()
        {
            DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
            guiProcessor.Draw( guiSpriteBatch );
            guiSpriteBatch.End();
        }

        //Handle GUI events
        public override void ProcessInput()
        {
            GUIEvent genericEvent = null;

            while( ( genericEvent = guiProcessor.NextEvent() ) != null )
            {
                if( genericEvent.type != GUIEventType.EVENT_TAP ) continue;

                for( int i = 0; i < 3; i++ )
                {
                    if( slots[i] == genericEvent.source )
                    {
                        SlotPressed( i + 1 );
                        return;
                    }

                    if( deleteButtons[i] == genericEvent.source )
                    {
                        DeletePressed( i + 1 );
                        return;
                    }
                }

                // Unlike the other controls, a tap on the back button does not return, so the loop
                // keeps reading events after Exit.
                if( backButton == genericEvent.source )
                {
                    Exit();
                }

            }

        }

        public override bool IsFinished()
        {
            return finished;
        }

        /// <summary>
        /// Takes a 1-based slot, with -1 meaning nothing was chosen; the slot's UI is cleared only
        /// when SaveFile reports the file deleted.
        /// </summary>
        public void DeleteSlot( int slot )
        {
            if( slot == -1 ) return;

            bool deleted = SaveFile.Delete( slot.ToString() + ".save" );
            if( deleted )
            {
                int idx = slot - 1;

                deleteButtons[idx].Disable();
                deleteButtons[idx].Hide();
                haveSave[idx] = false;
                slots[idx].ClearLevelInfo();
            }
        }

        public override void Leave( SceneType nextScene )
        {
            if( guiProcessor == null ) return;            

            // Opening the confirm dialog keeps this screen in place behind it; any other next
            // scene snaps it off-screen.
            if( nextScene == SceneType.SCENE_CONFIRM )
            {
                return;
            }

            guiProcessor.SetState( "outscreen" );
            
        }

        public override void Resume( SceneType fromScene )
        {
            if( fromScene != SceneType.SCENE_CONFIRM )
            {

                if( guiProcessor != null )
                {
                    guiProcessor.Animate( "outscreen", "onscreen", 10 );
                }
                return;
            }

            // Reads the confirm result and then resets chosenSlot, so a cancelled dialog forgets
            // the slot.
            ConfirmScene scene = SceneManager.StaticGetScene( SceneType.SCENE_CONFIRM ) as ConfirmScene;
            if( scene == null ) return;

            if( scene.IsConfirmed() )
            {
                //Попытка удалить слот
                DeleteSlot( chosenSlot );
            }

            chosenSlot = -1;

            if( guiProcessor != null )
            {
                guiProcessor.Animate( "outscreen", "onscreen", 10 );
            }
        }


        /// <summary>
        /// Returns to the main menu and ends this scene.
        /// </summary>
        public override bool Exit()
        {
            finished = true;
            sceneManager.PushSceneEvent( SceneType.SCENE_MAINMENU, SceneEventType.SCENE_CMD_START, null );
            sceneManager.PushSceneEvent( SceneType.SCENE_SELECT_SAVE, SceneEventType.SCENE_CMD_FINISH, null );
            return true;
        }



    }
}
