/*
 * Shows a full-screen crash message and returns to the main menu when the scene is left. InitGUI
 * creates the sprite batch, the background texture wrapper, the font wrapper and a centred label
 * once, and ReloadResources copies the current texture and font out of those wrappers. InitData
 * logs the exception data, flushes the log and puts the localized message into the label. Render
 * stays blank until both the sprite batch and the background texture exist. Exit resets the scene
 * stack and starts the main menu scene.
 */
using System;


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

namespace TellaNor
{
    class CrashScene : Scene
    {
        /// <summary>
        /// A 30x30 pixel region of the gui/base_gui texture, stretched over dstBG, which spans the
        /// whole drawing target.
        /// </summary>
        Rectangle srcBG = new Rectangle( 353, 353, 30, 30);
        Rectangle dstBG = new Rectangle( 0 , 0, DrawingSettings.targetWidth, DrawingSettings.targetHeight);


        SpriteBatch guiSpriteBatch;

        bool finished = false;

        string crashText;
        GUILabel crashTextLabel;

        Texture2D bgTexture;
        SpriteFont  font;

        Texture2DWrapper bgTextureWrapper;
        SpriteFontWrapper fontWrapper;
        
        /// <summary>
        /// Registers the texture that InitGUI later fetches through ContentProxy.GetTexture2D.
        /// </summary>
        public static void RequestRequiredAssets() {
            ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
        }


        public CrashScene() {
        }

        /// <summary>
        /// Copies the current texture and font out of their wrappers; the null checks let this run
        /// before InitGUI has created them.
        /// </summary>
        public override void ReloadResources() {
            if ( bgTextureWrapper != null ) {
                bgTexture = bgTextureWrapper.GetTexture();
            }
            if ( fontWrapper != null) {
                font = fontWrapper.GetFont();
            }
            if ( crashTextLabel != null) {
                crashTextLabel.ReloadResources();
            }
        }

        public override void Render()
        {
            // Nothing is drawn until InitGUI and ReloadResources have supplied both the sprite
            // batch and the background texture.
            if ( guiSpriteBatch == null) {
                return;
            }

            if ( bgTexture == null) {
                return;
            }

            DrawingSettings.Begin( guiSpriteBatch );
            // The black tint multiplies every texel colour to black, so the stretched region
            // becomes a plain black backdrop.
            guiSpriteBatch.Draw( bgTexture, dstBG, srcBG, Color.Black);
            crashTextLabel.Draw( guiSpriteBatch );
            guiSpriteBatch.End();
        }

        public override bool IsFinished()
        {
            return finished;
        }

        public override SceneType GetSceneType()
        {
            return SceneType.SCENE_CRASH;
        }

        public void InitGUI() {
            // A disposed batch is replaced as well as a missing one, so calling this again after
            // resources were lost gives a usable batch.
            if( (guiSpriteBatch == null) || 
                    (guiSpriteBatch.IsDisposed == true) ) {
                guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
            }

            // The wrappers and the label are built only on the first call; later calls just
            // refresh the sprite batch.
            if ( bgTextureWrapper == null ) {
                bgTextureWrapper = ContentProxy.GetTexture2D("gui/base_gui",
                        true);

                fontWrapper = ContentProxy.GetBaseFont();

                crashTextLabel = new GUILabel("", fontWrapper, Color.White);
                // Resolves the texture, the font and the label's resources straight after the
                // wrappers are obtained, so the first Render can draw.
                ReloadResources();

                crashTextLabel.SetAlignment( TextAlignment.TEXT_CENTER );
                crashTextLabel.SetVerticalAlignment( VerticalAlignment.TEXT_CENTER );
                // The text is centred both ways inside a 780x460 box that starts at 10,10.
                crashTextLabel.SetBounds( 10,10, 780, 460 );
            }
        }

        public override void Init()
        {
            finished = false;
            InitGUI();
        }

        public void InitData( String crashData ) {
            finished = false;
            // The log is flushed immediately after the crash data is written. The label shows only
            // the translated app:oops text, never the data itself.
            Dugen.Logger.Log( "ExitScene: exception data is: {0}", crashData );
            Dugen.Logger.Flush();

            crashText = Dugen.Localisation.StaticTranslate("app:oops");


            // InitGUI runs first so that the label exists before its text is set.
            this.InitGUI();
            if ( crashTextLabel != null ) {
                crashTextLabel.SetText( crashText );
            }
        }

        public override bool Exit()
        {
            finished = true;
            // After the scene stack is reset, a start event is queued for the main menu scene.
            sceneManager.ResetScenes( true );
            sceneManager.PushSceneEvent( SceneType.SCENE_MAINMENU, SceneEventType.SCENE_CMD_START,
                                    true );
            return true;
        }

        public override void UpdateStringLocale( Dugen.Localisation locale ) {
        }
    }
}
