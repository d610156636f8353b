/*
 * Shows a scrolling credits screen. InitData lays out the translated phrases of a StoryData below
 * the bottom edge of the screen. Update moves them all upward by a time-based distance while
 * fading in a GUI image, and Render draws the phrases over the GUI. The scene ends when the
 * accumulated scroll passes the bottom of the last phrase or when the screen is tapped. If the
 * story data asked for a reset, ending calls ResetScenes on the scene manager and queues a start
 * event for the main menu.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using Dugen;

namespace TellaNor
{
	internal class CreditsScene: Scene {

		private SpriteBatch guiSpriteBatch;
		private bool finished;
		private GUIStaticImage image;
		private SpriteFont baseFont;
		private SpriteFont headerFont;
		private SpriteFontWrapper baseFontWrapper;
		private SpriteFontWrapper headerFontWrapper;
		private float offset;
		private float lastOffset;

		private TextPosStruct[] phrases;
		private int allPhrases;
		private int startPhrase;

		private bool reset;

		public static void RequestRequiredAssets(){
			ContentProxy.RequireAsset("BaseFont", AssetType.ASSET_SPRITEFONT);
			ContentProxy.RequireAsset("Middle", AssetType.ASSET_SPRITEFONT);
			ContentProxy.RequireAsset("gui/base_gui", AssetType.ASSET_TEXTURE2D);
		}

		public override SceneType GetSceneType(){
			return SceneType.SCENE_CREDITS;
		}

		/// <summary>
		/// The sprite batch is recreated whenever it is missing or disposed, but the GUI, image and
		/// font wrappers are built only on the first call; later calls return early because
		/// guiProcessor is already set.
		/// </summary>
		private void InitGUI(){
			if (guiSpriteBatch == null || guiSpriteBatch.IsDisposed){
				guiSpriteBatch = SpriteBatchFactory.GetSpriteBatch();
			}
			if (guiProcessor != null){
				return;
			}
			GUIFactory factory = GUIFactory.GetInstance();
			guiProcessor = factory.GetGUIProcessor("credits");
			image = (GUIStaticImage) guiProcessor.GetElementById(1);//the image of text

			baseFontWrapper = ContentProxy.GetBaseFont();
			headerFontWrapper = ContentProxy.GetFont("Middle", true);
			ReloadResources();
		}

		/// <summary>
		/// Refetches both fonts from their wrappers and reloads the image. InitData measures text
		/// with baseFont, so this must have run, through Init, before InitData lays out phrases.
		/// </summary>
		public override void ReloadResources(){
			base.ReloadResources();
			if (baseFontWrapper != null){
				baseFont = baseFontWrapper.GetFont();
			}
			if (headerFontWrapper != null){
				headerFont = headerFontWrapper.GetFont();
			}
			if (image != null){
				image.ReloadResources();
			}
		}

		/// <summary>
		/// frame drives the image fade-in: the initial 255 is already past the 235 limit in Update,
		/// so no fading happens until Init sets it to 0.
		/// </summary>
		private System.Int32 frame = 255;
		private System.Int32 fpsLimiter = 2;
		private System.Single pixPerMs = 1.0f;

		public CreditsScene(){
			finished = false;
		}

		/// <summary>
		/// With null data the scene has no phrases and no reset, while pixPerMs and lastOffset keep
		/// their earlier values.
		/// </summary>
		public void InitData(StoryData sd){
			if (sd == null){
				reset = false;
				allPhrases = 0;
				fpsLimiter = 2;
				return;
			}
			fpsLimiter = sd.GetFPS();

			// Scroll speed in pixels per millisecond: with targetHeight 800 and an FPS value of 1
			// this is 800 / 15840 ≈ 0.0505, so the text moves one screen height in 15840 ms; a
			// larger FPS value slows the scroll proportionally.
			pixPerMs = (System.Single) DrawingSettings.targetHeight / (15840 * fpsLimiter);

			reset = sd.NeedReset();

			allPhrases = sd.Count();
			if (allPhrases == 0){
				return;
			}
			phrases = new TextPosStruct[allPhrases];
			// Phrases start at targetHeight, just below the visible area, and are stacked downward
			// so the scroll brings them in from the bottom.
			System.Int32 baseHeigth = DrawingSettings.targetHeight;
			CreditsPhrase[] cphs = sd.GetPhrases();
			TextAlignment textAlign = sd.GetAlignment();
			for(System.Int32 i = 0; i < allPhrases; ++i){
				phrases[i].text = Localisation.StaticTranslate(cphs[i].text);
				phrases[i].font = baseFont;
				Vector2 size = phrases[i].font.MeasureString(phrases[i].text);
				switch(textAlign) {
				case TextAlignment.TEXT_CENTER: 
					phrases[i].pos.X = (System.Int32) ((DrawingSettings.targetWidth - size.X) / 2);
					break;
				case TextAlignment.TEXT_LEFT:
					phrases[i].pos.X = (40 * DrawingSettings.scaleX);
					break;
				case TextAlignment.TEXT_RIGHT:
					phrases[i].pos.X = DrawingSettings.targetWidth - 20 - size.X;
					break;
				}
				phrases[i].dpos.X = phrases[i].pos.X;
				phrases[i].dpos.Y = phrases[i].pos.Y;
				// Headers get 50 extra pixels above them. Example: with targetHeight 800, a header
				// 30 high with pad 10 lands at Y 850 and moves the next line to 890; a 20-high
				// line there gives lastOffset 910, the scroll distance after which the credits
				// end.
				if (cphs[i].header){
					baseHeigth += 50;
				}
				phrases[i].pos.Y = baseHeigth;
				phrases[i].color = cphs[i].header ? Color.Yellow : Color.White;
				baseHeigth += (System.Int32) (size.Y + cphs[i].pad);
				lastOffset = (System.Int32) (phrases[i].pos.Y + size.Y);
			}
		}

		public override void Init(){
			finished = false;
			offset = 0.0f;
			frame = 0;
			InitGUI();
		}

		public void ScreenTouched(){
			finished = true;
			CheckReset();
		}

		private void CheckReset(){
			if (reset){
				sceneManager.ResetScenes(false);
				sceneManager.PushSceneEvent(SceneType.SCENE_MAINMENU, SceneEventType.SCENE_CMD_START, null);
			}
		} 

		/// <summary>
		/// Phrases are drawn only while scrolling is still in progress, starting from the
		/// startPhrase that Update computed.
		/// </summary>
		public override void Render(){
			DrawingSettings.BeginAlphaBlend(guiSpriteBatch);
			guiProcessor.Draw(guiSpriteBatch);
			if (offset < lastOffset && startPhrase < allPhrases){
				for(System.Int32 i = startPhrase; i < allPhrases; ++i){
					guiSpriteBatch.DrawString(phrases[i].font, phrases[i].text, phrases[i].pos, phrases[i].color);
				}
			}
			guiSpriteBatch.End();
		}

		public override void ProcessInput(){
			GUIEvent guiEvent = null;
			while((guiEvent = guiProcessor.NextEvent()) != null){
				switch(guiEvent.type){
				case GUIEventType.EVENT_TAP: 
					ScreenTouched();
					break;
				}
			}
  		}

		/// <summary>
		/// Advances the fade by one table entry per call, then moves every phrase up by the elapsed
		/// milliseconds times pixPerMs. Once offset has passed lastOffset, the scene marks itself
		/// finished and stops moving the text.
		/// </summary>
		public override void Update(GameTime gm, bool top){
 			if (frame < 235){
				++frame;
				image.SetColor(StaticData.transparent256[frame]);
			}
			System.Single delta = pixPerMs * gm.ElapsedGameTime.Milliseconds;
			if (offset > lastOffset){
				finished = true;
				return;
			}
			offset += delta;
			startPhrase = -1;
			for(System.Int32 i = 0; i < allPhrases; ++i){
				phrases[i].pos.Y -= delta;
				// dpos keeps a truncated integer copy of the new Y.
				phrases[i].dpos.Y = (System.Int32) phrases[i].pos.Y;
				if (startPhrase == 0 && phrases[i].pos.Y > -30){
					startPhrase = i;
				}
			}
			if (startPhrase == -1){
				startPhrase = 0;
			}
		}

		/// <summary>
		/// Update only sets the finished flag, so the reset path for a completed scroll is
		/// triggered here.
		/// </summary>
		public override bool IsFinished(){
			if (offset > lastOffset){
				CheckReset();
			}
			return finished;
		}
	
		public override bool Exit(){
			if (reset){
				CheckReset();
				return false;	//so that we don't try to go back to the ingame scene
			}
			return true;
		}

		public override void UpdateStringLocale(Localisation locale){
		}

	}

}
