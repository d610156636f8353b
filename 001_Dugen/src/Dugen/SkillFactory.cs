/*
 * Holds every successfully loaded skill both in load order and by name. The ordered list backs
 * GetFactorySkillsArray, a name table stored with saves; a saved index is turned back into a name
 * through that table and then into the current skill, so the index stays usable even if the file
 * order changes, as long as the name still exists.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dugen
{
	/*
	 * Reads every Skill element of Content/data/Skills.xml on first use:
	 * <Skill name type(base skill name, def name) trigger(def usage) class piercing mp rage group activation p1 p2 p3/>
	 * Saves refer to skills through the table of GetFactorySkillsArray, matched by name.
	 */
	public class SkillFactory
	{
		static SkillFactory instance;

		List<Skill> skills = new List<Skill>(64);
		Dictionary<string, Skill> skillsDict = new Dictionary<string, Skill>(64);

		SkillFactory()
		{
			LoadSkillsData();
		}

		public static SkillFactory GetInstance()
		{
			if (instance == null)
			{
				instance = new SkillFactory();
			}
			return instance;
		}

		public Skill GetSkill(string name)
		{
			Skill skill;
			// A null name, or a skill dropped at load for an unknown type, yields null.
			if (name == null || !skillsDict.TryGetValue(name, out skill))
			{
				return null;
			}
			return skill;
		}

		public Skill GetSkill(FactorySkillSaveStruct[] skillTable, int index)
		{
			// Out-of-range indices, including the -1 from SkillIndex, give null.
			if (index < 0 || index >= skillTable.Length)
			{
				return null;
			}
			return GetSkill(skillTable[index].name);
		}

		/// <summary>
		/// Compares names only, so a different instance with the same name is still found; returns
		/// -1 when absent.
		/// </summary>
		public static int SkillIndex(FactorySkillSaveStruct[] skillTable, Skill skill)
		{
			for (int i = 0; i < skillTable.Length; i++)
			{
				if (skillTable[i].name == skill.name)
				{
					return i;
				}
			}
			return -1;
		}

		public FactorySkillSaveStruct[] GetFactorySkillsArray()
		{
			FactorySkillSaveStruct[] result = new FactorySkillSaveStruct[skills.Count];
			for (int i = 0; i < skills.Count; i++)
			{
				// Entries follow load order, which gives the indices saves use.
				result[i].skillType = (int)skills[i].skillType;
				result[i].name = skills[i].name;
			}
			return result;
		}

		public Skill ProcessDefinition(XElement definition)
		{
			string name = definition.Attribute("name").Value;
			// type defaults to the skill's own name; a lookup result of SkillType.ALL is treated
			// as unknown and the skill is rejected.
			BaseSkillName baseSkill = BaseSkillName.GetBaseSkillName(XMLParser.GetStringValue(definition, "type", name));
			if (baseSkill.type == SkillType.ALL)
			{
				Logger.Log("WARNING: skill {0} has unknown type", name);
				return null;
			}

			// Always three entries even when p1 to p3 are missing; skill implementations read
			// param[0] to param[2].
			int[] param = new int[] {
				XMLParser.GetIntValue(definition, "p1"),
				XMLParser.GetIntValue(definition, "p2"),
				XMLParser.GetIntValue(definition, "p3")
			};

			// trigger defaults to usage and activation to false; class, rage and group are
			// resolved through their name lookups.
			return new Skill(name, baseSkill,
				TriggerName.GetTriggerType(XMLParser.GetStringValue(definition, "trigger", "usage")),
				param,
				PlayerClassName.GetClass(XMLParser.GetStringValue(definition, "class")),
				XMLParser.GetIntValue(definition, "piercing"),
				XMLParser.GetIntValue(definition, "mp"),
				RageName.GetRageType(XMLParser.GetStringValue(definition, "rage")),
				SkillGroupName.GetGroupType(XMLParser.GetStringValue(definition, "group")),
				XMLParser.GetBoolValue(definition, "activation", false));
		}

		public void LoadSkillsData()
		{
			XDocument xmldoc = XMLParser.OpenXML("Content/data/Skills.xml");

			foreach (XElement item in xmldoc.Document.Descendants("Skill"))
			{
				Skill skill = ProcessDefinition(item);
				if (skill == null)
				{
					continue;
				}
				// Dictionary.Add throws on a duplicate name before the list add, so a duplicate
				// stops the load instead of leaving the two collections out of step.
				skillsDict.Add(skill.name, skill);
				skills.Add(skill);
			}
		}
	}
}
