/*
 * A scene that offers the player's usable skills on up to 21 buttons and records the tapped skill
 * into a given skill slot. A caller sets the dungeon, and InitSkillSet fills the buttons from a
 * skill set and remembers the slot. Init builds the GUI once and animates it from the outscreen
 * state to the onscreen state. ProcessInput turns taps into Finish, which stores the choice in the
 * player's skill set, refreshes the main scene's skill icons and notifies that scene with
 * HELPER_SKILL_SELECTED. IsFinished reports done only after the exit animation has ended.
 */
using System;
using System.Collections.Generic;
using Dugen;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace TellaNor
{
  internal class SkillSelection : Scene
  {
    /// <summary>
    /// Skill buttons carry GUI ids 1 to 21, one for each array slot, and the cancel button has id
    /// 23.
    /// </summary>
    static int ALL_BUTTONS = 21;

    SpriteBatch guiSpriteBatch = null; 
		ButtonDescriptor[] buttonDescriptors = null;
		int allSkills = 0;
    /// <summary>
    /// A value of -1 means no slot was given, and Finish then leaves the skill set unchanged.
    /// </summary>
    int skillSlot = -1;

		GUIImageButton cancelButton = null;

    Dungeon dungeon = null;
    bool finished = false;

    public static void RequestRequiredAssets()
    {
      ContentProxy.RequireAsset( "gui/base_gui", AssetType.ASSET_TEXTURE2D );
    }

    public SkillSelection() : base()
    {
      dungeon = null;
      allSkills = 0;
      finished = false;

    }
    public void InitGUI()
    {
      // The sprite batch is renewed whenever it is missing or disposed, even on later calls, while
      // the GUI below is built only once.
      if( ( guiSpriteBatch == null ) || guiSpriteBatch.IsDisposed )
        guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();

      if( guiProcessor != null ) return;

      GUIFactory guiFactory = GUIFactory.GetInstance();
      this.guiProcessor = guiFactory.GetGUIProcessor( "skillselection" );

			this.buttonDescriptors = new ButtonDescriptor[ ALL_BUTTONS ];
			for( int i = 0; i < ALL_BUTTONS; ++i )
			{
				// Element id i + 1 maps to array index i, and ProcessInput relies on this when it
				// reads buttonDescriptors[id - 1].
				SkillButton skillButton = (SkillButton)guiProcessor.GetElementById( i + 1 );
				skillButton.SetAvailable( true );

        this.buttonDescriptors[ i ].skillButton = skillButton;
			}

      // ProcessInput recognises the cancel button by reference, not by its id.
      this.cancelButton = (GUIImageButton)( guiProcessor.GetElementById( 23 ) );
		}
    public override void Init()
    {
      InitGUI();
      // The GUI animates in only when it was actually built.
      if( guiProcessor != null )
        guiProcessor.Animate( "outscreen", "onscreen", 10 );

    }
    public override SceneType GetSceneType()
    {
      return( SceneType.SCENE_SELECT_SKILL );
    }
    public void SetDungeon( Dungeon dungeon )
    {
      this.dungeon = dungeon;
    }
    public int InitSkillSet( SkillSet sset, int skillSlot )
    {
      this.skillSlot = skillSlot;

      finished = false;

      List<Skill> skills = sset.GetAllSkills();
      allSkills = skills.Count;

      SkillGraphicsFactory sgf = SkillGraphicsFactory.GetInstance();

      int selectedSkills = 0;
      for( int i = 0; i < allSkills; ++i )
      {
        // The loop stops once all 21 buttons hold a skill, so any further skills are not offered.
        if( selectedSkills == SkillSelection.ALL_BUTTONS ) break;

        Skill skill = skills[ i ];
        // Only skills that have a type and a USAGE trigger get a button.
        if( skill.skillType == SkillType.NONE ) continue;
        if( skill.trigger != TriggerType.USAGE ) continue;
          
        buttonDescriptors[ selectedSkills ].skill = skill;
				buttonDescriptors[ selectedSkills ].skillButton.Enable();
				buttonDescriptors[ selectedSkills ].skillButton.Show();
				buttonDescriptors[ selectedSkills ].skillButton.SetColorBySkill( skill );

        // When no base name or graphics exist, the counter does not advance, so this button is
        // overwritten by the next qualifying skill or hidden by the loop below.
        String baseName = BaseSkillName.GetBaseSkillName( skill.skillType );
        if( baseName == null ) continue;

        SkillGraphics sGraphics = sgf.GetGraphicsFor( baseName );
        if( sGraphics == null ) continue;

        buttonDescriptors[ selectedSkills ].skillButton.SetIcon( sGraphics.textureWrapper, sGraphics.src );
        buttonDescriptors[ selectedSkills ].skillButton.SetActivated( false );

        selectedSkills++;
      }
			// Every button past the filled ones is disabled and hidden, which clears buttons left
			// over from an earlier call.
			for( int i = selectedSkills; i < buttonDescriptors.Length; ++i )
			{
				buttonDescriptors[ i ].skillButton.Disable();
				buttonDescriptors[ i ].skillButton.Hide();
			}
      // allSkills now counts the buttons shown, not the skills in the set, and ProcessInput
      // rejects ids above it. For example, a set of 30 skills of which 4 qualify leaves allSkills
      // at 4, so only ids 1 to 4 are accepted.
      allSkills = selectedSkills;
      
      // With nothing to choose, the scene counts as finished at once, as soon as no animation is
      // running.
      if( allSkills == 0 )
        finished = true;

      return allSkills;
    }
    public override void Render()
    {
      DrawingSettings.BeginAlphaBlend( guiSpriteBatch );
        guiProcessor.Draw( guiSpriteBatch );
      guiSpriteBatch.End();
    }
    public void Finish( Skill skill )
    {
      finished = true;

			SceneManager sceneManager = SceneManager.GetInstance();
      
      // The main scene may be missing, in which case the icon refresh and UI move are skipped but
      // the event is still pushed.
      GameScreenScene gameScene = sceneManager.GetScene( Dugen.SceneType.SCENE_MAIN ) as GameScreenScene;

      // A null skill, as sent by cancel, skips the assignment but still refreshes the main scene,
      // pushes the event and plays the exit animation.
      if( ( skill != null )&&( this.dungeon != null ) && ( this.skillSlot != -1 ) )
      {
        EquippedMonster player = dungeon.GetPlayer();
        SkillSet sset = player.GetSkillSet();

        sset.SelectActiveSkill( this.skillSlot, skill );
      }

      if( gameScene != null )
      {
        gameScene.SetSkillButtonIcons( dungeon );
        gameScene.MoveUIToScreen();
      }

      sceneManager.PushSceneEvent( SceneType.SCENE_MAIN, SceneEventType.SCENE_INPUT_ACTION, InputAction.HELPER_SKILL_SELECTED );

      // IsFinished stays false until this animation completes.
      guiProcessor.Animate( "onscreen", "outscreen", 10 );

      return;
    }
    public override void ProcessInput()
    {
      GUIEvent guiEvent = null;
      while( ( guiEvent = guiProcessor.NextEvent() ) != null )
      {
        if( guiEvent.type != GUIEventType.EVENT_TAP )
          continue;
        
        if( guiEvent.source == cancelButton )
        {
          // Cancel is ignored while the scene manager is locked for education.
          if( !sceneManager.IsLockedEducation() )
            Finish( null );
        }
        else
        {
          int id = guiEvent.source.GetGuiId();
          // Ids of -1 and ids past the filled buttons are skipped. For example, with 3 skills
          // shown, a tap on id 2 selects buttonDescriptors[1], while a tap on id 5 is ignored.
          if( ( id == -1 )||( id > allSkills ) ) continue;

          Skill skill = buttonDescriptors[ id - 1 ].skill;
          Finish( skill );
        }
      }

      return;
    }
    public override bool IsFinished()
    {
      return finished && !guiProcessor.AnimationInProgress();
    }
    public override void UpdateStringLocale( Dugen.Localisation locale )
    {
      //Nothing here for now
    }
  }
}
