using System;
using System.Collections.Concurrent;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using Dugen;
using Dugen.Items;

using Android.Content;
using Android.Content.Res;
using Android.OS;

using TellaNor;

namespace TellaNor
{
	class StaticData
	{
		/// <summary>
		/// Multiplying a whole-degree index by this turns it into radians for Math.Sin and Math.Cos
		/// in InitStaticData.
		/// </summary>
		public const double radPerGrad = 0.0174532925199432957692222;
		/// <summary>
		/// Holds 25 colors, so any index must stay in 0..24.
		/// </summary>
		public static Color[] potionColors = new Color[]{Color.Red,Color.Blue,Color.Gray,Color.Olive,
			Color.Green,Color.Black,Color.Yellow,
			Color.Orange,Color.DarkRed,Color.White,
			Color.Gold,Color.Silver,Color.Pink,
			Color.Purple,Color.Brown,Color.Violet,
			Color.Tomato,Color.Azure,Color.Cyan,
			Color.Chocolate,Color.BurlyWood,Color.BlueViolet,
			Color.CadetBlue,Color.Cyan,Color.DimGray
		};
			 
		/// <summary>
		/// Holds 21 entries. The first two are red and blue at half alpha, and the rest match
		/// potionColors position by position.
		/// </summary>
		public static Color[] invisiblePotionColors = new Color[]{new Color(255,0,0,128),new Color(0,0,255,128),Color.Gray,Color.Olive,
			Color.Green,Color.Black,Color.Yellow,
			Color.Orange,Color.DarkRed,Color.White,
			Color.Gold,Color.Silver,Color.Pink,
			Color.Purple,Color.Brown,Color.Violet,
			Color.Tomato,Color.Azure,Color.Cyan,
			Color.Chocolate,Color.BurlyWood
		};

		/// <summary>
		/// Indexed by the item's value type cast to int, so that value must lie in 0..4.
		/// </summary>
		public static Color[] itemColors = new Color[]{
			Color.White,new Color(88,83,250),new Color(0,155,18),
			Color.Yellow,Color.Gold
		};

		/// <summary>
		/// Checks run in priority order. Null gives white, and a cursed flag wins over everything
		/// else. Next, membership in the given equipment set gives setColor; otherwise the
		/// value-type color is used. A null bonus skips the set check.
		/// </summary>
		public static Color GetItemColor(Item item,EquipmentSet bonus) {

			if(item == null) {
				return Color.White;
			}

			if(item.IsFlagSet(ItemFlags.ITEM_CURSED)) {
				return Color.Orchid;
			}

			if(bonus != null){
				if(((ItemBaseDefinition)item.GetBaseItem()).equipmentSet == bonus) {
					return setColor;
				}
			}

			return StaticData.itemColors[(int) item.GetItemValueType()];
		}

		public static Color positiveColor = Color.LightGreen;
		public static Color negativeColor = Color.IndianRed;
		public static Color normalColor = Color.White;
		public static Color poisonedColor = new Color(173,255,80);
		public static Color invisibleColor = new Color(255,255,255,128);
		public static Color stonedColor = new Color(128,128,128,255);

		public static Color manaColor = Color.Blue;
		public static Color hitColor = Color.Red;
		public static Color healColor = Color.LightGreen;
		public static Color burnColor = Color.Black;
		public static Color	poisonColor = Color.OrangeRed;

		public static Color uniqueColor = Color.Gold;
		public static Color cursedColor = new Color(218,112,214);

		/// <summary>
		/// Invisibility, from either the monster flag or its status, takes priority over poison, so
		/// a monster that is both shows the invisible tint.
		/// </summary>
		static public Color GetColorForMonster(Monster monster) {
				if(monster.IsFlagSet(MonsterFlag.MONSTER_INVISIBLE)) {
					return StaticData.invisibleColor;
				}

				Dugen.Status mstatus = monster.GetStatus();
				if(mstatus.IsInvisible() == true ) {
					return StaticData.invisibleColor;
				}

				if(mstatus.IsPoisoned() == true ) {
					return StaticData.poisonedColor;
				}
				return StaticData.normalColor;
		}

		/// <summary>
		/// Takes a difference, so for example 5 - 3 = 2 gives positiveColor, 0 gives normalColor
		/// and -1 gives negativeColor.
		/// </summary>
		public static Color GetColorForValue(int value) {
			if(value > 0) {
				return StaticData.positiveColor;
			} else if(value < 0) {
				return StaticData.negativeColor;
			}
			return StaticData.normalColor;
		}

		/// <summary>
		/// Equals the length of equipmentOrder below.
		/// </summary>
		public static int allEquipmentPlaces = 8;
		public static Dugen.Items.EquipmentPlace[] equipmentOrder = new Dugen.Items.EquipmentPlace[]{
			Dugen.Items.EquipmentPlace.PALM,
			Dugen.Items.EquipmentPlace.SECOND_WEAPON,
			Dugen.Items.EquipmentPlace.ARM1,
			Dugen.Items.EquipmentPlace.ARM2,
			Dugen.Items.EquipmentPlace.HEAD,
			Dugen.Items.EquipmentPlace.BODY,
			Dugen.Items.EquipmentPlace.LEG,
			Dugen.Items.EquipmentPlace.NECK
		};

		/// <summary>
		/// Seven entries ordered from weakest to immune. The value falls from 300 to 0 while the
		/// color moves from red through white and green to yellow.
		/// </summary>
		public static ResistanceDescription[] resDesc = new ResistanceDescription[] {
			new ResistanceDescription("resitance:-200",300,Color.Red),
			new ResistanceDescription("resitance:-100",200,Color.Red),
			new ResistanceDescription("resitance:-50", 150,Color.Red),
			new ResistanceDescription("resitance:norm",100,Color.White),
			new ResistanceDescription("resitance:50",50,Color.Green),
			new ResistanceDescription("resitance:75",25,Color.Green),
			new ResistanceDescription("resitance:immune",0,Color.Yellow)
		};

		public static Color setColor = new Color(155,115,0);


		/// <summary>
		/// Holds 33 steps of 8, from fully clear to opaque white, with each color channel equal to
		/// alpha. The last step jumps from 248 to 255 so the table ends fully opaque.
		/// </summary>
		public static Color[] transparent32 = new Color[]{
			new Color(0,0,0,0),
			new Color(8,8,8,8),
			new Color(16,16,16,16),
			new Color(24,24,24,24),
			new Color(32,32,32,32),
			new Color(40,40,40,40),
			new Color(48,48,48,48),
			new Color(56,56,56,56),
			new Color(64,64,64,64),
			new Color(72,72,72,72),
			new Color(80,80,80,80),
			new Color(88,88,88,88),
			new Color(96,96,96,96),
			new Color(104,104,104,104),
			new Color(112,112,112,112),
			new Color(120,120,120,120),
			new Color(128,128,128,128),
			new Color(136,136,136,136),
			new Color(144,144,144,144),
			new Color(152,152,152,152),
			new Color(160,160,160,160),
			new Color(168,168,168,168),
			new Color(176,176,176,176),
			new Color(184,184,184,184),
			new Color(192,192,192,192),
			new Color(200,200,200,200),
			new Color(208,208,208,208),
			new Color(216,216,216,216),
			new Color(224,224,224,224),
			new Color(232,232,232,232),
			new Color(240,240,240,240),
			new Color(248,248,248,248),
			new Color(255,255,255,255),
		};
			
		/// <summary>
		/// Holds the same 33 alpha steps, with only the green channel following alpha.
		/// </summary>
		public static Color[] transparent32green = new Color[]{
			new Color(0,0,0,0),
			new Color(0,8,0,8),
			new Color(0,16,0,16),
			new Color(0,24,0,24),
			new Color(0,32,0,32),
			new Color(0,40,0,40),
			new Color(0,48,0,48),
			new Color(0,56,0,56),
			new Color(0,64,0,64),
			new Color(0,72,0,72),
			new Color(0,80,0,80),
			new Color(0,88,0,88),
			new Color(0,96,0,96),
			new Color(0,104,0,104),
			new Color(0,112,0,112),
			new Color(0,120,0,120),
			new Color(0,128,0,128),
			new Color(0,136,0,136),
			new Color(0,144,0,144),
			new Color(0,152,0,152),
			new Color(0,160,0,160),
			new Color(0,168,0,168),
			new Color(0,176,0,176),
			new Color(0,184,0,184),
			new Color(0,192,0,192),
			new Color(0,200,0,200),
			new Color(0,208,0,208),
			new Color(0,216,0,216),
			new Color(0,224,0,224),
			new Color(0,232,0,232),
			new Color(0,240,0,240),
			new Color(0,248,0,248),
			new Color(0,255,0,255),
		};

		/// <summary>
		/// Holds the alpha values of transparent32 as bytes, 33 entries.
		/// </summary>
		public static byte[] btransparent32 = new byte []{
			0,8,16,24,32,40,48,56,
			64,72,80,88,96,104,112,120,
			128,136,144,152,160,168,176,184,
			192,200,208,216,224,232,240,248,
			255
		};


		/// <summary>
		/// These five tables stay null until InitStaticData fills them, so reading them before that
		/// call yields null.
		/// </summary>
		public static Color[] transparent256 = null;
		public static byte[]   btransparent256 = null;
		public static float[]  ftransparent256 = null;

		public static float[] fsin360 = null;
		public static float[] fcos360 = null;
		
		public static Settings settings = null;
		
		/// <summary>
		/// Must run before any of the 256- or 360-entry tables are read. Entry i of the alpha
		/// tables is that level as a color, a byte and a 0..1 float. For i = 128 that is
		/// Color(128,128,128,128), byte 128 and 128/255 ≈ 0.502f.
		/// </summary>
		public static void InitStaticData(Settings settingsToSet)
		{


			transparent256 = new Color[256];
			ftransparent256 = new float[256];
			btransparent256 = new byte[256];
			fsin360 = new float[360];
			fcos360 = new float[360];
			
			for(int i=0;i<256;i++) {
				transparent256[i] = new Color(i,i,i,i);
				btransparent256[i] = (byte) i;
				ftransparent256[i] = i/255.0f;
			}
			
		
		
			// The trig tables hold one value per whole degree, so fsin360[90] is 1 and fcos360[0]
			// is 1. Angles must be brought into 0..359 before lookup.
			for(int angle=0;angle<360;angle++)
				{
					fsin360[angle]=(float) Math.Sin(radPerGrad*(float)angle);
					fcos360[angle]=(float) Math.Cos(radPerGrad*(float)angle);
				}
			
			// settings is stored last, and nothing in this method reads it.
			settings = settingsToSet; 
		}
		
		
	}
}
