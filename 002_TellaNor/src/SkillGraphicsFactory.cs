/*
 * Reads skill icon definitions from Content/data/Skills_images.xml into a name-keyed dictionary
 * owned by a lazily created singleton. The constructor runs LoadSkillGraphicsData, which passes
 * every Skill element to ProcessDefinition and stores each valid result. GetGraphicsFor then looks
 * icons up by skill name. Destroy drops the instance, so the next GetInstance rereads the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using Dugen;

namespace TellaNor
{
	/**
	 * A factory class that reads the skill images from xml and returns them based on different things.
	 */
	internal class SkillGraphicsFactory
	{
		static SkillGraphicsFactory instance;

		//the hash of skill graphics data for the game to use.
		Dictionary<string, SkillGraphics> skillData = new Dictionary<string, SkillGraphics>();

		private SkillGraphicsFactory()
		{
			LoadSkillGraphicsData();
		}

		public static void Destroy(){
			// Only the static reference is cleared; the dictionary is rebuilt on the next
			// GetInstance call.
			instance = null;
		}

		/**
		 * Always returns a singleton instance of the skill graphics factory.
		 */
		public static SkillGraphicsFactory GetInstance(){
			if (instance == null) { //no instance exists
				instance = new SkillGraphicsFactory ();
			}
			return instance;
		}

		/**
		 * Retrieves graphics for the given skill.
		 */
		public SkillGraphics GetGraphicsFor(string name){
			if (name == null) {
				return null;
			}
			SkillGraphics skill;
			// An unknown name gives null rather than an exception, so callers must check the
			// result.
			if (skillData.TryGetValue (name, out skill)) {
				return skill;
			}
			return null;
		}
			
		/**
		 * Will take an XML definition for a skill (usually found in Skills_images.xml) and use it to create a skill graphics object.
		 * @return the skill graphics that were newly created. May be "null" if the data is invalid.
		 */
		public SkillGraphics ProcessDefinition(XElement definition){
			SkillGraphics graphics = new SkillGraphics ();

			//load in data
			graphics.name = XMLParser.GetStringValue (definition, "name", null);
			// A definition without a name or an image is rejected by returning null, which the
			// loader skips.
			if (graphics.name == null) {
				return null;
			}
			String imageName = XMLParser.GetStringValue (definition, "image", null);
			if (imageName == null) {
				return null;
			}
			graphics.src.X = XMLParser.GetIntValue (definition, "x", 0);
			graphics.src.Y = XMLParser.GetIntValue (definition, "y", 0);
			// A missing size falls back to 64 by 64 and a missing position to 0, so a definition
			// with only name and image gives the rectangle 0, 0, 64, 64.
			graphics.src.Width = XMLParser.GetIntValue (definition, "width", 64);
			graphics.src.Height = XMLParser.GetIntValue (definition, "height", 64);

			graphics.textureWrapper = ContentProxy.GetTexture2D (imageName, true);

			//all done
			return graphics;
		}

		/**
		 * Opens the skill list xml, reads the data from it, and stores the skill information
		 */
		public void LoadSkillGraphicsData(){
			//open the document, retrieve sprite data
			XDocument document = XMLParser.OpenXML ("Content/data/Skills_images.xml");
			IEnumerable<XElement> skills =
				from els in document.Document.Descendants ("Skill")
				select els;

			//iterate over elements retrieved
			foreach (XElement skill in skills) {
				SkillGraphics newSkill = ProcessDefinition (skill);

				//add skill to hash of data if valid
				if (newSkill != null) {
					// Dictionary.Add throws on a duplicate key, so two Skill elements with the
					// same name make loading, and therefore GetInstance, fail.
					this.skillData.Add (newSkill.name, newSkill);
				}
			}
		}
	}
}
