/*
 * A lazily built singleton holding, per class, branches of upgradeable skills, plus dependency
 * edges between skills and per-class lock lists; loading needs SkillFactory, because each level
 * names a loaded Skill. At run time InitSkillTree resets every skill and counts its dependencies,
 * UpdateBySkillSet marks the levels a player owns and recounts dependents, and LockForClass marks
 * locked skills unavailable. InitSkillTree sets unlockable back to true, so LockForClass has to
 * run after it. All of this changes state shared through the single instance.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dugen
{
	/*
	 * The per-class upgrade tree of Content/data/SkillTree.xml, read on first use:
	 * <Class name><Branch name><Skill name depends(earlier Skill) reduce free><level skill price/>...
	 * <ClassLocks name(player class) first tab><lock name(Skill)/>...
	 * unlockCost counts the skills still to buy before a skill shows; a locked skill is not unlockable.
	 */
	public class SkillTree
	{
		static SkillTree instance;

		Dictionary<string, SkillsForClass> classes = new Dictionary<string, SkillsForClass>(4);
		Dictionary<string, UpgradeableSkill> uskills = new Dictionary<string, UpgradeableSkill>(48);
		/// <summary>
		/// Each entry says its skill depends on its dependency; a skill may appear in several
		/// entries.
		/// </summary>
		List<SkillDependency> dependencies = new List<SkillDependency>(32);
		Dictionary<string, ClassLocks> classLocks = new Dictionary<string, ClassLocks>(16);

		SkillTree()
		{
			LoadSkillTreeData(SkillFactory.GetInstance());
		}

		public static SkillTree GetInstance()
		{
			if (instance == null)
			{
				instance = new SkillTree();
			}
			return instance;
		}

		public void InitSkillTree()
		{
			foreach (UpgradeableSkill uskill in uskills.Values)
			{
				uskill.Init();
				uskill.unlockable = true;
			}
			// Adds one per dependency entry naming the skill, treating every prerequisite as not
			// yet owned.
			foreach (SkillDependency dep in dependencies)
			{
				dep.skill.unlockCost++;
			}
		}

		public void UpdateBySkillSet(SkillSet skillSet)
		{
			foreach (UpgradeableSkill uskill in uskills.Values)
			{
				// If several levels are owned, the highest index wins, since later matches
				// overwrite earlier ones.
				for (int i = 0; i < uskill.GetSkillCount(); i++)
				{
					if (skillSet.HaveSkill(uskill.infos[i].skill))
					{
						uskill.SetCurrentIndex(i);
					}
				}
			}
			// Runs only after every current index is set, so each recount sees final ownership.
			foreach (UpgradeableSkill uskill in uskills.Values)
			{
				UpdateDependent(uskill);
			}
		}

		/// <summary>
		/// For every skill that depends on uskill, counts again from zero how many of its
		/// prerequisites have no owned level (index -1). Example: a skill needing A and B with only
		/// A owned ends with unlockCost 1. A skill with several edges to uskill is recounted once
		/// per edge, with the same result.
		/// </summary>
		public void UpdateDependent(UpgradeableSkill uskill)
		{
			foreach (SkillDependency dep in dependencies)
			{
				if (dep.dependency != uskill)
				{
					continue;
				}
				dep.skill.unlockCost = 0;
				foreach (SkillDependency other in dependencies)
				{
					if (other.skill == dep.skill && other.dependency.GetCurrentIndex() == -1)
					{
						dep.skill.unlockCost++;
					}
				}
			}
		}

		/// <summary>
		/// A class without a ClassLocks entry locks nothing.
		/// </summary>
		public void LockForClass(PlayerClass pclass)
		{
			ClassLocks locks = GetClassLocks(pclass);
			if (locks == null)
			{
				return;
			}
			foreach (UpgradeableSkill uskill in locks.GetLocks())
			{
				uskill.unlockable = false;
			}
		}

		public int GetDefaultTabForClass(PlayerClass pclass)
		{
			ClassLocks locks = GetClassLocks(pclass);
			// -1 when the class has no ClassLocks entry, or when its tab attribute was absent.
			return locks != null ? locks.GetDefaultTab() : -1;
		}

		public SkillsForClass GetSkillsForClass(string name)
		{
			SkillsForClass skillsForClass;
			if (classes.TryGetValue(name, out skillsForClass))
			{
				return skillsForClass;
			}
			return null;
		}

		ClassLocks GetClassLocks(PlayerClass pclass)
		{
			// Locks are keyed by class name; a class without a name gives null.
			string name = PlayerClassName.GetClassName(pclass);
			ClassLocks locks;
			if (name != null && classLocks.TryGetValue(name, out locks))
			{
				return locks;
			}
			return null;
		}

		UpgradeableSkill ProcessSkill(XElement definition, SkillFactory sFactory)
		{
			UpgradeableSkill uskill = new UpgradeableSkill();
			uskill.name = definition.Attribute("name").Value;
			// reduce defaults to false and free to true.
			uskill.reducePrice = XMLParser.GetBoolValue(definition, "reduce", false);
			uskill.unlockedInFree = XMLParser.GetBoolValue(definition, "free", true);

			foreach (XElement level in definition.Elements("level"))
			{
				Skill skill = sFactory.GetSkill(XMLParser.GetStringValue(level, "skill"));
				// An unknown skill name skips only that level, so the skill may end up with fewer
				// levels than the file lists.
				if (skill == null)
				{
					Logger.Log("WARNING: skill tree {0} names an unknown skill", uskill.name);
					continue;
				}
				uskill.AddSkillInfo(skill, XMLParser.GetIntValue(level, "price", 0));
			}

			string depends = XMLParser.GetStringValue(definition, "depends");
			if (depends != null)
			{
				// depends must name a skill processed earlier in the file; the indexer throws
				// KeyNotFoundException otherwise.
				dependencies.Add(new SkillDependency(uskill, uskills[depends]));
			}
			// Names must be unique across all classes and branches, since Add throws on a
			// duplicate.
			uskills.Add(uskill.name, uskill);
			return uskill;
		}

		public void LoadSkillTreeData(SkillFactory sFactory)
		{
			XDocument xmldoc = XMLParser.OpenXML("Content/data/SkillTree.xml");

			foreach (XElement classElem in xmldoc.Document.Descendants("Class"))
			{
				SkillsForClass skillsForClass = new SkillsForClass(classElem.Attribute("name").Value);
				foreach (XElement branchElem in classElem.Elements("Branch"))
				{
					SkillsBranch branch = new SkillsBranch(XMLParser.GetStringValue(branchElem, "name"));
					foreach (XElement skillElem in branchElem.Elements("Skill"))
					{
						branch.AddSkill(ProcessSkill(skillElem, sFactory));
					}
					skillsForClass.AddBranch(branch);
				}
				classes.Add(skillsForClass.GetName(), skillsForClass);
			}

			// Read only after all classes, so a lock can name any skill in the file; an unknown
			// name throws KeyNotFoundException.
			foreach (XElement locksElem in xmldoc.Document.Descendants("ClassLocks"))
			{
				ClassLocks locks = new ClassLocks(locksElem.Attribute("name").Value,
					XMLParser.GetStringValue(locksElem, "first"),
					XMLParser.GetIntValue(locksElem, "tab", -1));
				foreach (XElement lockElem in locksElem.Elements("lock"))
				{
					locks.AddLockFor(uskills[lockElem.Attribute("name").Value]);
				}
				classLocks.Add(locks.GetName(), locks);
			}
		}
	}
}
