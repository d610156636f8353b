/*
 * Draws every monster, the player and their status overlays on the dungeon layer. SetDungeon must
 * run before any render or monster-drawer update, because those read the dungeon field. It
 * attaches a MonsterDrawer to each living and dead monster's payload, marks their graphics in the
 * shared factory, and builds the HeroDrawer. Each frame, Update advances the shared effect
 * sprites, and RenderMonster places a monster from its tile plus an interpolated step toward its
 * moving position. It then stacks effects, health bar and status icon, all from one reused dest
 * rectangle. ParameterBar draws a frame sprite over a fill whose width tracks value/maxValue.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;


namespace TellaNor
{
	public class MonsterLayerDrawer
	{
		/// <summary>
		/// Angle added per millisecond to the dark-cloud sprite in Update; 1000 ms of updates turn
		/// it by about 0.758.
		/// </summary>
		public const float baseDelta = 0.0007575758f;
		
		// zzz
		private Rectangle destZzz = new Rectangle( 0, 0, 32, 32 );
		
		private Rectangle srcZzz = new Rectangle( 64, 0, 32, 32 );
		
		private Rectangle srcArrowDown = new Rectangle( 96, 0, 32, 32 );
		
		private Rectangle srcArrowUp = new Rectangle( 128, 0, 32, 32 );
		
		private Rectangle destArrow = new Rectangle( 0, 0, 32, 32 );
		//
		private Rectangle dest = new Rectangle( 0, 0, DrawingSettings.spriteWidth, DrawingSettings.spriteHeightFull ); // dest should be initialized!!!
		
		private Color deadTextColor = new Color( 248, 248, 255, 128 );
		
		
		/// <summary>
		/// Indexed by (int) of the StateFlag returned from a drawer's GetCurrentStatus, so the
		/// array has 16 slots and flag values must stay below 16. Only slots 6, 7, 10, 11 and 15
		/// have icons; for the null slots RenderMonster still draws the dark cloud but no icon.
		/// </summary>
		private SpriteDrawer[] statusDrawer = new SpriteDrawer[] {
			null, null, null, null, null, null, 
			new SpriteDrawer( "skill/mind_control" ),
			new SpriteDrawer( "skill/weakness" ),
			null, null,

			new SpriteDrawer( "skill/horror" ),
			new SpriteDrawer( "skill/madness" ),

			null,null,null,

			new SpriteDrawer( "skill/crown" )
		};
		
		
		private MonsterGraphicsFactory monsterGraphicsFactory;
		
		private Dungeon dungeon;
		
		
		public MonsterLayerDrawer() 
		{
			// The factory comes from GetInstance, so its marked-name and texture state is shared
			// with any other user of it.
			monsterGraphicsFactory = MonsterGraphicsFactory.GetInstance();
			
			// Half a sprite wide and 8 high at the origin; DrawHealthBar repositions it before
			// every draw.
			healthBar = new ParameterBar( Color.Green, new Rectangle( 0, 0, DrawingSettings.spriteWidth/2, 8) );
			
			fontWrapper = ContentProxy.GetBaseFont();
			

			
			icyDrawer = new SpriteDrawer( "effects/icy_cloud" );
			// The ice cloud is the only effect scaled 1.5 times the basic zoom; the others get
			// basicZoom through their constructor.
			icyDrawer.SetScale( 1.5f * DrawingSettings.basicZoom );
			
			
			shackledDrawer = new SpriteDrawer( "effects/shackled", DrawingSettings.basicZoom );
			
			darkCloud = new SpriteDrawer( "effects/small_dark_smoke", DrawingSettings.basicZoom );
			
			snoozDrawer = new SpriteDrawer( "zzz", DrawingSettings.basicZoom );
			
			auraDrawer = new SpriteDrawer( "effects/rage_sign", DrawingSettings.basicZoom );
			//
			
			for( int i = 0; i < statusDrawer.Length; i++ )
			{
				if( statusDrawer[ i ] != null )
				{
					statusDrawer[ i ].SetScale( 0.5f );
					// Status icons are drawn at half scale and tinted with entry 28 of
					// StaticData.transparent32.
					statusDrawer[ i ].SetColor( StaticData.transparent32[ 28 ] );
				}	
			}
			
			// Must come after fontWrapper and healthBar are assigned, otherwise both null checks
			// skip and font stays null.
			ReloadResources();
		}
		
		public void ReloadResources()
		{
			if( fontWrapper != null )
			{
				font = fontWrapper.GetFont();
			}
			
			if( healthBar != null )
			{
				healthBar.ReloadResources();
			}
		}
		
		// font!!!
		private SpriteFont font;
		private SpriteFontWrapper fontWrapper;
		
		//health bar
		private ParameterBar healthBar;
		
		// hero drawer (temporary)
		private HeroDrawer heroDrawer;

		
		private bool moving = false;
		
		/// <summary>
		/// A null dungeon is ignored and the previous one kept. Drawers are attached before the
		/// HeroDrawer is built, so the player graphics are already marked and textures initialised
		/// when GetGraphicsFor is called for them.
		/// </summary>
		public void SetDungeon( Dungeon dungeon )
		{
			if( dungeon == null )
			{
				return;
			}
			
			this.dungeon = dungeon;
			
			UpdateMonsterDrawersInitial();
			
			heroDrawer = new HeroDrawer( dungeon.GetPlayer(), monsterGraphicsFactory.GetGraphicsFor( "player" ), monsterGraphicsFactory.GetGraphicsFor( "player_l2" ) ); 
		}
		
		/// <summary>
		/// One sprite per effect serves every monster, so all frozen, shackled, sleeping or raging
		/// monsters show the same animation frame.
		/// </summary>
		public void Update( int ms )
		{
			icyDrawer.Update( ms );
			darkCloud.Update( ms );
			darkCloud.IncreaseAngle( baseDelta * ms );
			shackledDrawer.Update( ms );
			snoozDrawer.Update( ms );
			auraDrawer.Update( ms );
		}
		
		public void UpdateMonsterDrawers( int ms )
		{
			monsterGraphicsFactory.UpdateMonsterDrawers( ms );
		}
		

		
		/// <summary>
		/// Only monsters whose payload is still null get a drawer, so calling this again keeps
		/// existing drawers. Names are marked one by one, and textures are initialised once at the
		/// end for all of them.
		/// </summary>
		public void UpdateMonsterDrawersInitial()
		{

			
			DungeonObjectEnumerator<Monster> it = dungeon.GetMonstersEnumerator();
			// Reset's return value is replaced by the first Next in the loop; Next returning null
			// ends the walk.
			Monster monster = it.Reset();
			
			while( ( monster = it.Next() ) != null )
			{
				if( monster.payload == null )
				{
					// upload texture if needed
					MonsterDefinition md = monster.GetMonsterDefinition();
					monsterGraphicsFactory.Mark( md.monsterName );
					MonsterGraphics mg = monsterGraphicsFactory.GetGraphicsFor( md.monsterName );
					MonsterDrawer dr = new MonsterDrawer( monster, mg );
					
					monster.payload = dr;
				}
			}
			
			// dead monsters
			it = dungeon.GetDeadMonstersEnumerator();
			monster = it.Reset();
			
			while( ( monster = it.Next() ) != null )
			{
				if( monster.payload == null )
				{
					// upload texture if needed
					MonsterDefinition md = monster.GetMonsterDefinition();
					monsterGraphicsFactory.Mark( md.monsterName );
					MonsterGraphics mg = monsterGraphicsFactory.GetGraphicsFor( md.monsterName );
					
					monster.payload = new MonsterDrawer( monster, mg );
				}
			}
			
			// player must be created or cached first
			monsterGraphicsFactory.Mark( "player" );
			monsterGraphicsFactory.Mark( "player_l2" );
			
			monsterGraphicsFactory.InitMonsterTextures();
		}
		
		// not so safe for monsters on another level, but safer ( without bad_access )
		public void UpdateMonsterDrawers( bool mark )
		{

			
			// Unlike UpdateMonsterDrawersInitial, this covers only living monsters and marks names
			// only when mark is true. When the factory returns null, the payload stays null, so
			// the next call tries again. Each texture is initialised right away instead of in one
			// batch.
			DungeonObjectEnumerator<Monster> it = dungeon.GetMonstersEnumerator();
			Monster monster = it.Reset();
			
			while( ( monster = it.Next() ) != null )
			{
				if( monster.payload == null )
				{
					// upload texture if needed
					MonsterDefinition md = monster.GetMonsterDefinition();
					if( mark == true )
					{
						monsterGraphicsFactory.Mark( md.monsterName );
					}
					MonsterGraphics mg = monsterGraphicsFactory.GetGraphicsFor( md.monsterName );
					
					if( mg != null )
					{
						monster.payload = new MonsterDrawer( monster, mg );
						mg.InitTexture();
					}
				}
			}
		}
		
		// dead Monster
		public void RenderDeadMonster( SpriteBatch batch, RenderState renderState, MonsterDrawerBind bind )
		{
			if( bind.drawer == null )
			{
				return;
			}
			
			DungeonPos pos = bind.monster.GetPos();
			DungeonTile tile;
			
			// Dead monsters are drawn only on a tile that exists and is visible, at the bind's
			// stored visualPos.
			if( dungeon.GetTileSafe( pos, out tile ) == false )
			{
				return;
			}
			
			if( tile.visible == false )
			{
				return;
			}
			
			bind.drawer.DrawDead( batch, bind.visualPos );
		}
		
		public void DrawHealthBar( SpriteBatch batch, Rectangle to, Monster monster, Stats stats )
		{

			// Shifting a quarter sprite right centres the half-width bar; it sits spriteHeight +
			// 20 below the top of to.
			healthBar.SetPosXY( to.X + DrawingSettings.spriteWidth / 4, to.Y + DrawingSettings.spriteHeight + 20 );
			healthBar.SetValueAndMaxValue( stats.GetHP(), stats.GetMaxHP() );
			
			// Monsters with MONSTER_STRONG get an orange-red fill instead of green.
			bool isProtected = monster.IsFlagSet( MonsterFlag.MONSTER_STRONG );
			
			healthBar.Draw( batch, isProtected ? Color.OrangeRed : Color.Green );
			
			Vector2 position = new Vector2( to.X, to.Y + DrawingSettings.spriteHeightFull );
			
			// A mind-controlled monster gets a green '*' 10 pixels left of its lower left corner.
			if( monster.GetStatus().IsMindControlled() )
			{
				position.X = position.X - 10;
				batch.DrawString( font, "*", position, Color.Green );
			}
		}
		
		public void DrawSnooz( SpriteBatch batch, Rectangle to, Monster monster, RenderState renderState )
		{
			// The sleep sprite starts at the horizontal middle of the sprite's top edge.
			destZzz.X = to.X + DrawingSettings.spriteWidth / 2;
			destZzz.Y = to.Y;
			
			snoozDrawer.SetPosition( destZzz.X, destZzz.Y );
			snoozDrawer.Draw( batch );
		}
		
		public void DrawStunned( SpriteBatch batch, Rectangle to, Monster monster, RenderState renderState )
		{
			// The '?' rises 5 pixels per renderState.frame; at frame 3 it is 15 pixels above frame
			// 0.
			Vector2 position = new Vector2( to.X + DrawingSettings.spriteWidth / 2, to.Y + DrawingSettings.spriteHeight / 20 - 5 * renderState.frame );

			batch.DrawString( font, "?", position, Color.Yellow );
		}
		
		public void SetMoving( bool toSet )
		{
			this.moving = toSet;
		}
		
		public void RenderPlayer( SpriteBatch batch, RenderState renderState )
		{
			if( heroDrawer == null )
			{
				return;
			}
			
			heroDrawer.Draw( batch, renderState, moving );
		}
		
		public void RenderDeadPlayer( SpriteBatch batch, RenderState renderState )
		{
			if( heroDrawer == null )
			{
				return;
			}
			
			heroDrawer.DrawDead( batch, renderState, moving );
		}
		
		public void UpdatePlayer( int ms )
		{
			if( heroDrawer == null )
			{
				return;
			}
			
			heroDrawer.Update( ms );
		}

		public void RenderMonster( SpriteBatch batch, MonsterDrawerBind bind, RenderState renderState, int playerY )
		{
			// Dead monsters are skipped here; RenderDeadMonster draws them.
			if( bind.isDead == true )
			{
				return;
			}
			
			Monster monster = bind.monster;
			DungeonPos pos = monster.GetPos();
			
			if( pos.IsInvalid() == true )
			{
				return;
			}
			
			int x, y;
			x = pos.X;
			y = pos.Y;
			
			// dest becomes an anchor half a sprite right and a full sprite height below the tile's
			// corner: tile (3, 2) gives X = 3*spriteWidth + spriteWidth_2 and Y = 2*spriteHeight +
			// spriteHeightFull.
			dest.X = x * DrawingSettings.spriteWidth + DrawingSettings.spriteWidth_2;
			dest.Y = y * DrawingSettings.spriteHeight + DrawingSettings.spriteHeightFull;
			
			DungeonPos movingPos = monster.GetMovingPos();
			
			bool moving = !movingPos.IsInvalid();
			
			if( moving )
			{
				// The tile difference (-1, 0 or 1 for an adjacent step) times the per-frame share
				// slides the sprite toward its next tile; a step one tile right adds
				// monsterPathShareWidth to X.
				dest.X += ( movingPos.X - x ) * renderState.monsterPathShareWidth;
				dest.Y += ( movingPos.Y - y ) * renderState.monsterPathShareHeight;
			}
			
			// updated visual pos
			if( bind.drawer != null )
			{
				bind.drawer.Draw( batch, dest, moving );
			}
		
			// Captured before dest is shifted back, so shackles and ice sit on the sprite anchor.
			Vector2 position = new Vector2( dest.X, dest.Y );
			 
			if( bind.isShackled == true )
			{
				shackledDrawer.Draw( batch, position );
			}
			
			if( bind.isFrozen == true )
			{
				icyDrawer.Draw( batch, position );
			}
			
			
			// After these two shifts dest is back at the tile's top-left corner plus any movement
			// offset, the frame that the health bar, '?' and sleep sprite expect.
			dest.Y -= DrawingSettings.spriteHeightFull;
			
			// Status icons, dark cloud and rage sign go 30 pixels above the top of the tile.
			position = new Vector2( dest.X, dest.Y - 30 );
			
			dest.X -= DrawingSettings.spriteWidth_2;

			// health bar and low hp state
			if( monster.GetLastAttacked() < 3 )
			{
				// The bar shows only while GetLastAttacked is below 3.
				DrawHealthBar( batch, dest, monster, bind.stats );
			}
			
			// stunned
			if( bind.isStunned == true )
			{
				DrawStunned( batch, dest, monster, renderState );
				
			}
			
			if( bind.isSleepy == true )
			{
				DrawSnooz( batch, dest, monster, renderState );
			}

			if( bind.drawer == null )
			{
				// Without a drawer there is no status to query, so status icons and the rage sign
				// are skipped too.
				return;
			}

			StateFlag flag = bind.drawer.GetCurrentStatus();
			
			// ALL means no status to show; any other flag draws the dark cloud, then the matching
			// icon if the table has one.
			if( flag != StateFlag.ALL )
			{
				SpriteDrawer drawer = statusDrawer[ (int) flag ];
				darkCloud.Draw( batch, position );
				
				if( drawer != null )
				{
					drawer.Draw( batch, position );
				}
			}
			
			if( bind.isRage == true )
			{
				auraDrawer.Draw( batch, position );
			}


		}

		
		public HeroDrawer GetPlayerDrawer()
		{
			return heroDrawer;
		}
		
		// smoke above creatures
		private SpriteDrawer darkCloud;
		
		private SpriteDrawer icyDrawer;

		private SpriteDrawer shackledDrawer;

		private SpriteDrawer snoozDrawer;
		
		
		private SpriteDrawer auraDrawer;
	}
	
	/// <summary>
	/// A two-layer bar: a coloured fill whose width tracks value/maxValue, covered by a
	/// white-tinted frame, both cut from gui/base_gui.
	/// </summary>
	class ParameterBar : GUIElement
	{
		protected Texture2D texture;
		protected Rectangle src, srcSolid;
		
		protected Rectangle dest, destSolid;
		
		protected Texture2DWrapper textureWrapper;
		
		private int value, maxValue; // current value can't be greater than max
		
		protected Color color = Color.White;
		
		/// <summary>
		/// Full fill width, saved once so each update scales from it rather than from an already
		/// shrunk width.
		/// </summary>
		protected int destSolidWidth;
		
		public override void ReloadResources()
		{
			texture = textureWrapper.GetTexture();
		}


		public ParameterBar( Color color, Rectangle where ) 
		{
			textureWrapper = ContentProxy.GetTexture2D( "gui/base_gui", true );

			src.X = 416;
			src.Y = 192;
			src.Width = 64;
			src.Height = 16;
			//  health

			srcSolid.X = 416;
			srcSolid.Y = 208;
			srcSolid.Width = 64; // solid texture
			srcSolid.Height = 16;
			
			dest = where;
			
			destSolid = where;
			
			destSolidWidth = destSolid.Width;
			
			this.color = color;
			
			// Needs textureWrapper, which is set first above.
			ReloadResources();
		}

		
		// already in pos
		public void SetMaxValue( int mvalue )
		{
			this.maxValue = mvalue;
		}
			
		/// <summary>
		/// Multiplying before dividing keeps integer precision: a 32-pixel bar at 7 of 10 gives 224
		/// / 10 = 22 pixels. When maxValue is 0, the fill keeps its previous width.
		/// </summary>
		public void SetValueAndMaxValue( int mvalue, int mmaxValue )
		{
			this.value = mvalue;
			this.maxValue = mmaxValue;
			
			if( maxValue != 0 )
			{
				this.destSolid.Width = destSolidWidth * value / maxValue;
			}
		}
		
		//already in pos
		public void SetValue( int mvalue )
		{
			// Scales against whatever maxValue was set last.
			this.value = mvalue;
			
			if( maxValue != 0 )
			{
				this.destSolid.Width = destSolidWidth * value / maxValue;
			}
		}
		
		/// <summary>
		/// Frame and fill share one top-left corner; widths are unchanged.
		/// </summary>
		public void SetPosXY( int x, int y )
		{
			this.dest.X = x;
			this.dest.Y = y;
			this.destSolid.X = x;
			this.destSolid.Y = y;
		}
		
		public override void Draw( SpriteBatch sb )
		{
			// A zero value skips the fill; the frame is drawn afterwards so it lies on top.
			if( value != 0 )
			{
				sb.Draw( texture, destSolid, srcSolid, color );
			}
	
			sb.Draw( texture, dest, src, Color.White );		
		}
		
		// alternative draw function
		public void Draw( SpriteBatch sb, Color barColor )
		{
			// Same as Draw(SpriteBatch) except barColor replaces the stored color for the fill.
			if( value != 0 )
			{
				sb.Draw( texture, destSolid, srcSolid, barColor );
			}
	
			sb.Draw( texture, dest, src, Color.White );		
	
		}
	}
}
