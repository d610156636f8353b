/*
 * Reads every Animation element of an XML data file once and keeps the results in a table keyed by
 * name. A "link" entry copies an already parsed base entry under a new name and scale. Callers
 * mark the names a level needs, which copies those entries into a second table. Texture loading,
 * reloading, releasing and frame updates act only on that second table. Both tables hold the same
 * objects, so changes made through one show in the other. The single instance is created on the
 * first GetInstance call.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace TellaNor
{
	public class MonsterGraphicsFactory
	{	
		private static MonsterGraphicsFactory instance;
				
		Dictionary<string, MonsterGraphics> monsterData = new Dictionary<string, MonsterGraphics>();
		/// <summary>
		/// Holds only the marked entries, sharing the same objects as monsterData.
		/// </summary>
		Dictionary<string, MonsterGraphics> monsterDataWithTextures = new Dictionary<string, MonsterGraphics>();
		
		MonsterGraphicsFactory ()
		{
			LoadMonstersGraphicsData();
			instance = this;
		}
		
		public static MonsterGraphicsFactory GetInstance()
		{
			if(instance == null)
			{
				instance = new MonsterGraphicsFactory();
			}
			return instance;
		}
		
		/// <summary>
		/// Only clears the texture references of the marked entries and leaves them marked, so
		/// InitMonsterTextures or ReloadResources can load them again.
		/// </summary>
		public void Destroy()
		{
			foreach(MonsterGraphics g in monsterDataWithTextures.Values)
			{
				g.texture = null;
			}
		}
		
		/// <summary>
		/// Returns null for a defined name that was never marked.
		/// </summary>
		public MonsterGraphics GetGraphicsFor(string name)
		{
			MonsterGraphics g;
			if(monsterDataWithTextures.TryGetValue(name, out g))
			{
				return g;
			} else {
				return null;
			}
		}
		
		/// <summary>
		/// Searches all parsed definitions whether marked or not; link entries resolve their base
		/// here, so a base must appear earlier in the file than any link that names it.
		/// </summary>
		public MonsterGraphics GetGraphicsFromBase(string name)
		{
			MonsterGraphics g;
			if(monsterData.TryGetValue(name, out g))
			{
				return g;
			} else {
				return null;
			}
		}
		
		public MonsterGraphics ProcessDefinition (XElement definition)
		{		
			String name = XMLParser.GetStringValue(definition, "name", null);
			if(name == null)
			{
				return null;
			}
			
			float scale = XMLParser.GetFloatValue(definition, "scale", 0.75f);
			String type = XMLParser.GetStringValue(definition, "type", "sprites");
			
			// A link with no "base" attribute, or one naming an entry not yet parsed, yields null
			// and the loader skips it; e.g. a link without a "scale" attribute gets 0.75, not its
			// base's scale.
			if( type == "link" ) {
				String baseName = XMLParser.GetStringValue(definition, "base", null);
				if (baseName == null) {
					return null;
				}
				MonsterGraphics baseg = GetGraphicsFromBase(baseName);
				if (baseg == null) {
					return null;
				}
				MonsterGraphics lg = new MonsterGraphics(baseg);
				lg.name = name;
				lg.scale = scale;
				return lg;
			} else {
				MonsterGraphics g = new MonsterGraphics(4);
				g.name = name;
				g.scale = scale;
				
				XElement imagesElement = definition.Element("image");
				if(imagesElement != null) {
					g.textureName = XMLParser.GetStringValue(imagesElement, "name", null);
				}
				
				var positions = definition.Elements ("position");
				foreach (XElement position in positions) 
				{
					String pt = XMLParser.GetStringValue(position, "type", null);
					Direction dir = DirectionDescriptor.GetByName(pt);
					
					imagesElement = position.Element("frame");
					if(imagesElement != null) {
						ImageFrame frame = new ImageFrame(SpriteEffects.None);
						String ef = XMLParser.GetStringValue(imagesElement, "effect", null);
						// Any effect value other than "hflip" leaves the frame unflipped.
						if(ef == "hflip") {
							frame.effect = SpriteEffects.FlipHorizontally;
						}
						frame.source.X = XMLParser.GetIntValue(imagesElement, "x", 0);
						frame.source.Y = XMLParser.GetIntValue(imagesElement, "y", 0);
						frame.source.Width = XMLParser.GetIntValue(imagesElement, "width", 0);
						frame.source.Height = XMLParser.GetIntValue(imagesElement, "height", 0);
						g.SetSpriteFrame(dir, frame);
					}
					
					var sprites = position.Elements("sprite");
					foreach (XElement sprite in sprites) 
					{
						String textureName = XMLParser.GetStringValue(sprite, "name", null);
						String stateName = XMLParser.GetStringValue(sprite, "state", null);
						SpriteDrawer drawer = new SpriteDrawer(textureName);
						// A sprite with no "state" attribute is stored under
						// MonsterActionState.ACTION_IDLE.
						if(stateName != null)
						{
							Dugen.MonsterActionState state = Dugen.ActionStateName.GetMonsterActionState(stateName);
							g.SetSpriteDrawer(state, dir, drawer);
						}else
						{
							g.SetSpriteDrawer(MonsterActionState.ACTION_IDLE, dir, drawer);
						}
						drawer.SetScale(DrawingSettings.zoom);
					}
					// Runs once per position, after that position's frame and sprites have been
					// set.
					g.InitializeRest();
				}
				return g;
			}
			
		}
		public void LoadMonstersGraphicsData ()
		{
			var animations = XMLParser.OpenXML("Content/data/Animations.xml");
			XName locRef = XName.Get("Animation");
			var animationsDefinitions = animations.Document.Descendants(locRef);
			foreach (XElement animDef in animationsDefinitions) {
				MonsterGraphics gr = ProcessDefinition(animDef);
				if (gr == null) {
					continue;
				}
				// Dictionary.Add throws on a repeated key, so every name in the file must be
				// unique.
				monsterData.Add(gr.name, gr);
			}
		}
		
		public void InitMonsterTextures()
		{
			foreach(MonsterGraphics g in monsterDataWithTextures.Values)
			{
				g.InitTexture();
			}
		}
		
		public void Mark(String name)
		{
			// Marking the same name twice does nothing, and a name with no parsed definition is
			// ignored.
			if(monsterDataWithTextures.ContainsKey(name)) return;
			
			MonsterGraphics mf;
			if(monsterData.TryGetValue(name, out mf))
			{
				monsterDataWithTextures.Add(name, mf);
			}
		}

		/// <summary>
		/// Passes the same elapsed time to every marked entry so their frames advance together.
		/// </summary>
		public void UpdateMonsterDrawers(int ms)
		{
			foreach (KeyValuePair<string, MonsterGraphics> keyval in monsterDataWithTextures) {
				keyval.Value.UpdateSpriteDrawerFrame(ms);
			}
		}
		public void ReloadResources()
		{
			foreach (KeyValuePair<string, MonsterGraphics> keyval in monsterDataWithTextures) {
				keyval.Value.InitTexture();
			}
		}
	}
}
