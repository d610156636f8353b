/*
 * Runs the game-mode screen that follows class selection: three mode buttons, a description label,
 * an education checkbox and OK and cancel buttons. Init only builds the GUI. InitData must then
 * supply the game logics and the chosen class definition; it restores the last mode and checkbox
 * state from settings and slides the screen in. OK saves those choices to settings, finishes both
 * selection scenes, and starts either the education game for the class or a regular game.
 */
using Dugen;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



namespace TellaNor
{
	class SelectModeScene : Scene	
	{
        private SpriteBatch     guiSpriteBatch;   
        /// <summary>
        /// Indexed by mode: 0 easy, 1 normal, 2 hardcore, matching the descriptions in
        /// HighlightMode.
        /// </summary>
        private GUIFlatButton[] modeButton = new GUIFlatButton[3];
        private GUIImageButton  cancelButton;
        private GUIImageButton  okButton;
        private GUILabel        modeDesc;

        private GUICheckBox     education;

        private int currentMode = 0;
        /// <summary>
        /// When this is false the checkbox is hidden and OK never takes the education path.
        /// </summary>
        private bool haveEducation = true;
        private bool finished;
        private MonsterDefinition monsterDefinition;


        private GameLogics      gameLogics;

        public static void RequestRequiredAssets()
        {
            ContentProxy.RequireAsset( "BaseFont", AssetType.ASSET_SPRITEFONT );
            ContentProxy.RequireAsset( "gui/base_gui", AssetType.ASSET_TEXTURE2D );
        } 

	    public SelectModeScene()
	    {
            finished = false;
	    }

        public override SceneType GetSceneType()
        {
            return SceneType.SCENE_SELECT_MODE;
        }


        void InitGUI()
        {
            if( guiSpriteBatch == null || guiSpriteBatch.IsDisposed )
            {
                guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
            }

            if( guiProcessor != null ) return;

            GUIFactory factory = GUIFactory.GetInstance();
            guiProcessor = factory.GetGUIProcessor( "selectmode" );

            cancelButton = ( GUIImageButton )guiProcessor.GetElementById( 3 );
            okButton = ( GUIImageButton )guiProcessor.GetElementById( 2 );
            modeDesc = ( GUILabel )guiProcessor.GetElementById( 9 );

            for( int i = 0; i < 3; i++ )
            {
                // The mode buttons use consecutive layout ids 4, 5 and 6.
                modeButton[i] = ( GUIFlatButton )guiProcessor.GetElementById( 4 + i );
            }

            education = ( GUICheckBox )guiProcessor.GetElementById( 7 );
        }

        /// <summary>
        /// Stores the mode and lights its button. Any value other than 0 or 1 shows the hardcore
        /// description, and a value outside 0-2 lights no button.
        /// </summary>
        public void HighlightMode( int mode )
        {
            currentMode = mode;

            for( int i = 0; i < 3; i++ )
            {
                if( i == mode )
                {
                    modeButton[i].SetBGColor( new Color( 200, 200, 200 ) );
                }
                else
                {
                    modeButton[i].SetBGColor( new Color( 20, 20, 20 ) );
                }
            }

            switch( currentMode )
            {
            case 0:
                modeDesc.SetLocalizedText( "modedesc:easy" );
                break;
            case 1:
                modeDesc.SetLocalizedText( "modedesc:normal" );
                break;
            default:
                modeDesc.SetLocalizedText( "modedesc:hardcore" );
                break;
            }
        }

        public void InitData( GameLogics gameLogics, MonsterDefinition mdef, bool haveEducation )
        {
            this.gameLogics = gameLogics;
            this.monsterDefinition = mdef;


            Settings settings = gameLogics.GetSettings();
            // Mode 2 is shown and usable only once hardcore is opened in settings, but a saved
            // last mode of 2 is still highlighted.
            modeButton[2].Enable( settings.hardCoreOpened );
            modeButton[2].Show( settings.hardCoreOpened );

            this.haveEducation = haveEducation;
            education.SetChecked( settings.lastEducation );

            HighlightMode( settings.lastGameMode );


            // Without a GUI processor, the checkbox visibility and the slide-in are skipped.
            if( guiProcessor == null ) return;
            guiProcessor.SetState( "outscreen" );

            if( haveEducation )
            {
                education.ShowAndEnable();
            }
            else
            {
                education.HideAndDisable();
            }          

            guiProcessor.Animate( "outscreen", "onscreen", 10 );
        }

        public override void Init()
        {
            finished = false;
            InitGUI();

            if( guiProcessor == null ) return;            
        }

        /// <summary>
        /// For a class named X, this selects "X0" in MonsterFactory and starts the game with id
        /// "education:X"; the id is built before the '0' is appended.
        /// </summary>
        private void StartEducation()
        {
            string name = monsterDefinition.monsterName;
            string id = "education:" + name;
            name += '0';

            MonsterFactory factory = MonsterFactory.GetInstance();
            factory.SelectClass( name );

            sceneManager.PushSceneEvent( SceneType.SCENE_SELECT_CLASS, SceneEventType.SCENE_CMD_FINISH, null );
            sceneManager.PushSceneEvent( SceneType.SCENE_SELECT_MODE, SceneEventType.SCENE_CMD_FINISH, null );
            gameLogics.StartGame( id, currentMode );

        }

        public void OkPressed()
        {
            Settings settings = gameLogics.GetSettings();
            settings.lastGameMode = currentMode;
            settings.lastEducation = education.IsChecked();
            // Saved before the game starts, so the next visit restores this mode and checkbox
            // state.
            settings.Save();

            finished = true;

            // The checkbox value is stored even when the checkbox is hidden, but it only counts
            // while haveEducation is true.
            if( haveEducation && settings.lastEducation )
            {
                StartEducation();
            }
            else
            {
                sceneManager.PushSceneEvent( SceneType.SCENE_SELECT_CLASS, SceneEventType.SCENE_CMD_FINISH, null );
                sceneManager.PushSceneEvent( SceneType.SCENE_SELECT_MODE, SceneEventType.SCENE_CMD_FINISH, null );
                // A null id starts a regular game in the chosen mode.
                gameLogics.StartGame( null, currentMode );
            }
        }

        public override void Confirm()
        {
            OkPressed();
        }


        /// <summary>
        /// This only ends this scene; no scene events are pushed.
        /// </summary>
        public void CancelPressed()
        {
            finished = true;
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

                if( genericEvent.source == cancelButton )
                {
                    CancelPressed();
                    return;
                }

                if( genericEvent.source == okButton )
                {
                    OkPressed();
                    return;
                }

                // A tap on a mode button only changes the highlight, and the loop keeps reading
                // events.
                for( int i = 0; i < 3; i++ )
                {
                    if( genericEvent.source == modeButton[i] )
                    {
                        HighlightMode( i );
                        break;
                    }
                }

            }

        }

        public override bool IsFinished()
        {
            return finished;
        }

	}
}
