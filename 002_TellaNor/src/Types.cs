/*
 * Shared enumerations, small value records and one delegate used across the game's scenes and
 * widgets. Most enums take implicit values starting at 0, so reordering them or inserting a member
 * renumbers every member that follows. DrawingItem, LanguageSetting and RateQuestion set explicit
 * values that the code keeps fixed. RateScene shows two of them in use: AssetType selects the
 * asset kind passed to ContentProxy.RequireAsset, and RateQuestion records the rating answer.
 */
using System.Xml.Linq;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
	public enum AccelerationMode
	{
		None,
		Scalar,
		EndVelocity,
		Vector,
	}

	public enum AssetType
	{
		ASSET_TEXTURE2D,
		ASSET_SPRITEFONT,
		ASSET_SOUNDEFFECT,
		ASSET_PARTICLE_SYSTEM,
		ASSET_BGM,
	}

	public enum BasicDecorationType
	{
		BASIC_DECORATION_ROOM,
		BASIC_DECORATION_HWALL,
		BASIC_DECORATION_VWALL,
		BASIC_DECORATION_SPECIAL,
		BASIC_DECORATION_TWALL,
		BASIC_DECORATION_ROOM_2X2,
		BASIC_DECORATION_ALL,
	}

	public enum BasicTileType
	{
		BASIC_TILE_ROOM,
		BASIC_TILE_HWALL,
		BASIC_TILE_VWALL,
		BASIC_TILE_CORRIDOR,
		BASIC_TILE_LADDER,
		BASIC_TILE_LTWALL,
		BASIC_TILE_ITEM,
		BASIC_TILE_TWALL,
		BASIC_TILE_DWALL,
		BASIC_TILE_RDOOR,
		BASIC_TILE_LDOOR,
		BASIC_TILE_TDOOR,
		BASIC_TILE_BDOOR,
		BASIC_TILE_ALL,
	}

	/// <summary>
	/// With no access modifier this struct is internal, so code outside this assembly cannot see
	/// it.
	/// </summary>
	struct ButtonDescriptor
	{
		public Dugen.Skill skill;
		public SkillButton skillButton;
	}

	/// <summary>
	/// Values run from 0 to 17 in declaration order, so each member's number depends on its
	/// position.
	/// </summary>
	public enum ChunkCode
	{
		CHUNK_LEVEL,
		CHUNK_MONSTERS,
		CHUNK_PLAYER,
		CHUNK_MAP,
		CHUNK_LARVAS,
		CHUNK_DOORS,
		CHUNK_TELEPORTS,
		CHUNK_ITEMS,
		CHUNK_ITEM_CONTAINERS,
		CHUNK_TRAPS,
		CHUNK_SKILLS,
		CHUNK_EQUIPMENT,
		CHUNK_OBJECTS,
		CHUNK_POTIONTABLE,
		CHUNK_SKILLTABLE,
		CHUNK_LADDERS,
		CHUNK_DECORATIONS,
		CHUNK_EVENTSTORAGE,
	}

	public struct CreditsPhrase
	{
		public bool header;
		public int pad;
		public string text;
	}

	public struct DrawableString
	{
		public Dugen.Trait trait;
		public int value;
		public int realValue;
		public Dugen.StatsChangeType type;
		public string str;
		public Color color;
		public Vector2 pos;
		public bool affected;
		public SpriteDrawer drawer;
	}

	/// <summary>
	/// The values are explicit and skip 3 and 4. Casting either of those integers gives a value
	/// that matches no name here.
	/// </summary>
	public enum DrawingItem
	{
		ARMOR = 0,
		WEAPON = 1,
		SHIELD = 2,
		HELMET = 5,
		PLAYER = 6,
		PLAYER_L2 = 7,
	}

	public enum GUIElementType
	{
		GUI_NONE,
		GUI_LABEL,
		GUI_IMAGE_BUTTON,
		GUI_PANEL,
		GUI_SPRITE,
		GUI_TAKE_BUTTON,
		GUI_SKILL_BUTTON,
		GUI_PLAYER_FACE,
		GUI_STATUS_DRAWER,
		GUI_STATIC_IMAGE,
		GUI_EQUIPMENT_DRAWER,
		GUI_SKILL_TAB_WINDOW,
		GUI_EQUIPMENT_PLACE,
		GUI_TRAIT_INFO,
		GUI_TRAIT_BUTTON,
		GUI_RESISTANCE_BUTTON,
		GUI_ITEM_STATS,
		GUI_SAVE_SLOT,
		GUI_FLAT_BUTTON,
		GUI_CHECKBOX,
		GUI_IMAGE_PANEL,
		GUI_SLIDER,
		GUI_WEAPON_BUTTON,
		GUI_POTION_BUTTON,
		GUI_DRINK_BUTTON,
		GUI_POTION_RIBBON,
	}

	/// <summary>
	/// RateScene acts only on EVENT_TAP and skips long taps.
	/// </summary>
	public enum GUIEventType
	{
		EVENT_TAP,
		EVENT_LONG_TAP,
	}

	public enum GraphicsEffectType
	{
		GEFFECT_NONE,
		GEFFECT_VTEXT,
		GEFFECT_BLOOD_SPILL,
		GEFFECT_BOOM_EFFECT2,
		GEFFECT_PARTICLE_SYSTEM,
		GEFFECT_HEAL,
		GEFFECT_SPARKLE_FLOW,
		GEFFECT_CRYSTALL_TAKE,
		GEFFECT_FIREBALL,
		GEFFECT_FLYING_SPRITE,
		GEFFECT_STATIC_SPRITE,
		GEFFECT_STATIC_LIGHT,
		GEFFECT_SHOCK,
		GEFFECT_CIRCLE,
		GEFFECT_FIELD_PARTICLES,
		GEFFECT_ROTATING_SPRITE,
		GEFFECT_SPARKS_TO_CENTER,
		GEFFECT_DARK_CLOUD,
		GEFFECT_SHRINKING_SPRITE,
		GEFFECT_ALL,
	}

	public enum InputAction
	{
		NONE,
		MOVE_NORTH,
		MOVE_SOUTH,
		MOVE_WEST,
		MOVE_EAST,
		LOOK_NORTH,
		LOOK_SOUTH,
		LOOK_WEST,
		LOOK_EAST,
		TAKE_ITEM,
		KEEP_POTION,
		DROP_ITEM,
		PRESS_SKILL1,
		PRESS_SKILL2,
		PRESS_SKILL3,
		PRESS_SKILL4,
		ATTACK,
		TOGGLE_MAP,
		LOAD,
		SAVE,
		TOGGLE_EQUIPMENT,
		TOGGLE_LEVELUP,
		TOGGLE_SKILL_SELECT_1,
		TOGGLE_SKILL_SELECT_2,
		TOGGLE_SKILL_SELECT_3,
		TOGGLE_SKILL_SELECT_4,
		TOGGLE_STATS,
		TOGGLE_GAME_MENU,
		TOGGLE_DEBUG_MAP,
		TOGGLE_MINIMAP,
		TOGGLE_FULLSCREEN,
		ROTATE,
		EXIT,
		CONFIRM,
		CHANGE_WEAPON,
		DRINK_HP_POTION,
		DRINK_MP_POTION,
		DRINK_POTION,
		HELPER_SKILL_SELECTED,
		HELPER_TAKE_ITEM_PRESSED,
		HELPER_SKILL_BOUGHT,
		HELPER_FIRST_SKILL_SELECTED,
	}

	public struct ItemFrame
	{
		public Rectangle source;
		public Vector2 offset;
		public SpriteEffects effect;
	}

	/// <summary>
	/// The default is 1024, far from the concrete languages 0 and 1, so it cannot be mistaken for
	/// either of them.
	/// </summary>
	public enum LanguageSetting
	{
		LANGUAGE_DEFAULT = 1024,
		LANGUAGE_RUSSIAN = 0,
		LANGUAGE_ENGLISH_US = 1,
	}

	public struct LightSource
	{
		public int x;
		public int y;
		public int intensity;
	}

	public struct MainMenuBat
	{
		public Vector2 pos;
		public Vector2 vel;
		public Vector2 vel2;
		public SpriteDrawer drawer;
		public float scale;
		public int frame;
	}

	public enum PanelType
	{
		BUTTON_FRAME,
		WINDOW_FRAME,
		BUTTON,
		WINDOW,
		BACKSIDE,
		WHITE_FRAME,
	}

	struct Particle_t
	{
		public Vector2 pos;
		public int frame;
		public Vector2 vel;
		public Rectangle src;
		public float angle;
	}

	/// <summary>
	/// Numbering starts at 1, so default(RateQuestion), which is 0, matches no named member.
	/// RateScene pre-checks its checkbox only for DontAsk and writes Rated whenever OK is pressed.
	/// </summary>
	public enum RateQuestion
	{
		Later = 1,
		DontAsk = 2,
		Rated = 3,
	}

	public struct SceneNode
	{
		public bool removeAfterProcessing;
		public bool alwaysRender;
		public Scene scene;
	}

	/// <summary>
	/// This enum is internal by default because it has no access modifier.
	/// </summary>
	enum SelectClassConfirmMode
	{
		None,
		Education,
		Hardcore,
	}

	public enum ShowingState
	{
		APPEARANCE,
		SHOWING,
		DISAPPEARANCE,
		NONE,
	}

	public struct SpriteFrameR
	{
		public Rectangle src;
		public Vector2 origin;
		public SpriteEffects effect;
		public int switchAt;
	}

	public struct StatePos
	{
		public Vector2 pos;
		public Vector2 textPos;
		public SpriteDrawer drawer;
		public string msg;
	}

	public enum TextAlignment
	{
		TEXT_LEFT,
		TEXT_RIGHT,
		TEXT_CENTER,
	}

	public struct TextPosStruct
	{
		public string text;
		public Vector2 pos;
		public Vector2 dpos;
		public Color color;
		public SpriteFont font;
	}

	public struct TouchInfo
	{
		public int X;
		public int Y;
		public bool Pressed;
		public int count;
		public bool haveVerticalGesture;
	}

	/// <summary>
	/// TEXT_CENTER also appears in TextAlignment, so callers must qualify it with the enum name.
	/// </summary>
	public enum VerticalAlignment
	{
		TEXT_TOP,
		TEXT_BOTTOM,
		TEXT_CENTER,
	}

	public enum WatchChannel
	{
		GUI,
		MINIMAP,
		MONSTERS,
		LOGICS,
		EFFECTS,
		PARTICLES,
		MAP,
		ALL,
	}

	public enum WindowState
	{
		Full,
		Snap1Quarter,
		Snap3Quarter,
	}
}
