/*
 * Drives the class-selection screen: it builds a list of player class definitions, shows one at a
 * time in one of two alternating panels, and slides between the panels with animated GUI states.
 * Init builds the GUI before loading data, because InitData calls SetClass, which writes into the
 * label and drawer arrays that InitGUI fills. Tapping OK, or tapping a panel while the class is
 * unlocked, selects the class in MonsterFactory and asks the scene manager to start mode selection
 * with that definition. Tapping a locked class opens the class info scene instead, and quitting
 * returns to save selection.
 */
using System.Collections.Generic;

using Dugen;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TellaNor
{
	class SelectClassScene : Scene	
	{
        private SpriteBatch     guiSpriteBatch;         
        private GUIPanelElement[] panel;
        private GUILabel[]      className;
        private GUIEquipmentDrawer[] equipmentDrawers;
        private GUIImageButton  okButton;
        private GUIImageButton  nextButton;
        private GUIImageButton  backButton;
        private GUIImageButton  quitButton;

        /// <summary>
        /// Used only when there are no settings; any name without a player definition is skipped.
        /// </summary>
        private string[] defaultClasses = { "Warrior", "Mage", "Cleric", "Rogue" };
        /// <summary>
        /// Class definitions in display order; when settings exist, unlocked classes come first.
        /// </summary>
        private List<MonsterDefinition> classes = new List<MonsterDefinition>(32);
        private int currentClass;
        /// <summary>
        /// Only SetClass updates this, and only when settings exist and the name maps to a
        /// PlayerClass other than ALL; otherwise it keeps its previous value.
        /// </summary>
        private bool currentUnlocked;
        /// <summary>
        /// Which of the two panels (0 or 1) holds the class on screen; a non-initial SetClass
        /// writes the next class into the other panel.
        /// </summary>
        private int currentEquipmentDrawer;

        private bool finished;

        private GameLogics gameLogics;

        public static void RequestRequiredAssets()
        {
            ContentProxy.RequireAsset( "gui/base_gui", AssetType.ASSET_TEXTURE2D );
        } 

	    public SelectClassScene( GameLogics gameLogics )
	    {
            finished = false;
            this.gameLogics = gameLogics;
	    }

        public override SceneType GetSceneType()
        {
            return SceneType.SCENE_SELECT_CLASS;
        }

        public override void Init()
        {
            currentClass = 0;
            currentEquipmentDrawer = 0;

            finished = false;

            InitGUI();
            InitData();

            // InitData has already shown the class once; initial=true writes into the current
            // panel again without a slide.
            SetClass( currentClass, true, true );

            if( guiProcessor != null )
            {
                guiProcessor.Animate( "outscreen", "onscreen", 10 );
            }
        }



        //Load class data
        public void InitData()
        {
            classes.Clear();

            int next = 0;

            //All known classes
            MonsterFactory factory = MonsterFactory.GetInstance();
            Settings settings = gameLogics.GetSettings();

            if( settings == null )
            {
                for( int i = 0; i < defaultClasses.Length; i++ )
                {
                    MonsterDefinition mdef = factory.GetPlayerDefinition( defaultClasses[i] );
                    if( mdef != null )
                    {
                        classes.Add( mdef );
                    }
                }
            }
            else
            {
                //First, the playable classes
                for( int i = 0; i < ( int )PlayerClass.ALL; i++ )
                {
                    string playerClassName = PlayerClassName.GetClassName( ( PlayerClass )i  );
                    // Enum values that have no name or no player definition are left out of the
                    // list.
                    if( playerClassName == null ) continue;

                    MonsterDefinition mdef = factory.GetPlayerDefinition( playerClassName );
                    if( mdef == null ) continue;

                    // Unlocked classes are inserted at position next, which keeps them in enum
                    // order ahead of every locked class, while locked classes are appended. For
                    // example, with 0 and 2 unlocked and 1 locked, the list becomes 0, 2, 1.
                    if( settings.IsUnlocked( ( PlayerClass )i ) )
                    {
                        classes.Insert( next, mdef );
                        next++;
                    }
                    else
                    {
                        classes.Add( mdef );
                    }

                }
            }

            // The selection is reset after the rebuild because the list order may have changed.
            currentClass = 0;
            SetClass( currentClass, true, false );

        }

        public void OkPressed()
        {
            // currentClass was wrapped into range by the last SetClass call.
            string className = classes[currentClass].monsterName;
            MonsterFactory factory = MonsterFactory.GetInstance();

            factory.SelectClass( className );

            sceneManager.PushSceneEvent( SceneType.SCENE_SELECT_MODE, SceneEventType.SCENE_CMD_START, classes[currentClass] );

        }


        public override void Confirm()
        {
            // GetPlayerClass wraps the index itself; Confirm does nothing when there are no
            // settings or the class is locked.
            PlayerClass className = GetPlayerClass( currentClass );

            Settings settings = gameLogics.GetSettings();
            if( settings == null ) return;
            if( settings.IsUnlocked( className ) == false ) return;

            OkPressed();

        }

        public override bool Exit()
        {
            finished = true;
            // Leave snaps this screen to "outscreen" instead of animating when the next scene is
            // SCENE_SELECT_SAVE.
            sceneManager.PushSceneEvent( SceneType.SCENE_SELECT_SAVE, SceneEventType.SCENE_CMD_START, null );
            sceneManager.PushSceneEvent( SceneType.SCENE_SELECT_CLASS, SceneEventType.SCENE_CMD_FINISH, null );

            return true;
        }

        public void NextPressed()
        {
            // There is no bounds check here: SetClass wraps the index, for example from Count to
            // 0.
            currentClass++;
            SetClass( currentClass, false, true );
        }

        public void BackPressed()
        {
            currentClass--;
            SetClass( currentClass, false, false );
        }


        /// <summary>
        /// Wraps an index that is one step out of range (-1 or Count), then maps the definition's
        /// name to its PlayerClass.
        /// </summary>
        private PlayerClass GetPlayerClass( int index )
        {
            int classesCount = classes.Count;
            if( index < 0 ) index = classesCount - 1;
            if( index >= classesCount ) index = 0;

            MonsterDefinition mdef = classes[index];

            return PlayerClassName.GetClass( mdef.monsterName );
        }

        /// <summary>
        /// With initial=true the class goes into the visible panel with no animation. Otherwise it
        /// goes into the hidden panel and both panels slide, with left choosing the direction. For
        /// example, with panel 0 visible, Next writes panel 1 and plays onscreen1 to onscreen2.
        /// </summary>
        private void SetClass( int index, bool initial, bool left )
        {
            int classesCount = classes.Count;
            if( index < 0 ) index = classesCount - 1;
            if( index >= classesCount ) index = 0;

            MonsterDefinition mdef = classes[index];

            int eqIdx = ( initial == true ? currentEquipmentDrawer : 1 - currentEquipmentDrawer );

            className[ eqIdx ].SetLocalizedText( mdef.monsterName );

            equipmentDrawers[ eqIdx ].SetMonsterClass( mdef );

            //Open unlocked classes
            PlayerClass playerClassToUnlock = PlayerClassName.GetClass( mdef.monsterName );
            // The drawer starts out available and white; only a class that maps to a PlayerClass
            // other than ALL, with settings present, gets the lock check.
            equipmentDrawers[ eqIdx ].SetAvailable( true );

            className[ eqIdx ].SetColor( Color.White );

            if( playerClassToUnlock != PlayerClass.ALL )
            {
                Settings settings = gameLogics.GetSettings();
                if( settings != null )
                {
                    currentUnlocked = settings.IsUnlocked( playerClassToUnlock );

                    equipmentDrawers[ eqIdx ].SetAvailable( currentUnlocked );
                    className[ eqIdx ].SetColor( ( currentUnlocked == true ? Color.White : Color.DarkGray ) );

                    // The OK button follows the lock state of the class just shown.
                    okButton.Show( currentUnlocked );
                    okButton.Enable( currentUnlocked );
                    equipmentDrawers[ eqIdx ].SetLocked( !currentUnlocked );
                }
            }

            if( !initial )
            {
                if( eqIdx == 1 )
                {
                    if( left )
                    {
                        guiProcessor.Animate( "onscreen1", "onscreen2", 10 );
                    }
                    else
                    {
                        guiProcessor.Animate( "onscreen4", "onscreen3", 10 );
                    }
                }
                else
                {
                    if( left )
                    {
                        guiProcessor.Animate( "onscreen3", "onscreen4", 10 );
                    }
                    else
                    {
                        guiProcessor.Animate( "onscreen2", "onscreen1", 10 );
                    }
                }
            }

            // These are stored last, so eqIdx above is computed from the panel that was visible
            // before this call.
            currentEquipmentDrawer = eqIdx;
            currentClass = index;
        }




        public override void Render()
        {
            DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
            guiProcessor.Draw( guiSpriteBatch );
            guiSpriteBatch.End();
        }


        /// <summary>
        /// A tap on either panel confirms an unlocked class or opens details for a locked one.
        /// </summary>
        public void PanelPressed()
        {
            if( currentUnlocked )
            {
                OkPressed();
            }
            else
            {
                sceneManager.PushSceneEvent( SceneType.SCENE_CLASSINFO, SceneEventType.SCENE_CMD_START, classes[currentClass] );
            }

        }

        /// <summary>
        /// The sprite batch is recreated if it was disposed, even when the GUI already exists;
        /// elements are looked up only while guiProcessor is null.
        /// </summary>
        void InitGUI()
        {
            if( guiSpriteBatch == null || guiSpriteBatch.IsDisposed )
            {
                guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
            }

            if( guiProcessor != null ) return;

            GUIFactory factory = GUIFactory.GetInstance();
            guiProcessor = factory.GetGUIProcessor( "selectclass" );

            panel = new GUIPanelElement[2];
            // Ids come from the "selectclass" layout: panel, label and drawer ids 1, 3 and 2 form
            // set 0, and ids 5, 7 and 6 form set 1.
            panel[0] = ( GUIPanelElement )guiProcessor.GetElementById( 1 );
            panel[1] = ( GUIPanelElement )guiProcessor.GetElementById( 5 );

            className = new GUILabel[2];
            className[0] = ( GUILabel )guiProcessor.GetElementById( 3 );
            className[1] = ( GUILabel )guiProcessor.GetElementById( 7 );

            okButton = ( GUIImageButton )guiProcessor.GetElementById( 9 );
            nextButton = ( GUIImageButton )guiProcessor.GetElementById( 10 );
            backButton = ( GUIImageButton )guiProcessor.GetElementById( 11 );
            quitButton = ( GUIImageButton )guiProcessor.GetElementById( 14 );

            equipmentDrawers = new GUIEquipmentDrawer[2];
            equipmentDrawers[0] = ( GUIEquipmentDrawer )guiProcessor.GetElementById( 2 );
            equipmentDrawers[1] = ( GUIEquipmentDrawer )guiProcessor.GetElementById( 6 );

        }


        //Handle GUI events
        public override void ProcessInput()
        {
            GUIEvent genericEvent = null;

            // Non-tap events are skipped; after the first tap on a known control is handled, the
            // method returns without reading further events.
            while( ( genericEvent = guiProcessor.NextEvent() ) != null )
            {
                if( genericEvent.type != GUIEventType.EVENT_TAP ) continue;

                if( okButton == genericEvent.source )
                {
                    OkPressed();
                    return;
                }

                if( panel[0] == genericEvent.source || panel[1] == genericEvent.source )
                {
                    PanelPressed();
                    return;
                }

                if( backButton == genericEvent.source )
                {
                    BackPressed();
                    return;
                }

                if( nextButton == genericEvent.source )
                {
                    NextPressed();
                    return;
                }

                if( quitButton == genericEvent.source )
                {
                    Exit();
                    return;
                }


            }

        }

        public override bool IsFinished()
        {
            return finished;
        }



        /// <summary>
        /// When the next scene is save selection, the GUI snaps off-screen; any other next scene
        /// gets the slide-out animation.
        /// </summary>
        public override void Leave( SceneType nextScene )
        {
            if( guiProcessor == null ) return;

            if( nextScene != SceneType.SCENE_SELECT_SAVE )
            {
                guiProcessor.Animate( "onscreen", "outscreen", 10 );
            }
            else
            {
                guiProcessor.SetState( "outscreen" );
            }
        }

        /// <summary>
        /// Returns to panel 0 and redraws the current class without a slide, then plays the
        /// slide-in.
        /// </summary>
        public override void Resume( SceneType fromScene )
        {
            currentEquipmentDrawer = 0;

            SetClass( currentClass, true, false );

            if( guiProcessor != null )
            {
                guiProcessor.Animate( "outscreen", "onscreen", 10 );
            }
        }


    }
}
