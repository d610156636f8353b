/*
 * Draws the player HUD panel and keeps its parts in step with game values. SetBounds turns the
 * panel rectangle into scale factors and screen positions, measured against a 256 by 128 base
 * layout. The Update methods only pick a face or change how much of each atlas rectangle is shown,
 * and Draw layers the parts in a fixed order. A touch shifts the bounds by 2 and reruns SetBounds,
 * and the release shifts them back. ReloadResources must run before Draw so that the atlas texture
 * is loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Dugen;

namespace TellaNor
{
	internal class PlayerFace : GUIElement{

		Vector2 pos;
		Texture2D guiTexture;
		Texture2DWrapper guiTextureWrapper;
		int selector;
		SpriteDrawer hudBack;
		SpriteDrawer hudFront;
		SpriteDrawer hudEyes;
		bool showEyes;

		public override void ReloadResources()
		{
			guiTexture=guiTextureWrapper.GetTexture();
		}

		/// <summary>
		/// Faces are indexed by selector: 0 is healthy, 1 is hurt and 2 is beaten. Selector starts
		/// at 0.
		/// </summary>
		SpriteDrawer[] drawer=new SpriteDrawer[3];
		/// <summary>
		/// These are source rectangles in the atlas. The Update methods shrink their width or
		/// height so that only a fraction of each fill is copied.
		/// </summary>
		Rectangle srcCircle=new Rectangle(284,268,80,80);
		Rectangle srcGreenBar=new Rectangle(282,368,126,32);
		Rectangle srcBlueBar=new Rectangle(282,400,135,32);

		Vector2 greenBarPos=new Vector2(0,0);
		Vector2 blueBarPos=new Vector2(0,0);
		Vector2 circlePos=new Vector2(0,0);

		float baseWidth=256.0f;
		float baseHeight=128.0f;
		float scaleX=1.0f;
		float scaleY=1.0f;

		public PlayerFace(GUIPlayerFaceDesc desc){
			drawer[0]=new SpriteDrawer("face/normal");
			drawer[1]=new SpriteDrawer("face/halfbeat");
			drawer[2]=new SpriteDrawer("face/beaten");
			guiTextureWrapper=ContentProxy.GetTexture2D("gui/mainmenu", false);
			hudBack=new SpriteDrawer("gui/hud_back");
			hudFront=new SpriteDrawer("gui/hud_front");
			hudEyes=new SpriteDrawer("gui/hud_eyes");
			srcCircle.Y=908;
			this.ReloadResources();
		}

		public override void SetBounds(Rectangle newBounds){
			
			base.SetBounds(newBounds);
			
			Vector2 newPos=new Vector2(newBounds.X,newBounds.Y);
			pos=newPos;
			blueBarPos=newPos;
			greenBarPos=newPos;
			// Scale is relative to the base layout. For example, bounds of 512 by 256 give 2.0 on
			// both axes, and the offsets below are in base units.
			scaleX=(float)newBounds.Width/baseWidth;
			scaleY=(float)newBounds.Height/baseHeight;
			newPos.X+=(36)*scaleX;
			newPos.Y+=(37)*scaleY;
			for(int i=0;i<3;i++)
			{
				drawer[i].SetPosition( newPos );
				drawer[i].SetScale(scaleX);
			}
			blueBarPos.X+=(104)*scaleX;
			blueBarPos.Y+=(66)*scaleY;
			greenBarPos.X+=(104)*scaleX;
			greenBarPos.Y+=(46)*scaleY;
			circlePos.X=pos.X+(29)*scaleX;
			circlePos.Y=pos.Y+(108-srcCircle.Height)*scaleY;

			hudBack.SetPosition(pos);
			hudFront.SetPosition(pos);
			hudEyes.SetPosition(pos);
			hudBack.SetScale(scaleX);
			hudFront.SetScale(scaleX);
			hudEyes.SetScale(scaleX);
		}

		public void Update(int value,int maxValue){
			float value01=(float)value/(float)maxValue;
			// The thresholds pick the face: 25 of 100 gives 0.25 and face 2, 50 of 100 gives face
			// 1, and 75 or more gives face 0. A maxValue of 0 gives infinity or NaN, which fails
			// both tests and leaves face 0.
			if(value01<0.3f){
				selector=2;
				return;
			}
			if(value01<0.75f){
				selector=1;
				return;
			}
			selector=0;
		}

		public void UpdateCircleValue(int value,int maxValue){
			
			srcCircle.Height=0;
			
			if(maxValue!=0){
				
				// Integer math truncates here. For example, 50 of 100 gives height 40, source Y
				// 308 and a draw offset of 68 base units, so the fill grows upward from a fixed
				// bottom at base 108.
				srcCircle.Height=80*value/maxValue;
				srcCircle.Y=348-srcCircle.Height;
				circlePos.X=pos.X+(29)*scaleX;
				circlePos.Y=pos.Y+(108-srcCircle.Height)*scaleY;

				showEyes=(value==maxValue);
			}
		}

		public void UpdateGreenBar(int value,int maxValue){
			
			srcGreenBar.Width=0;
			
			if(maxValue!=0){
				srcGreenBar.Width=126*value/maxValue;
			}
		}

		public void UpdateBlueBar(int value,int maxValue){
			
			srcBlueBar.Width=0;
			
			if(maxValue!=0){
				srcBlueBar.Width=135*value/maxValue;
			}
		}

		public override void Draw(SpriteBatch batch)
		{
			hudBack.Draw(batch);

			// The bars and the circle scale both axes by scaleY, and an empty fill is skipped.
			if(srcBlueBar.Width!=0){
				batch.Draw(
					guiTexture,
					blueBarPos,
					srcBlueBar,
					Color.White, 
					0.0f,
					Vector2.Zero,
					scaleY,
					SpriteEffects.None,
					0.0f
					);
			}
			if(srcGreenBar.Width!=0){
				batch.Draw(
					guiTexture,
					greenBarPos,
					srcGreenBar,
					Color.White, 
					0.0f,
					Vector2.Zero,
					scaleY,
					SpriteEffects.None,
					0.0f
					);
			}
			if(srcCircle.Height!=0){
				batch.Draw(
					guiTexture,
					circlePos,
					srcCircle,
					Color.White, 
					0.0f,
					Vector2.Zero,
					scaleY,
					SpriteEffects.None,
					0.0f
					);
			}

			hudFront.Draw(batch);
			if(showEyes){
				hudEyes.Draw(batch);
			}

			// The face is drawn last, on top of the front frame and the eyes.
			drawer[selector].Draw(batch);

		}



		public override bool StartTouch(Point p,GUIProcessor processor){	
			bounds.X+=2;
			bounds.Y+=2;
			circlePos.X+=2;
			circlePos.Y+=2;
			SetBounds(bounds);

			return true;
		}
		public override bool FinishTouch(Point p,GUIProcessor processor){	
			bounds.X-=2;
			bounds.Y-=2;
			circlePos.X-=2;
			circlePos.Y-=2;
			SetBounds(bounds);
			return true;
		}

	}

}
