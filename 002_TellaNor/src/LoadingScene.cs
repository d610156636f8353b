/*
 * Shows a loading screen made of a full-screen background image, held by a GUI processor, and a
 * gear drawn from a 62x62 region of the same texture that spins in the lower right corner. Init
 * builds the sprite batch and GUI once and keeps them on later calls. Update turns the gear a
 * fixed step each frame, and Render draws the GUI and then the gear inside one alpha-blended
 * batch. The scene reports finished only after SetFinished is called, and leaving for the main
 * scene resets the main game screen's UI.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Dugen;

namespace TellaNor
{
    class LoadingScene : Scene
    {
        private SpriteBatch guiSpriteBatch;
        private bool finished;

        private Texture2D loadingTexture;
        /// <summary>
        /// Holds the background asset. ReloadResources pulls the drawable texture out of it, so the
        /// gear uses whatever texture the wrapper currently holds.
        /// </summary>
        private Texture2DWrapper loadingTextureWrapper;

        /// <summary>
        /// Rotation in radians, raised by 0.1 on every Update, so one full turn takes about 63
        /// updates (2π / 0.1 ≈ 62.8).
        /// </summary>
        float angle = 0.0f;

        /// <summary>
        /// The path must match the one Init passes to ContentProxy.GetTexture2D.
        /// </summary>
        public static void RequestRequiredAssets()
        {
            ContentProxy.RequireAsset("backgrounds/castle_800x480", AssetType.ASSET_TEXTURE2D);
        }
        private Rectangle srcBG = new Rectangle(0, 0, 800, 480);
        private Rectangle srcGears = new Rectangle(1, 625, 62, 62);
        private Vector2 gearsPos = new Vector2(720, 400);
        /// <summary>
        /// This is the centre of the 62x62 gear region, so the gear spins in place around gearsPos
        /// instead of swinging around its corner.
        /// </summary>
        private Vector2 gearsOrigin = new Vector2(31, 31);
        
        public LoadingScene()
        {
        }

        public override void ReloadResources()
        {
            base.ReloadResources();

            // Init calls this after it creates the wrapper, but a reload before Init has no
            // wrapper yet, so the texture is left as it is.
            if (loadingTextureWrapper != null)
            {
                loadingTexture = loadingTextureWrapper.GetTexture();
            }
        }

        public void RenderBG()
        {
            // This must run between Begin and End on guiSpriteBatch. It draws the gear region at
            // scale 1 and depth 0, rotated by the current angle.
            guiSpriteBatch.Draw(loadingTexture,
                                gearsPos,
                                srcGears,
                                Color.White,
                                angle,
                                gearsOrigin,
                                1.0f,
                                SpriteEffects.None, 0);

        }
        public override void Render()
        {
            // Nothing is drawn until Init has created the batch.
            if (guiSpriteBatch == null)
            {
                return;
            }

            DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
            guiProcessor.Draw(guiSpriteBatch);

            RenderBG();

            guiSpriteBatch.End();
        }

        /// <summary>
        /// Same drawing as Render, but without the spinning gear.
        /// </summary>
        public void RenderWithoutGears()
        {
            if (guiSpriteBatch == null)
            {
                return;
            }

            DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
            guiProcessor.Draw(guiSpriteBatch);
            guiSpriteBatch.End();
        }
        public override void ProcessInput()
        {
        }

        public override bool IsFinished()
        {
            return finished;
        }

        public override SceneType GetSceneType()
        {
            return SceneType.SCENE_LOADING;
        }
        public override void Init()
        {
            finished = false;

            if (guiSpriteBatch == null ||
                guiSpriteBatch.IsDisposed)
            {
                // A disposed batch is replaced even when the GUI already exists.
                guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
            }

            // The GUI is built only on the first Init, and later calls keep the existing image and
            // texture.
            if (guiProcessor != null)
            {
                return;
            }

            guiProcessor = new GUIProcessor();

            loadingTextureWrapper = ContentProxy.GetTexture2D("backgrounds/castle_800x480", false);

            GUIStaticImage loadingImage = new GUIStaticImage(srcBG, loadingTextureWrapper);
            loadingImage.Disable();
            // Stretches the background to the full target resolution, whatever the source
            // rectangle's size.
            loadingImage.SetBounds(0, 
                                   0, 
                                   DrawingSettings.targetWidth, 
                                   DrawingSettings.targetHeight);
            guiProcessor.Add(loadingImage);
            // Fills loadingTexture from the new wrapper; without this step RenderBG would draw
            // with no texture.
            ReloadResources();
        }

        public void SetFinished()
        {
            finished = true;
        }
        public override void Update(GameTime gm, bool top)
        {
            base.Update(gm, top);
            angle += 0.1f;
        }

        public override void Leave(SceneType nextScene)
        {
            // Only a move to the main scene triggers the reset of the game screen's UI position,
            // and nothing happens if that scene is missing.
            if (nextScene == SceneType.SCENE_MAIN)
            {
                GameScreenScene gs = SceneManager.StaticGetScene(SceneType.SCENE_MAIN) as GameScreenScene;
                if (gs != null)
                {
                    gs.MoveUIToScreenResetting();
                }
            }
        }

        public override bool Exit()
        {
            return false;
        }

        public override void UpdateStringLocale(Localisation locale)
        {
        }
    }
}
