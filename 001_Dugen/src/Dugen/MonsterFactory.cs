/*
 * Loads monster definitions, player-class definitions and "strong" modifier sets from XML into
 * lookup tables, and builds Monster objects from them. One lazily created shared instance does the
 * loading when it is constructed: monsters first, then strong types from the same file, then
 * player classes, and finally it selects the "hero" class. Per level, SetMonsterTableFor fills a
 * weighted monster table that the CreateMonster overloads and GetMonsterDrop read first, falling
 * back to the level's own table. Each CreateMonster path builds the right subclass, may add a
 * random strong definition, applies the definition data, recalculates states and may put the
 * monster to sleep.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;


namespace Dugen
{
	public class MonsterFactory
	{
		/// <summary>
		/// The shared instance. GetInstance creates it on first call and then returns the same
		/// object every time.
		/// </summary>
		static MonsterFactory instance;
		
		Dictionary<string, MonsterDefinition> monsterData = new Dictionary<string, MonsterDefinition>(64);
		Dictionary<string, MonsterDefinition> playerClassesData = new Dictionary<string, MonsterDefinition>(16);
		/// <summary>
		/// Holds only monsters whose id is not 0, so a lookup by id cannot find monsters that were
		/// defined without an id.
		/// </summary>
		Dictionary<int, MonsterDefinition> monsterDataById = new Dictionary<int, MonsterDefinition>(64);
		Dictionary<string, StrongDefinition> strongDict = new Dictionary<string, StrongDefinition>(4);
        /// <summary>
        /// Keeps the same strong definitions as strongDict, in file order, so
        /// GetRandomStrongDefinition can pick one by index.
        /// </summary>
        List<StrongDefinition> strongList = new List<StrongDefinition>(4);

		MonsterDefinition selectedClass = null;
		/// <summary>
		/// Stays at its earlier value when SelectClass is given an unknown name.
		/// SelectByPreviousPlayerClass relies on it to restore a class by name.
		/// </summary>
		PlayerClass selectedPlayerClass = PlayerClass.ALL;

		/// <summary>
		/// Cache filled by SetStage. SetMonsterTableFor draws random monsters from it.
		/// </summary>
		List<MonsterDefinition> monstersForStage = new List<MonsterDefinition>();
		/// <summary>
		/// Weighted table for the current level. When it is non-empty, CreateMonster and
		/// GetMonsterDrop draw from it in place of the level's own table.
		/// </summary>
		DropTable<MonsterDropDefinition> monsterTableForStage = new DropTable<MonsterDropDefinition>();
		
		MonsterFactory()
		{
		}
		
		MonsterFactory(SkillFactory skillFactory)
		{
			LoadMonstersData(skillFactory);
			LoadPlayerData(skillFactory);

			// This runs after LoadPlayerData, so the "hero" lookup sees the loaded classes.
			SelectClass("hero");
		}
		
		public static MonsterFactory GetInstance()
		{
			if (instance == null)
			{
				// The skill factory is obtained first because attack and skill names in both XML
				// files are resolved through it while parsing.
				SkillFactory sFactory = SkillFactory.GetInstance();
				instance = new MonsterFactory(sFactory);
			}
			return instance;
		}

		public void SelectClass(string className)
		{
			// An unknown or null name sets selectedClass to null and leaves selectedPlayerClass
			// unchanged.
			selectedClass = GetPlayerDefinition(className);
			if (selectedClass != null)
			{
				selectedPlayerClass = PlayerClassName.GetClass(selectedClass.monsterName);
			}
		}

		public void SelectByPreviousPlayerClass()
		{
			// Turns the remembered class value back into a name. A null name means no class can be
			// restored, and the selection is left as it is.
			string className = PlayerClassName.GetClassName(selectedPlayerClass);
			if (className == null)
			{
				return;
			}
			SelectClass(className);
		}

		/// <summary>
		/// Collects every monster whose floor range includes the stage, with both ends inclusive.
		/// For example, floorMin 3 and floorMax 5 match stages 3, 4 and 5. The list is rebuilt from
		/// scratch on each call.
		/// </summary>
		public void SetStage(int stage)
		{
			monstersForStage.Clear();
			foreach (MonsterDefinition monster in monsterData.Values)
			{
				if (monster.floorMin <= stage && monster.floorMax >= stage)
				{
					monstersForStage.Add(monster);
				}
			}
		}

		MonsterDefinition GetRandomMonsterForStage()
		{
			int count = monstersForStage.Count;
			if (count == 0)
			{
				return null;
			}
			// With a single candidate, it is returned without rolling the dice.
			if (count == 1)
			{
				return monstersForStage[0];
			}
			return monstersForStage[Dice.RandomValue(count)];
		}

		public bool MonsterTableHave(MonsterDefinition mdef)
		{
			List<DropStruct<MonsterDropDefinition>> items = monsterTableForStage.GetAllDrops();
			foreach (DropStruct<MonsterDropDefinition> drop in items)
			{
				// Compares references, so only the same loaded definition object counts as a
				// match.
				if (drop.obj.mdef == mdef)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Starts from the level's fixed table and then adds up to ldef.randomMonsters distinct
		/// stage monsters, each with weight ldef.randomMonstersDrop. There are at most 10 draws in
		/// total, and repeated picks still use up a draw. For example, with randomMonsters 3 and
		/// draws A, A, B, C, four draws add three monsters. If the stage has too few candidates,
		/// fewer are added. Build runs in every case, so the table is ready to use afterwards.
		/// </summary>
		public void SetMonsterTableFor(LevelDefinition ldef)
		{
			monsterTableForStage.Clear();
			monsterTableForStage.Add(ldef.monsterTable);
			if (ldef.randomMonsters > 0)
			{
				SetStage(ldef.level);
				int tries = 0, added = 0;
				while (tries < 10)
				{
					tries++;
					MonsterDefinition mdef = GetRandomMonsterForStage();
					if (mdef == null)
					{
						break;
					}
					if (MonsterTableHave(mdef))
					{
						continue;
					}
					MonsterDropDefinition mdrop = new MonsterDropDefinition();
					mdrop.mdef = mdef;
					mdrop.always = false;
					monsterTableForStage.Add(mdrop, ldef.randomMonstersDrop);
					added++;
					if (added >= ldef.randomMonsters)
					{
						break;
					}
				}
			}
			monsterTableForStage.Build();
		}

		/// <summary>
		/// Returns true when a drop came from the stage table or from the level table. Otherwise it
		/// returns false and an empty MonsterDropDefinition.
		/// </summary>
		public bool GetMonsterDrop(LevelDefinition ldef, out MonsterDropDefinition mdropToSet)
		{
			if (monsterTableForStage.Count() != 0)
			{
				mdropToSet = monsterTableForStage.Get();
				return true;
			}
			if (ldef.monsterTable != null)
			{
				mdropToSet = ldef.monsterTable.Get();
				return true;
			}
			mdropToSet = new MonsterDropDefinition();
			return false;
		}


		/// <summary>
		/// Picks a definition from the stage table, or from the level table when the stage table is
		/// empty. Returns null when neither exists or when the drawn entry has no definition.
		/// Whether the monster is sleepy and whether it is strong are each rolled from the level's
		/// share values.
		/// </summary>
		public Monster CreateMonster(LevelDefinition ldef, int gameMode)
		{
			MonsterDefinition mdef = null;
			MonsterDropDefinition mdef_drop;

			if (monsterTableForStage.Count() != 0)
			{
				mdef_drop = monsterTableForStage.Get();
			}
			else if (ldef.monsterTable != null)
			{
				mdef_drop = ldef.monsterTable.Get();
			}
			else
			{
				return null;
			}
			mdef = mdef_drop.mdef;

			if (mdef == null)
			{
				return null;
			}
			Monster new_monster = CreateMonsterSubclass(mdef, gameMode);
			if (new_monster != null)
			{

				bool isSleepy = Dice.Occurs(ldef.sleepyMonsterShare);

				bool isStrong; StrongDefinition strongDef = null;
				isStrong = Dice.Occurs(ldef.strongMonsterShare);
				if (isStrong)
				{
					// Stays null when no strong types are loaded, so the monster is created as a
					// normal one.
					strongDef = GetRandomStrongDefinition();
				}

				mdef.SetMonsterData(new_monster, strongDef , false, false, gameMode);
				// recalc states, because SetMonsterData overrides everything
				new_monster.RecalcStates(true);

				if (isSleepy)
				{
                    // Sleep is applied after RecalcStates, so the recalculation does not reset it.
                    new_monster.Sleep(mdef.sleepTime);
				}
			}
			return new_monster;
		}


        /// <summary>
        /// Same as the overload above, except that the caller decides sleepy and strong instead of
        /// rolling them from the level's shares. The argument order here is sleepy then strong,
        /// which is the reverse of the name and id overloads.
        /// </summary>
        public Monster CreateMonster(LevelDefinition ldef, int gameMode, bool sleepy, bool strong)
        {
            MonsterDefinition mdef = null;
            MonsterDropDefinition mdef_drop;

            if (monsterTableForStage.Count() != 0)
            {
                mdef_drop = monsterTableForStage.Get();
            }
            else if (ldef.monsterTable != null)
            {
                mdef_drop = ldef.monsterTable.Get();
            }
            else
            {
                return null;
            }
            mdef = mdef_drop.mdef;

            if (mdef == null)
            {
                return null;
            }
            Monster new_monster = CreateMonsterSubclass(mdef, gameMode);
            if (new_monster != null)
            {

                StrongDefinition strongDef = null;
                if (strong)
                {
                    strongDef = GetRandomStrongDefinition();
                }

                mdef.SetMonsterData(new_monster, strongDef, false, false, gameMode);
                // recalc states, because SetMonsterData overrides everything
                new_monster.RecalcStates(true);

                if (sleepy)
                {
                    new_monster.Sleep(mdef.sleepTime);
                }
            }
            return new_monster;
        }


		/// <summary>
		/// Uses a drop the caller already chose, for example from GetMonsterDrop, without drawing
		/// from any table. Sleepy and strong are still rolled from the level's shares.
		/// </summary>
		public Monster CreateMonster(LevelDefinition ldef, MonsterDropDefinition mdrop, int gameMode)
		{
			MonsterDefinition mdef = mdrop.mdef;
			if (mdef == null)
			{
				return null;
			}
			Monster new_monster = CreateMonsterSubclass(mdef, gameMode);
			if (new_monster != null)
			{
				bool isSleepy = Dice.Occurs(ldef.sleepyMonsterShare);

				bool isStrong; StrongDefinition strongDef = null;
				isStrong = Dice.Occurs(ldef.strongMonsterShare);
				if (isStrong)
				{
					strongDef = GetRandomStrongDefinition();
				}

				mdef.SetMonsterData(new_monster, strongDef, false, false, gameMode);
				// recalc states, because SetMonsterData overrides everything
				new_monster.RecalcStates(true);

				if (isSleepy)
				{
					new_monster.Sleep(mdef.sleepTime);
				}
			}
			return new_monster;
		}

		/// <summary>
		/// Special subclasses are used only for monsters flagged as bosses. The names are checked
		/// in order: exactly "minotaur", any name containing "hydra", then exactly "goldenman".
		/// Every other monster, including a non-boss named hydra, becomes a plain Monster.
		/// </summary>
		public Monster CreateMonsterSubclass(MonsterDefinition mdef, int gameMode)
		{
			if ((mdef.monsterFlags & (int)MonsterFlag.MONSTER_BOSS) == (int)MonsterFlag.MONSTER_BOSS)
			{
				if (mdef.monsterName == "minotaur")
				{
					return new Minotaur(mdef);
				}
				else if (mdef.monsterName.Contains("hydra"))
				{
					return new Hydra(mdef);
				}
				else if (mdef.monsterName == "goldenman")
				{
					return new GoldenMan(mdef);
				}
			}
			return new Monster(mdef);
		}

		/// <summary>
		/// Same selection as the overload above, but it builds from saved state. The two overloads
		/// must stay matched, or a reloaded boss becomes a different class.
		/// </summary>
		public Monster CreateMonsterSubclass(MonsterDefinition mdef, MonsterSaveStruct ms)
		{
			if ((mdef.monsterFlags & (int)MonsterFlag.MONSTER_BOSS) == (int)MonsterFlag.MONSTER_BOSS)
			{
				if (mdef.monsterName == "minotaur")
				{
					return new Minotaur(mdef, ms);
				}
				else if (mdef.monsterName.Contains("hydra"))
				{
					return new Hydra(mdef, ms);
				}
				else if (mdef.monsterName == "goldenman")
				{
					return new GoldenMan(mdef, ms);
				}
			}
			return new Monster(mdef, ms);
		}

        /// <summary>
        /// Looks the monster up by name. The argument order is strong then sleepy. A null name is
        /// not guarded here and makes the dictionary lookup throw.
        /// </summary>
        public Monster CreateMonster(string name, int gameMode, bool strong, bool sleepy)
		{
			MonsterDefinition mdef = GetMonsterDefinition(name);
			if (mdef == null)
			{
				return null;
			}
			Monster new_monster = CreateMonsterSubclass(mdef, gameMode);
			if (new_monster != null)
			{
				StrongDefinition strongDef = null;
				if (strong)
				{
					strongDef = GetRandomStrongDefinition();
				}
				mdef.SetMonsterData(new_monster, strongDef, false, false, gameMode);
				// recalc states, because SetMonsterData overrides everything
				new_monster.RecalcStates(true);

				if (sleepy)
				{
					new_monster.Sleep(mdef.sleepTime);
				}
			}
			return new_monster;
		}

		public Monster CreateMonster(int id, int gameMode, bool strong, bool sleepy)
		{
			MonsterDefinition mdef = GetMonsterDefinition(id);
			if (mdef == null)
			{
				return null;
			}
			Monster new_monster = CreateMonsterSubclass(mdef, gameMode);
			if (new_monster != null)
			{
				StrongDefinition strongDef = null;
				if (strong)
				{
					strongDef = GetRandomStrongDefinition();
				}
				mdef.SetMonsterData(new_monster, strongDef, false, false, gameMode);
				// recalc states, because SetMonsterData overrides everything
				new_monster.RecalcStates(true);

				if (sleepy)
				{
					new_monster.Sleep(mdef.sleepTime);
				}
			}
			return new_monster;
		}

		/// <summary>
		/// Builds a "zombie_summon" with game mode 1, not strong and not sleepy, and then hands it
		/// the HP base and the user. Returns null if that definition is not loaded.
		/// </summary>
		public Monster Ressurect(int baseHP, Monster byUser)
		{
			Monster zombie = CreateMonster("zombie_summon", 1, false, false);
			if (zombie == null)
			{
				return null;
			}
			zombie.Ressurect(baseHP, byUser);
			return zombie;
		}

		public MonsterDefinition GetMonsterDefinition(string name)
		{
			MonsterDefinition mdef = null;
			if (!monsterData.TryGetValue(name, out mdef))
			{
				return null;
			}
			return mdef;
		}

		public MonsterDefinition GetMonsterDefinition(int id)
		{
			MonsterDefinition mdef = null;
			if (!monsterDataById.TryGetValue(id, out mdef))
			{
				return null;
			}
			return mdef;
		}

		// parsing single monster definition
		public MonsterDefinition ProcessDefinition(XElement definition, SkillFactory sFactory)
		{
			MonsterDefinition mdef = new MonsterDefinition();
			XElement xName;
			xName = definition.Element("name");
			mdef.base_id = XMLParser.GetIntValue(definition, "id", 0);
			mdef.monsterName = xName.Value;
			string flagName = XMLParser.GetStringValue(definition, "type", null);
			mdef.monsterFlags = (int)MonsterFlagName.GetMonsterFlag(flagName);

			xName = definition.Element("color");
			if (xName != null)
			{
				mdef.r = XMLParser.GetIntValue(xName, "r");
				mdef.g = XMLParser.GetIntValue(xName, "g");
				mdef.b = XMLParser.GetIntValue(xName, "b");
				// Tenths are stored as a float, so l=5 gives a light of 0.5.
				mdef.light = XMLParser.GetIntValue(xName, "l", 0) * 0.1f;
			}

			xName = definition.Element("floor");
			if (xName != null)
			{
				mdef.floorMin = XMLParser.GetIntValue(xName, "min");
				mdef.floorMax = XMLParser.GetIntValue(xName, "max");
			}

			mdef.will = XMLParser.GetParamValueMultiplier(definition, "magic", 0, 10);
			mdef.maxHP = XMLParser.GetParamValueMultiplier(definition, "hp", 1, 10);
			mdef.maxMP = XMLParser.GetParamValueMultiplier(definition, "mp", 1, 10);
			mdef.power = XMLParser.GetParamValueMultiplier(definition, "power", 1, 10);
			mdef.speed = XMLParser.GetParamValueMultiplier(definition, "speed", 1, 10);
			mdef.defense = XMLParser.GetParamValueMultiplier(definition, "defense", 0, 10);
			mdef.regenerationHP = XMLParser.GetParamValueMultiplier(definition, "regeneration", 0, 10);
			mdef.evasion = XMLParser.GetParamValueMultiplier(definition, "evasion", 0, 10);
			mdef.critical = XMLParser.GetParamValueMultiplier(definition, "critical", 0, 10);
			mdef.stun = XMLParser.GetParamValueMultiplier(definition, "stun", 0, 10);
			mdef.baseExperience = XMLParser.GetIntParamValue(definition, "exp", 0);
			mdef.rage = XMLParser.GetIntParamValue(definition, "rage", 0);
			mdef.regenerationMP = XMLParser.GetIntParamValue(definition, "regeneration_mp", 1);
			xName = definition.Element("resistance");
			if (xName != null)
			{
				mdef.resistanceToPhysical = XMLParser.GetIntValue(xName, "physical");
				mdef.resistanceToFire = XMLParser.GetIntValue(xName, "fire");
				mdef.resistanceToCold = XMLParser.GetIntValue(xName, "freeze");
				mdef.resistanceToLightning = XMLParser.GetIntValue(xName, "thunder");
				mdef.resistanceToPoison = XMLParser.GetIntValue(xName, "poison");
				mdef.resistanceToCurse = XMLParser.GetIntValue(xName, "curse");
				// Only stun has an explicit default of 0 here. The other resistances are read
				// without one.
				mdef.resistanceToStun = XMLParser.GetIntValue(xName, "stun", 0);
			}
			mdef.crystalls = XMLParser.GetIntParamValue(definition, "crystalls", 0);
			mdef.viewRange = XMLParser.GetIntParamValue(definition, "viewrange", 5);
			mdef.sleepTime = XMLParser.GetIntParamValue(definition, "sleep", 20);
			mdef.turnsToDie = XMLParser.GetIntParamValue(definition, "lifetime", -1);
			mdef.moveChance = XMLParser.GetIntParamValue(definition, "burst", 0);
			mdef.size = XMLParser.GetIntParamValue(definition, "size", 1);
			mdef.afraidChance = XMLParser.GetIntParamValue(definition, "afraid", 0);

			mdef.activateDialog = XMLParser.GetStringParamValue(definition, "activate", null);

			string characterName = XMLParser.GetStringValue(definition, "character", null);
			// Without a "character" element, the default PlayerCharacter value is used.
			mdef.character = characterName != null ? PlayerCharacterName.GetCharacter(characterName) : default(PlayerCharacter);

			mdef.activeSkillsTable = new DropTable<Skill>();

			// Attacks written directly under the definition each get weight 10. Attacks inside
			// AttackTable use their own "value" weight, which also defaults to 10, and both kinds
			// go into the same table.
			IEnumerable<XElement> attackTags = definition.Elements("attack");
			XElement attackTable = definition.Element("AttackTable");
			XAttribute xAttr;
			foreach (XElement attack in attackTags)
			{
				if (attack.Parent != attackTable)
				{
					xAttr = attack.Attribute("name");
					if (xAttr != null)
					{
						Skill skill = sFactory.GetSkill(xAttr.Value);

						if (skill != null)
						{
							mdef.activeSkillsTable.Add(skill, 10);
						}
					}
				}
			}

			if (attackTable != null)
			{
				mdef.drop = new DropTable<DropItemDefinition>();
				IEnumerable<XElement> attacks = attackTable.Elements("attack");
				foreach (XElement attack in attacks)
				{
					// Every attack inside AttackTable must have a "name" attribute, or reading its
					// Value throws.
					string name = attack.Attribute("name").Value;
					int v = XMLParser.GetIntValue(attack, "value", 10);
					Skill attackSkill = sFactory.GetSkill(name);
					if (attackSkill != null)
					{
						mdef.activeSkillsTable.Add(attackSkill, v);
					}
				}

				XElement xFirst = attackTable.Element("first");
				if (xFirst != null)
				{
					string first_name = xFirst.Attribute("name").Value;
					Skill first_skill = sFactory.GetSkill(first_name);
					if (first_skill != null)
					{
						// A "first" entry whose skill is unknown is ignored, so firstSkill keeps
						// its earlier value.
						mdef.firstSkill = first_skill;
					}
				}
			}
			// A monster without any resolvable attack ends up with a null activeSkillsTable rather
			// than an empty one, so code that reads it must handle null.
			if (!mdef.activeSkillsTable.Empty())
			{
				mdef.activeSkillsTable.Build();
			}
			else
			{
				mdef.activeSkillsTable = null;
			}

			IEnumerable<XElement> skills = definition.Elements("skill");
			if (skills != null)
			{
				foreach (XElement skill in skills)
				{
					XAttribute attr = skill.Attribute("name");
					if (attr != null)
					{
						Skill monsterSkill = sFactory.GetSkill(attr.Value);
						if (monsterSkill != null)
						{
							mdef.AddSkill(monsterSkill);
						}
					}
				}
			}
			XElement dropTable = definition.Element("DropTable");
			if (dropTable != null)
			{
				// Chances for random prefix, suffix and curse are read from the DropTable element
				// itself, each defaulting to 0.
				mdef.prefixChance = XMLParser.GetIntValue(dropTable, "prefix", 0);
				mdef.suffixChance = XMLParser.GetIntValue(dropTable, "suffix", 0);
				mdef.cursedChance = XMLParser.GetIntValue(dropTable, "cursed", 0);

				mdef.drop = new DropTable<DropItemDefinition>();
				IEnumerable<XElement> drops = dropTable.Elements("drop");
				foreach (XElement drop in drops)
				{
					DropItemDefinition ddi = new DropItemDefinition();
					string type = XMLParser.GetStringValue(drop, "type", null);
					string subtype = XMLParser.GetStringValue(drop, "subtype", null);

					// Drops that lack either a type or a subtype are skipped.
					if (type == null || subtype == null)
					{
						continue;
					}
					int v = XMLParser.GetIntValue(drop, "value");
					// The type "name" means the subtype is a specific item name. Any other type
					// leaves the name null and relies only on the type information.
					if (type == "name")
					{
						ddi.name = subtype;
					}
					else
					{
						ddi.name = null;
					}
					ddi.info = Dugen.Items.ItemFactory.GetItemTypeInfo(type, subtype);
					mdef.drop.Add(ddi, v);
				}
				mdef.drop.Build();
			}

			XElement hold = definition.Element("Equipment");
			if (hold != null)
			{
				IEnumerable<XElement> items = hold.Elements("item");
				foreach (XElement item in items)
				{
					string iname = XMLParser.GetStringValue(item, "name", null);
					if (iname != null)
					{
						// Items are placed one after another starting at the current itemCount, so
						// the items array needs a slot for every named item in the list.
						mdef.items[mdef.itemCount] = iname;
						mdef.itemCount++;
					}

				}
			}

			IEnumerable<XElement> flags = definition.Elements("flag");
			foreach (XElement flag in flags)
			{
				string fname = XMLParser.GetStringValue(flag, "name", null);
				if (fname != null)
				{
					MonsterFlag monsterFlag = MonsterFlagName.GetMonsterFlag(fname);
					// Flag names are OR-ed onto the flag that came from the "type" attribute, so
					// both sets are kept.
					mdef.monsterFlags |= (int)monsterFlag;
				}
			}
			xName = definition.Element("animations");
			if (xName != null)
			{
				// These fallback paths are applied only when an "animations" element exists.
				// Without that element, both fields keep their earlier values.
				mdef.rangeAttackAnimation = XMLParser.GetStringValue(xName, "range", "weapons/arrow");
				mdef.deadMonsterAnimation = XMLParser.GetStringValue(xName, "dead", "dead_monster");
			}
			return mdef;
		}

		/// <summary>
		/// Sets processed to false and returns an empty change when the name is missing or unknown,
		/// with Trait.ALL acting as the "not found" result. A missing value counts as 1. When
		/// "relative" is true, the change is relative instead of absolute.
		/// </summary>
		public Items.TraitChange ProcessTraitDefinition(XElement trait, out bool processed)
		{
			processed = false;
			string trait_str = XMLParser.GetStringValue(trait, "name", null);
			if (trait_str == null)
			{
				return new Items.TraitChange();
			}
			Trait trait_n = TraitName.GetTrait(trait_str);
			if (trait_n == Trait.ALL)
			{
				return new Items.TraitChange();
			}
			int val = XMLParser.GetIntValue(trait, "value", 1);

			bool isRelative = XMLParser.GetBoolValue(trait, "relative", false);
			processed = true;
			return new Items.TraitChange(trait_n,
									val,
									isRelative ? StatsChangeType.CHANGE_RELATIVE :
																StatsChangeType.CHANGE_ABSOLUTE);
		}

		/// <summary>
		/// Works like ProcessTraitDefinition but reads the "type" attribute through the resistance
		/// name table. The result is always an absolute change.
		/// </summary>
		public Items.TraitChange ProcessResistanceDefinition(XElement resistance, out bool processed)
		{
			processed = false;
			string res_str = XMLParser.GetStringValue(resistance, "type", null);
			if (res_str == null)
			{
				return new Items.TraitChange();
			}
			Trait res_n = ResistanceName.GetResistance(res_str);
			if (res_n == Trait.ALL)
			{
				return new Items.TraitChange();
			}
			int val = XMLParser.GetIntValue(resistance, "value", 1);
			processed = true;
			return new Items.TraitChange(res_n, val, StatsChangeType.CHANGE_ABSOLUTE);
		}

		/// <summary>
		/// An entry without a name is dropped by returning null. Traits are added before
		/// resistances, each in document order, and entries that cannot be parsed are skipped.
		/// </summary>
		StrongDefinition ProcessStrongDefinition(XElement definition)
		{
			string name = XMLParser.GetStringValue(definition, "name", null);
			if (name == null)
			{
				return null;
			}
			StrongDefinition def = new StrongDefinition(name);
			IEnumerable<XElement> traits = definition.Elements("trait");
			foreach (XElement trait in traits)
			{
				bool processed = false;
				Dugen.Items.TraitChange change = ProcessTraitDefinition(trait, out processed);
				if (processed)
				{
					def.AddTraitChange(change);
				}
			}
			IEnumerable<XElement> resistances = definition.Elements("resistance");
			foreach (XElement resistance in resistances)
			{
				bool processed = false;
				Dugen.Items.TraitChange change = ProcessResistanceDefinition(resistance, out processed);
				if (processed)
				{
					def.AddTraitChange(change);
				}
			}
			return def;
		}

		void LoadStrongTypes(XDocument doc)
		{
			// Finds Strong elements at any depth in the monster file. A repeated name makes
			// Dictionary.Add throw, which stops the loading.
			IEnumerable<XElement> strongTypes = doc.Document.Descendants("Strong");
			foreach (XElement element in strongTypes)
			{
				StrongDefinition sdef = ProcessStrongDefinition(element);
				if (sdef != null)
				{
					strongDict.Add(sdef.name, sdef);
					this.strongList.Add(sdef);
				}
			}
		}

		public StrongDefinition GetStrongDefinition(string name)
		{
			StrongDefinition sdef = null;
			if (!strongDict.TryGetValue(name, out sdef))
			{
				return null;
			}
			return sdef;
		}

		public StrongDefinition GetRandomStrongDefinition()
		{
			int n = strongList.Count;
			switch(n)
			{
				case 0:
					return null;
				case 1:
					return strongList[0];
				default:
					// Picks one entry at random. A single entry is returned without rolling the
					// dice, and an empty list returns null.
					return strongList[Dice.RandomValue(n)];
			}
		}

		public void LoadMonstersData(SkillFactory sFactory)
		{
			XDocument xDoc = XMLParser.OpenXML("Content/data/Monsters.xml");

			XName xName = XName.Get("Monster");
			IEnumerable<XElement> monsters = xDoc.Document.Descendants(xName);

			foreach (XElement element in monsters)
			{
				MonsterDefinition def = ProcessDefinition(element, sFactory);
				// A repeated monster name or a repeated non-zero id makes Dictionary.Add throw
				// during loading.
				monsterData.Add(def.monsterName, def);
				if (def.base_id != 0)
				{
					monsterDataById.Add(def.base_id, def);
				}

			}
			// Strong types are read from this same document, so they become available together
			// with the monsters.
			LoadStrongTypes(xDoc);
		}

		public void LoadPlayerData(SkillFactory sFactory)
		{
			XDocument xDoc = XMLParser.OpenXML("Content/data/Player.xml");
			IEnumerable<XElement> classes = xDoc.Document.Descendants("Class");
			foreach (XElement element in classes)
			{
				MonsterDefinition def = ProcessDefinition(element, sFactory);
				if (def != null)
				{
					// A repeated class name makes Dictionary.Add throw.
					playerClassesData.Add(def.monsterName, def);
				}
			}
		}

		public MonsterDefinition GetPlayerDefinition(string name)
		{
			// Null is checked here because TryGetValue throws on a null key.
			if (name == null)
			{
				return null;
			}
			MonsterDefinition mdef = null;
			if (!playerClassesData.TryGetValue(name, out mdef))
			{
				return null;
			}
			return mdef;
		}

		public MonsterDefinition GetSelectedClass()
		{
			return selectedClass;
		}

		public MonsterDefinition[] GetMonsterDefinitionsArray()
		{
			// Returns a new array, so changing it does not affect the loaded definitions.
			return monsterData.Values.ToArray<MonsterDefinition>();
		}
	}
}
