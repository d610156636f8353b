/*
 * Lazily creates one shared instance that reads the equipment XML a single time. Each Image
 * element becomes a named set of per-direction sprite frames, and each Item element becomes
 * artwork that points at one of those frame sets, a texture name, an optional unique texture
 * region and a tint. Frame sets must be loaded first, because item definitions look them up by
 * their base name. Lookups fetch texture wrappers on first request, and item lookups fall back to
 * the base item's prototype name.
 */
using System.Xml.Linq;
using Dugen;
using Dugen.Items;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;



namespace TellaNor
{
	public class ItemGraphicsFactory
	{
		/// <summary>
		/// Only GetInstance assigns this and Destroy never clears it, so after Destroy the same
		/// instance, with its loaded definitions, is returned again.
		/// </summary>
		static ItemGraphicsFactory instance;
		Dictionary<string, ItemGraphics> itemData = new Dictionary<string, ItemGraphics>();
		Dictionary<string, ItemGraphicsFrames> itemFrames = new Dictionary<string, ItemGraphicsFrames>();

		private ItemGraphicsFactory()
		{
			// The first GetInstance call therefore reads and parses the whole data file.
			LoadItemGraphicsData();
		}

		public static ItemGraphicsFactory GetInstance()
		{
			if (instance == null)
			{
				instance = new ItemGraphicsFactory();
			}
			return instance;
		}

		public static void Destroy()
		{
			if (instance != null)
			{
				instance._Destroy();
			}
		}

		/// <summary>
		/// Only the texture and unique references are dropped; names and wrappers stay set, so a
		/// later GetGraphicsFor skips the fetch and relies on ReloadResources.
		/// </summary>
		void _Destroy()
		{		
			foreach(ItemGraphics i in itemData.Values)
			{
				i.texture = null;
				i.unique = null;
			}
		}

		public void ReloadResources()
		{
			Logger.Log("Reloading item graphics resources");
			foreach(ItemGraphics i in itemData.Values)
			{
				i.ReloadResources();
			}
		}

		/// <summary>
		/// Gets the item graphics of the specified item.
		/// </summary>
		/// <returns>The graphics of the item.</returns>
		/// <param name="name">Name of the item</param>
		public ItemGraphics GetGraphicsFor(string name)
		{
			if (name == null)
			{
				return null;
			}
			ItemGraphics gfx;
			if (itemData.TryGetValue(name, out gfx))
			{
				// Each wrapper is fetched at most once per item, because it is only requested
				// while still null.
				if (gfx.texture == null && gfx.textureName != null)
				{
					// resolve texture if we haven't done so
					if (gfx.textureWrapper == null)
					{
						gfx.textureWrapper = ContentProxy.GetTexture2D(gfx.textureName, false);
					}
				}
				if (gfx.unique == null && gfx.uniqueTextureName != null)
				{
					// load unique item
					if (gfx.uniqueWrapper == null)
					{
						gfx.uniqueWrapper = ContentProxy.GetTexture2D(gfx.uniqueTextureName, true);
					}
				}
				// This runs on every lookup, not just the first one.
				gfx.ReloadResources();
				return gfx;
			}
			return null;
		}

		/// <summary>
		/// Gets the graphics for an item, or one of its components if it uses a fixed base
		/// </summary>
		/// <returns>The graphics for item.</returns>
		/// <param name="item">Item.</param>
		public ItemGraphics GetGraphicsForItem(Item item)
		{
			if (item == null)
			{
				return null;
			}
			string iname = item.GetName();
			// An exact name match wins over the base-type fallback.
			ItemGraphics gfx = GetGraphicsFor(iname);
			if (gfx != null)
			{
				return gfx;
			}
			// Get the item base type
			ItemDefinition def = item.GetBaseItem();
			// Items without a base definition and without their own entry get no graphics.
			if (def == null)
			{
				return null;
			}
			// Fetch graphics accordingly
			return GetGraphicsFor(ItemFactory.GetProtoItemName(def));
		}

		public ItemGraphics ProcessDefinition(XElement definition)
		{
			ItemGraphics gfx = new ItemGraphics();
			gfx.name = XMLParser.GetStringValue(definition, "name");
			if (gfx.name == null)
			{
				return null;
			}
			// The base attribute does two jobs: it selects the frame set, and it is the texture
			// name when no texture attribute is given.
			string sfxName = XMLParser.GetStringValue(definition, "base", null);
			gfx.textureName = null;
			if (sfxName != null)
			{
				// select default spriteframe
				if (!itemFrames.TryGetValue(sfxName, out gfx.sprites))
				{
					itemFrames.TryGetValue("default", out gfx.sprites);
				}
			}
			// For example, base="sword" with no texture attribute gives textureName "sword".
			gfx.textureName = XMLParser.GetStringValue(definition, "texture", sfxName);
			// if this is a unique graphic, provide a separate texture
			string uniqueName = XMLParser.GetStringValue(definition, "unique", null);
			gfx.uniqueTextureName = null;
			if (uniqueName != null)
			{
				gfx.uniqueTextureName = uniqueName;
				// A unique graphic is always a fixed 64 by 64 region whose corner comes from x and
				// y.
				gfx.src.X = XMLParser.GetIntValue(definition, "x", 0);
				gfx.src.Y = XMLParser.GetIntValue(definition, "y", 0);
				gfx.src.Width = 64;
				gfx.src.Height = 64;
			}
			// Tinting
			int r = XMLParser.GetIntValue(definition, "r", 255);
			int g = XMLParser.GetIntValue(definition, "g", 255);
			int b = XMLParser.GetIntValue(definition, "b", 255);
			gfx.color = new Color(r,g,b);
			return gfx;
		}

		public ItemGraphicsFrames LoadEquipmentFrames(XElement definition)
		{
			ItemGraphicsFrames gfx = new ItemGraphicsFrames();
			gfx.Init();
			var sprites = definition.Descendants(XName.Get("position"));
			foreach (XElement position in sprites)
			{
				ItemFrame frame = new ItemFrame();
				string type = XMLParser.GetStringValue(position, "type");
				if (type == null)
				{
					continue;
				}
				Direction dir = DirectionDescriptor.GetByName(type);
				XElement grfx = position.Element("frame");
				frame.source.X = XMLParser.GetIntValue(grfx, "x", 0);
				frame.source.Y = XMLParser.GetIntValue(grfx, "y", 0);
				frame.source.Width = XMLParser.GetIntValue(grfx, "width", 64);
				frame.source.Height = XMLParser.GetIntValue(grfx, "height", 64);
				frame.offset.X = XMLParser.GetIntValue(grfx, "px", 0);
				frame.offset.Y = XMLParser.GetIntValue(grfx, "py", 0);
				// Any nonzero hflip value mirrors the frame.
				int hflip = XMLParser.GetIntValue(grfx, "hflip", 0);
				if (hflip != 0)
				{
					frame.effect = SpriteEffects.FlipHorizontally;
				}
				else
				{
					frame.effect = SpriteEffects.None;
				}
				gfx.SetSpriteFrame(dir, frame);
			}
			return gfx;
		}
		

		public void LoadItemGraphicsData()
		{
			XDocument doc = XMLParser.OpenXML("Content/data/Equipment_images.xml");
			// the equipment graphics consist of 2 types
			// SpriteFrame definitions
			// Item base definitions
			// Load SpriteFrame definitions
			var images = doc.Document.Descendants(XName.Get("Image"));
			foreach (XElement image in images)
			{
				// Generate the frames
				ItemGraphicsFrames frame = LoadEquipmentFrames(image);
				// Frames are built even when the name is missing, but are then discarded.
				string name = XMLParser.GetStringValue(image, "name");
				if (name != null)
				{
					// Dictionary.Add throws on a duplicate name, so names must be unique in the
					// file; item names at the second Add follow the same rule.
					itemFrames.Add(name, frame);
				}
			}
			// Load base item graphics
			images = doc.Document.Descendants(XName.Get("Item"));
			foreach (XElement image in images)
			{
				ItemGraphics gfx = ProcessDefinition(image);
				if (gfx != null)
				{
					itemData.Add(gfx.name, gfx);
				}
			}
		}
	}
}
