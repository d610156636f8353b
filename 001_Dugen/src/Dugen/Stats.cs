/*
 * Holds a monster's or player's trait values in an int array indexed by Trait, with Trait.ALL as
 * the array length. Alongside it sit a Status and a pool of timed trait changes from items, set
 * bonuses, skills, statuses and traps. Recalculation reseeds three accumulators (absolute sum,
 * percent sum, forced value) from a trait array, folds the live pool entries into them, then
 * commits each trait and clamps it through Validate. Player passive skills need two passes: an
 * intermediate commit into a scratch array, then skill processing, then a final commit. Status
 * setters scale durations by resistance, treat resistance 3 as immunity, and tag their trait
 * changes so they can later be removed by flag or by source.
 */
using System;
using Dugen.Items;

namespace Dugen {
    /**
     * Главный класс, содержащий информацию о характеристиках и состоянии монстра или игрока.
     * Контейнер с "сохранялкой".
     */
    public class Stats {
        /// <summary>
        /// Duration given to item, set bonus, vulnerability, invisibility and bighead changes;
        /// UpdateTraitChanges skips the countdown for entries holding this value.
        /// </summary>
        private const int ETERNAL_CHANGE = TraitChangeStruct.INFINITE;

        /// <summary>
        /// Status flags for this creature; adding or removing pool entries only calls its
        /// SetRecalc(true) instead of recomputing traits.
        /// </summary>
        private Status status;
        /// <summary>
        /// Saved state whose traits array, indexed by Trait, holds the current committed value of
        /// every trait.
        /// </summary>
        private StatsSaveStruct inner;
        /// <summary>
        /// Per-trait flags set whenever a passive-skill pool entry touches that trait; only
        /// ClearAffected resets them.
        /// </summary>
        private bool[] affectedTraits = new bool[(int)Trait.ALL];

        /// <summary>
        /// Scratch accumulators for one recalculation, seeded by InitTraitsValues:
        /// calcTraitAbsolute starts at the seed value and sums absolute changes, calcTraitRelative
        /// sums percent changes from 0, calcTraitSet holds a forced value or -1 for none, and
        /// calcTrait receives the intermediate commit.
        /// </summary>
        private int[] calcTraitAbsolute = new int[(int)Trait.ALL];
        private int[] calcTraitRelative = new int[(int)Trait.ALL];
        private int[] calcTraitSet = new int[(int)Trait.ALL];
        private int[] calcTrait = new int[(int)Trait.ALL];

        /// <summary>
        /// Rage cap used by Validate, HaveRage and UseRage; it is a mutable static, so a change
        /// affects every Stats instance.
        /// </summary>
        public static int MAX_RAGE = 20;

        /// <summary>
        /// Live trait changes; every loop below reads entries through GetIfValid and acts only on
        /// slots it reports valid.
        /// </summary>
        private ObjectPool<TraitChangeStruct> traitPool = new ObjectPool<TraitChangeStruct>(16);

        /// <summary>
        /// Blank creature: a zeroed trait array of length Trait.ALL and a fresh Status; no
        /// validation runs, so POWER, SPEED and the rest start at 0 until set.
        /// </summary>
        public Stats()
        {
            this.inner.traits = new int[(int)Trait.ALL];
            this.status = new Status();
        }

        /// <summary>
        /// Adopts the saved struct directly when its trait array has the expected length, which
        /// shares that array with the caller; otherwise rebuilds through the StatsSaveStruct copy
        /// constructor. The status is taken by reference.
        /// </summary>
        public Stats(StatsSaveStruct saveStruct, Status statusToSet)
        {
            this.status = statusToSet;

            if (saveStruct.traits != null && saveStruct.traits.Length == (int)Trait.ALL)
            {
                this.inner = saveStruct;
            }
            else
            {
                this.inner = new StatsSaveStruct(saveStruct);
            }

        }

        /// <summary>
        /// Copies through SetStats, so the trait array, status and change pool are cloned, while
        /// the scratch arrays start fresh.
        /// </summary>
        public Stats(Stats toCopy)
        {
            this.SetStats(toCopy);
        }

        /// <summary>
        /// Returns the struct by value, but its traits array is the live one, so writes into it
        /// change this object.
        /// </summary>
        public StatsSaveStruct GetSaveStruct()
        {
            return inner;
        }

        public TraitChangeStruct[] GetSaveTraits()
        {
            return traitPool.GetValidArray();
        }

        public ObjectPool<TraitChangeStruct> GetTraitPool()
        {
            return traitPool;
        }

        /// <summary>
        /// Clones the trait array, status and pool so later changes to either object stay
        /// independent; only the traits field of inner is replaced.
        /// </summary>
        public void SetStats(Stats toCopy)
        {
            int[] toCopyTraits = toCopy.GetTraits();
            Status toCopyStatus = toCopy.GetStatus();

            inner.traits = (int[])toCopyTraits.Clone();
            status = toCopyStatus.Clone();
            this.traitPool = toCopy.traitPool.Clone();
        }

        /// <summary>
        /// Takes another object's trait values but keeps this one's current HP, MP and RAGE, which
        /// must be read before the array is replaced. SetHP then clamps HP to the copied MAX_HP and
        /// SetTrait clamps RAGE into 0..MAX_RAGE; status and pool are left as they were.
        /// </summary>
        public void SetStatsPreserving(Stats toCopy)
        {
            int[] toCopyTraits = toCopy.GetTraits();
            int oldHp = this.GetHP();
            int oldMp = this.GetMP();
            int oldRage = this.GetTrait(Trait.RAGE);

            this.inner.traits = (int[])toCopyTraits.Clone();
            this.SetHP(oldHp);
            this.SetMP(oldMp);
            this.SetTrait(Trait.RAGE, oldRage);
        }

        public Status GetStatus()
        {
            return status;
        }

        public void SetStatus(Status status)
        {
            this.status = status;
        }

        /// <summary>
        /// Writes any trait index without clamping, unlike ModifyResistance.
        /// </summary>
        public void SetResistance(Trait resType, int value)
        {
            inner.traits[(int)resType] = value;
        }

        /**
          * Modifies given resistance by value.
          */
        public void ModifyResistance(Trait resType, int value)
        {
            // Trait.ALL is the array length rather than a trait, so indexing with it would run
            // past the end.
            if (resType == Trait.ALL)
            {
                return;
            }

            inner.traits[(int)resType] += value;
            this.Validate(resType);
        }

        /// <summary>
        /// Maps an AttackEffectType onto the trait array by adding its numeric value to the index
        /// of RESISTANCE_POISON, so effect types must line up in order with the resistance traits
        /// starting at poison; effect 0 reads RESISTANCE_POISON.
        /// </summary>
        public int GetResistance(AttackEffectType resType)
        {
            return inner.traits[(int)resType + (int)Trait.RESISTANCE_POISON];
        }

        public int GetResistance(Trait resType)
        {
            return inner.traits[(int)resType];
        }

        /**
         * Checks a given trait and normalizes it.
         */
        public void Validate(Trait charType)
        {
            // Resulting ranges: POWER, SPEED, WILL and VIEW_RANGE at least 1; CRITICAL, STUN and
            // EVASION 0..90; regeneration -90..90; RAGE 0..MAX_RAGE; the six listed resistances
            // -3..3; HP and MP against their maxima. For example CRITICAL 120 becomes 90 and -5
            // becomes 0.
            switch (charType)
            {
                case Trait.POWER:
                case Trait.SPEED:
                case Trait.WILL:
                    if (inner.traits[(int)charType] < 1)
                    {
                        inner.traits[(int)charType] = 1;
                    }
                    break;
                case Trait.CRITICAL:
                case Trait.STUN:
                case Trait.EVASION:
                    if (inner.traits[(int)charType] > 90)
                    {
                        inner.traits[(int)charType] = 90;
                    }
                    if (inner.traits[(int)charType] < 0)
                    {
                        inner.traits[(int)charType] = 0;
                    }
                    break;
                case Trait.REGENERATION_HP:
                case Trait.REGENERATION_MP:
                    if (inner.traits[(int)charType] > 90)
                    {
                        inner.traits[(int)charType] = 90;
                    }
                    if (inner.traits[(int)charType] < -90)
                    {
                        inner.traits[(int)charType] = -90;
                    }
                    break;
                case Trait.HP:
                    this.ValidateHP();
                    break;
                case Trait.MP:
                    this.ValidateMP();
                    break;
                case Trait.VIEW_RANGE:
                    if (inner.traits[(int)Trait.VIEW_RANGE] < 1)
                    {
                        inner.traits[(int)Trait.VIEW_RANGE] = 1;
                    }
                    break;
                case Trait.RAGE:
                    if(inner.traits[(int)Trait.RAGE] > MAX_RAGE)
                    {
                        inner.traits[(int)Trait.RAGE] = MAX_RAGE;
                    }
                    if(inner.traits[(int)Trait.RAGE] < 0)
                    {
                        inner.traits[(int)Trait.RAGE] = 0;
                    }
                    break;
                // Resistance 3 is the immunity level tested by the status setters below, so this
                // cap is the strongest resistance a trait can hold.
                case Trait.RESISTANCE_POISON:
                case Trait.RESISTANCE_FREEZE:
                case Trait.RESISTANCE_FIRE:
					case Trait.RESISTANCE_LIGHTNING:
					case Trait.RESISTANCE_CHARM:
					case Trait.RESISTANCE_PHYSICAL:
                    if(inner.traits[(int)charType] > 3)
                    {
                        inner.traits[(int)charType] = 3;
                    }
                    if(inner.traits[(int)charType] < -3)
                    {
                        inner.traits[(int)charType] = -3;
                    }
                    break;
                // Every other trait, MAX_HP, MAX_MP and the bonus percents included, only gets a
                // floor of 0; RESISTANCE_STUN lands here too, so it has no upper cap of 3.
                default:
                    if (inner.traits[(int)charType] < 0)
                    {
                        inner.traits[(int)charType] = 0;
                    }
                    break;
            }
        }

        /**
         * Checks a given trait and normalizes it.
         */
        public void ValidateIntermediate(int index)
        {
            Trait charType = (Trait)index;

            // Clamps the scratch value in calcTrait instead of the stored trait, with looser
            // rules: CRITICAL, STUN and EVASION may go down to -90, VIEW_RANGE is floored at 1,
            // and HP, MP and RAGE are left as computed.
            switch (charType)
            {
                case Trait.POWER:
                case Trait.SPEED:
                case Trait.WILL:
                case Trait.VIEW_RANGE:
                    if (this.calcTrait[index] < 1)
                    {
                        calcTrait[index] = 1;
                    }
                    break;
                case Trait.CRITICAL:
                case Trait.STUN:
                case Trait.EVASION:
                case Trait.REGENERATION_HP:
                case Trait.REGENERATION_MP:
                    if (calcTrait[index] > 90)
                    {
                        calcTrait[index] = 90;
                    }
                    if (calcTrait[index] < -90)
                    {
                        calcTrait[index] = -90;
                    }
                    break;
                case Trait.RESISTANCE_POISON:
                case Trait.RESISTANCE_FREEZE:
                case Trait.RESISTANCE_FIRE:
                case Trait.RESISTANCE_LIGHTNING:
                case Trait.RESISTANCE_CHARM:
                case Trait.RESISTANCE_PHYSICAL:
                    if (calcTrait[index] > 3)
                    {
                        calcTrait[index] = 3;
                    }
                    if (calcTrait[index] < -3)
                    {
                        calcTrait[index] = -3;
                    }
                    break;
                case Trait.HP:
                case Trait.MP:
                case Trait.RAGE:
                    break;
                default:
                    if (calcTrait[index] < 0)
                    {
                        calcTrait[index] = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Integer overload used by the commit loops, which walk traits by index.
        /// </summary>
        public void Validate(int charType)
        {
            this.Validate((Trait)charType);
        }

        /**
         * Clamps HP and MaxHP.
         */
        public void ValidateHP()
        {
            // Order matters: HP is first cut to MAX_HP, then floored at 0, so HP 10 with MAX_HP -5
            // becomes -5, then 0, and MAX_HP then becomes 0.
            if (inner.traits[(int)Trait.HP] > inner.traits[(int)Trait.MAX_HP])
            {
                inner.traits[(int)Trait.HP] = inner.traits[(int)Trait.MAX_HP];
            }
            if (inner.traits[(int)Trait.HP] < 0)
            {
                inner.traits[(int)Trait.HP] = 0;
            }
            if (inner.traits[(int)Trait.MAX_HP] < 0)
            {
                inner.traits[(int)Trait.MAX_HP] = 0;
            }

        }

        /**
         * Clamps MP and MaxMP.
         */
        public void ValidateMP()
        {
            // Same three steps for MP against MAX_MP.
            if (inner.traits[(int)Trait.MP] > inner.traits[(int)Trait.MAX_MP])
            {
                inner.traits[(int)Trait.MP] = inner.traits[(int)Trait.MAX_MP];
            }
            if (inner.traits[(int)Trait.MP] < 0)
            {
                inner.traits[(int)Trait.MP] = 0;
            }
            if (inner.traits[(int)Trait.MAX_MP] < 0)
            {
                inner.traits[(int)Trait.MAX_MP] = 0;
            }
        }

        /**
         * Sets a characteristic.
         * charType - the trait to set
         * value - the value to set
         */
        public void SetCharacteristic(Trait charType, int value)
        {
            // No Trait.ALL guard here, unlike ModifyCharacteristic, so callers must pass a real
            // trait.
            inner.traits[(int)charType] = value;
            this.Validate(charType);
        }

        /**
         * Modifies given characteristic by value.
         */
        public void ModifyCharacteristic(Trait charType, int value)
        {
            if (charType == Trait.ALL)
            {
                return;
            }

            inner.traits[(int)charType] += value;
            this.Validate(charType);
        }

        /**
         * Returns value of given characteristic.
         */
        public int GetTrait(Trait charType)
        {
            return inner.traits[(int)charType];
        }

        /// <summary>
        /// Returns the live array, not a copy; callers that keep it see later changes, and SetStats
        /// clones it before storing.
        /// </summary>
        public int[] GetTraits()
        {
            return inner.traits;
        }

        /**
         * Returns known HP.
         */
        public int GetHP()
        {
            return inner.traits[(int)Trait.HP];
        }

        /// <summary>
        /// Clamps through ValidateHP, so HP above MAX_HP is cut to MAX_HP and negative HP becomes
        /// 0.
        /// </summary>
        public void SetHP(int hpToSet)
        {
            inner.traits[(int)Trait.HP] = hpToSet;
            this.ValidateHP();
        }

        public int GetMP()
        {
            return inner.traits[(int)Trait.MP];
        }

        /// <summary>
        /// Uses &gt;=, so having exactly the required MP counts.
        /// </summary>
        public bool HaveMP(int value)
        {
            return inner.traits[(int)Trait.MP] >= value;
        }

        /// <summary>
        /// Stores without clamping; SetTrait(Trait.MP, ...) and AddMana go through ValidateMP
        /// instead.
        /// </summary>
        public void SetMP(int mpToSet)
        {
            inner.traits[(int)Trait.MP] = mpToSet;
        }

        public int GetMaxHP()
        {
            return inner.traits[(int)Trait.MAX_HP];
        }

        public int GetMaxMP()
        {
            return inner.traits[(int)Trait.MAX_MP];
        }

        /// <summary>
        /// Does not re-clamp current HP, so an HP above the new maximum stays until the next
        /// ValidateHP.
        /// </summary>
        public void SetMaxHP(int hpToSet)
        {
            inner.traits[(int)Trait.MAX_HP] = hpToSet;
        }

        public int GetSpeed()
        {
            return inner.traits[(int)Trait.SPEED];
        }

        /// <summary>
        /// Percent of value given by POTION_BONUS_HP. The product is an int before the float
        /// division, then Math.Round rounds halves to even: 50 at 13% gives 6.5, which rounds to 6,
        /// and 50 at 15% gives 7.5, which rounds to 8.
        /// </summary>
        public int PotionBonusHP(int value)
        {
            return (int) Math.Round(value * inner.traits[(int)Trait.POTION_BONUS_HP] / 100.0f);
        }

        /// <summary>
        /// Same arithmetic and rounding as PotionBonusHP, using the trait named by each of these
        /// methods.
        /// </summary>
        public int BallBonusMP(int value)
        {
            return (int)Math.Round(value * inner.traits[(int)Trait.BALL_BONUS_MP] / 100.0f);
        }

        public int PotionBonusMP(int value)
        {
            return (int)Math.Round(value * inner.traits[(int)Trait.POTION_BONUS_MP] / 100.0f);
        }

        public int BallBonusHP(int value)
        {
            return (int)Math.Round(value * inner.traits[(int)Trait.BALL_BONUS_HP] / 100.0f);
        }

        /// <summary>
        /// Returns the change that actually landed after clamping: HP 90 of MAX_HP 100 plus 25
        /// reaches 115, is cut to 100, and 10 is returned. Negative values act as damage and stop
        /// at 0.
        /// </summary>
        public int ModifyHP(int damage)
        {
            int oldhp = inner.traits[(int)Trait.HP];
            inner.traits[(int)Trait.HP] += damage;
            this.ValidateHP();
            return inner.traits[(int)Trait.HP] - oldhp;
        }

        /**
          * Modifies character's trait.
          */
        public int ModifyTrait(Trait trait, int change)
        {
            // Returns the clamped difference: RAGE 18 plus 5 is cut to MAX_RAGE 20, so 2 is
            // returned.
            int oldvalue = inner.traits[(int)trait];
            inner.traits[(int)trait] += change;
            this.Validate(trait);
            return inner.traits[(int)trait] - oldvalue;
        }

        /**
          * Modifies character's trait without validation.
          */
        public int ModifyWithoutValidation(Trait trait, int change)
        {
            // Same arithmetic with no clamping, so the returned difference equals change.
            int oldvalue = inner.traits[(int)trait];
            inner.traits[(int)trait] += change;
            return inner.traits[(int)trait] - oldvalue;
        }

        /// <summary>
        /// Stores the second argument as the new value and returns new minus old after Validate: HP
        /// 40 set to 70 with MAX_HP 60 ends at 60 and returns 20.
        /// </summary>
        public int SetTrait(Trait trait, int change)
        {
            int oldvalue = inner.traits[(int)trait];
            inner.traits[(int)trait] = change;
            this.Validate(trait);
            return inner.traits[(int)trait] - oldvalue;
        }

        /**
          * Modifies all characters characteristics with item effects.
          */
        public void ApplyItem(EquipmentItem toApply, Status statusToUse)
        {
            // No item in the slot, so nothing is added.
            if (toApply == null)
            {
                return;
            }

            // Each item trait change becomes a pool entry lasting ETERNAL_CHANGE, tagged
            // SOURCE_ITEM and owned by the item object, which lets RemoveTraitChangesFor(item)
            // drop exactly these entries. Nothing is recomputed here.
            int traitChangesNumber = toApply.GetTraitChangesNumber();
            for (int i = 0; i < traitChangesNumber; i++)
            {
                TraitChange trChange = toApply.GetTraitChange(i);
                this.AddTraitChange(trChange.trait, trChange.type, trChange.value, ETERNAL_CHANGE, StatsChangeSource.SOURCE_ITEM, toApply);
            }
        }

        public void ApplyBonus(EquipmentSetBonus bonusToApply)
        {
            if(bonusToApply == null)
            {
                return ;
            }

            // Only the first allTraitChanges entries are used; each is owned by the bonus and
            // tagged SOURCE_EQUIPMENT_SET so a set change can drop them all by source.
            TraitChangeDef[] traitChanges = bonusToApply.traitChanges;
            int i;
            for(i = 0; i < bonusToApply.allTraitChanges; i++)
            {
                this.AddTraitChange(traitChanges[i].trait, traitChanges[i].type, traitChanges[i].value, ETERNAL_CHANGE, StatsChangeSource.SOURCE_EQUIPMENT_SET, bonusToApply);
            }
        }

		/**
		 * Modifies all characters characteristics with effects of all items currently equipped.
		 */
		public void ApplyItems(Status statusToUse, Equipment equipment)
		{
			if (equipment == null)
			{
				return;
			}
			// Walks every slot by index and casts it to EquipmentPlace, so slot indices must match
			// the enum; ApplyItem ignores empty slots.
			int eqPlacesNumber = equipment.GetPlacesNumber();
			for (int i = 0; i < eqPlacesNumber; i++)
			{
				if(i != (int)EquipmentPlace.SECOND_WEAPON) {  //Bag doesn't count
					EquipmentItem item = equipment.GetItemAt((EquipmentPlace)i);
					this.ApplyItem(item, statusToUse);
				}
			}

		}

        /// <summary>
        /// The flags are only ever set by the apply methods, so without this call they accumulate
        /// across recalculations.
        /// </summary>
        public void ClearAffected()
        {
            for (int i = 0; i < (int)Trait.ALL; i++)
            {
                this.affectedTraits[i] = false;
            }
        }

        /**
         * Applies effets of skills.
         */
        public void ApplySkills(Monster monster)
        {

            // Only players run stat-modifying skills, and a player monster must be an
            // EquippedMonster or the cast throws.
            if (monster.IsPlayer())
            {
                SkillSet skillSet = monster.GetSkillSet();
                skillSet.ProcessStatModSkills((EquippedMonster)monster, null, this);
            }

        }

        /**
         * Applies effets of skills.
         */
        public void ApplySkillsIntermediate(Monster monster)
        {

            // Skill processing gets this object, so when called after an intermediate commit it
            // can read the values through GetIntermediateTraits.
            if (monster.IsPlayer())
            {
                SkillSet skillSet = monster.GetSkillSet();
                skillSet.ProcessStatModSkillsIntermediate((EquippedMonster)monster, null, this);
            }

        }

        public bool IsAffected(Trait trait)
        {
            return this.affectedTraits[(int)trait];
        }

        /**
          * Marks trait to be overridable by new value.
         */
        public void SetAffected(Trait trait)
        {
            // Indices at or past Trait.ALL are logged and ignored instead of throwing.
            int index = (int)trait;
            if (index >= (int)Trait.ALL)
            {
                Logger.Log("SetAffected(): index {0} out of range", index);
                return;
            }
            this.affectedTraits[index] = true;
        }

        /**
          * Marks trait to be overridable by new value.
         */
        public void SetAffected(int i)
        {
            // Same range check as the Trait overload.
            if (i >= (int)Trait.ALL)
            {
                Logger.Log("SetAffected(): index {0} out of range", i);
                return;
            }
            this.affectedTraits[i] = true;
        }

        /**
         * Makes the monster sleepy.
         */
        public void SetSleepy(bool sleepy)
        {
            if (sleepy)
            {
                // Sleep is kept only as a status flag; no trait changes are attached.
                this.status.AddStatusChange(StateFlag.SLEEPY, 0, 1);
            }
            else
            {
                this.status.RemoveStatusChange(StateFlag.SLEEPY);
            }
        }

        /**
         * Checks if a character has no health left.
         */
        public bool IsDead()
        {
            // Tests for exactly 0, the floor that ValidateHP enforces.
            return inner.traits[(int)Trait.HP] == 0;
        }

        public bool IsSleepy()
        {
            return this.status.IsSleepy();
        }

        public bool IsDeadOrSleepy()
        {
            return this.status.IsSleepy() || inner.traits[(int)Trait.HP] == 0;
        }

        public bool IsSleepyOrStunned()
        {
            return this.status.IsSleepy() || this.status.IsStunned();
        }

        public bool IsDeadOrInactive()
        {
            return !this.status.IsActive() || inner.traits[(int)Trait.HP] == 0;
        }

        public bool IsIgnored()
        {
            // Combines the inactive, dead, sleepy and stunned checks; any one of them makes it
            // true.
            return !this.status.IsActive() || inner.traits[(int)Trait.HP] == 0 || this.status.IsSleepy() || this.status.IsStunned();
        }

        public bool IsStunned()
        {
            return this.status.IsStunned();
        }


        public bool IsControlled()
        {
            return this.status.IsMindControlled();
        }

        public void SetActive(bool param)
        {
            if (param)
            {
                this.status.AddStatusChange(StateFlag.ACTIVE, 0, 1);
            }
            else
            {
                this.status.RemoveStatusChange(StateFlag.ACTIVE);
            }
        }

        public bool IsActive()
        {
            return this.status.IsActive();
        }

        /**
         * Checks if a character's rage is full.
         */
        public bool HaveRage()
        {
            // The equality test relies on Validate capping RAGE at MAX_RAGE.
            return inner.traits[(int)Trait.RAGE] == MAX_RAGE;
        }

        public void RageDown()
        {
            // Drops by 2 and Validate floors at 0, so RAGE 1 becomes 0.
            this.ModifyCharacteristic(Trait.RAGE, -2);
        }

        public void RageUp(SkillData data, Monster monster)
        {
            bool far = data.IsFlagSet(SkillFlags.FAR);
            bool magic = data.IsFlagSet(SkillFlags.MAGIC);

            // Far and magic skills build no rage, and neither do monsters whose UseRageBonus is
            // false. Otherwise RAGE_GROWTH is added, or subtracted for MONSTER_NYASH monsters,
            // then clamped: RAGE 19 with growth 3 ends at 20, and a NYASH monster at 2 with growth
            // 3 ends at 0.
            if(magic || far) {
                //no rage
                return;
            }
            
            if(!monster.UseRageBonus())
            {
                return;
            }

            int rageGrowth = inner.traits[(int)Trait.RAGE_GROWTH];
            bool isNyash = monster.IsFlagSet(MonsterFlag.MONSTER_NYASH);
            this.ModifyCharacteristic(Trait.RAGE, isNyash ? -rageGrowth : rageGrowth);
        }

        public void RageUp(Monster monster)
        {
            // Same growth rule without the skill checks or the NYASH inversion.
            if(!monster.UseRageBonus())
            {
                return;
            }
            int rageGrowth = inner.traits[(int)Trait.RAGE_GROWTH];
            this.ModifyCharacteristic(Trait.RAGE, rageGrowth);
        }

        public void RageUp(int value)
        {
            // Adds a fixed amount, still clamped to 0..MAX_RAGE by ModifyCharacteristic.
            this.ModifyCharacteristic(Trait.RAGE, value);
        }

        public void ZeroRage()
        {
            inner.traits[(int)Trait.RAGE] = 0;
        }

        public void UseRage(RageType rtype)
        {
            // HALF sets RAGE to MAX_RAGE / 2, which is 10 with a cap of 20, whatever the current
            // rage, so a lower rage is raised to it; KEEP_RAGE and unknown types leave rage alone.
            switch (rtype)
            {
                case RageType.FULL:
                    inner.traits[(int)Trait.RAGE] = 0;
                    break;
                case RageType.HALF:
                    inner.traits[(int)Trait.RAGE] = MAX_RAGE / 2;
                    break;
                case RageType.KEEP_RAGE:
                default:
                    //nothing
                    break;
            }
        }

        /// <summary>
        /// Both heal paths are plain ModifyHP calls and leave RAGE alone.
        /// </summary>
        public int HealRageIntact(int hp)
        {
            return this.ModifyHP(hp);
        }

        public int Heal(int hp)
        {
            return this.ModifyHP(hp);
        }

        public int AddMana(int mp)
        {
            // Goes through ModifyTrait so ValidateMP clamps MP to MAX_MP and the actual gain is
            // returned.
            return this.ModifyTrait(Trait.MP, mp);
        }

        public int AddManaRelative(int mpPercents)
        {
            // Integer percentage truncates toward zero: MAX_MP 45 at 10% gives 450 / 100 = 4.
            int mp = (this.GetTrait(Trait.MAX_MP) * mpPercents) / 100;
            return this.AddMana(mp);
        }

        public int HealRelative(int hpPercents)
        {
            // Same truncation: MAX_HP 95 at 50% heals 47.
            int hp = (this.GetTrait(Trait.MAX_HP) * hpPercents) / 100;
            return this.Heal(hp);
        }

        public void ClearTraitChanges()
        {
            // Drops entries of every source at once; flags held in Status are not touched here.
            traitPool.Clear();
        }

        public void AddTraitChange(Trait trait, StatsChangeType type, int value, int duration, StatsChangeSource source, System.Object obj)
        {
            // A zero absolute or relative change alters nothing, so it is not stored; a CHANGE_SET
            // of 0 is kept because it forces the trait to 0.
            if (value == 0 && type != StatsChangeType.CHANGE_SET)
            {
                return;
            }

            // Recalculation is deferred: only the status is flagged, and trait values stay as they
            // are until a Calculate method runs.
            this.status.SetRecalc(true);
            traitPool.Add(new TraitChangeStruct(trait, type, value, duration, source, obj));
        }

        public void RemoveTraitChangesFor(System.Object obj)
        {
            bool recalc = false;
            int count = traitPool.Count();
            TraitChangeStruct tmp;

            // Removes every entry whose owner is obj by reference equality, and flags
            // recalculation only when something was removed; the bound is read once before any
            // removal.
            for (int i = 0; i < count; i++)
            {
                if (traitPool.GetIfValid(i, out tmp))
                {
                    if (tmp.obj == obj)
                    {
                        recalc = true;
                        traitPool.RemoveAtIndex(i);
                    }
                }
            }

            if (recalc)
            {
                this.status.SetRecalc(true);
            }
        }

        public void RemoveTraitChangesForStatus(StateFlag flag)
        {
            bool recalc = false;
            int count = traitPool.Count();
            TraitChangeStruct tmp;

            for (int i = 0; i < count; i++)
            {
                if (traitPool.GetIfValid(i, out tmp))
                {
                    if (tmp.source == StatsChangeSource.SOURCE_STATUS)
                    {
                        // Only SOURCE_STATUS entries are examined, and their owner is unboxed to
                        // StateFlag, so every status entry must carry a StateFlag as its object or
                        // the cast throws.
                        StateFlag temp = (StateFlag)tmp.obj;
                        if (temp == flag)
                        {
                            recalc = true;
                            traitPool.RemoveAtIndex(i);
                        }
                    }
                }
            }

            if (recalc)
            {
                this.status.SetRecalc(true);
            }
        }

        public void RemoveTraitChangesForTraps(StateFlag flag)
        {
            bool recalc = false;
            int count = traitPool.Count();
            TraitChangeStruct tmp;

            for (int i = 0; i < count; i++)
            {
                if (traitPool.GetIfValid(i, out tmp))
                {
                    if (tmp.source == StatsChangeSource.SOURCE_TRAP)
                    {
                        // Same rule for SOURCE_TRAP entries, whose owner must also be a boxed
                        // StateFlag.
                        StateFlag temp = (StateFlag)tmp.obj;
                        if (temp == flag)
                        {
                            recalc = true;
                            traitPool.RemoveAtIndex(i);
                        }
                    }
                }
            }

            if (recalc)
            {
                this.status.SetRecalc(true);
            }
        }

        public void RemoveTraitChangesWithSource(StatsChangeSource scs)
        {
            bool recalc = false;
            int count = traitPool.Count();
            TraitChangeStruct tmp;

            // Drops every entry from one source, for example all passive-skill entries before
            // skills are reapplied.
            for (int i = 0; i < count; i++)
            {
                if (traitPool.GetIfValid(i, out tmp))
                {
                    if (tmp.source == scs)
                    {
                        recalc = true;
                        traitPool.RemoveAtIndex(i);
                    }
                }
            }

            if (recalc)
            {
                this.status.SetRecalc(true);
            }
        }

        public void UpdateTraitChanges()
        {
            bool recalc = false;
            int count = traitPool.Count();
            TraitChangeStruct tmp;

            for (int i = 0; i < count; i++)
            {
                if (traitPool.GetIfValid(i, out tmp))
                {
                    // Entries with negative turnsLeft are removed outright. Others count down
                    // unless they hold ETERNAL_CHANGE, and one that reaches 0 is removed in the
                    // same pass, so an entry read with turnsLeft 1 becomes 0 and goes. Any removal
                    // flags the status.
                    if(tmp.turnsLeft < 0)
                    {
                        traitPool.RemoveAtIndex(i);
                        recalc = true;
                    }
                    else 
                    {
                        if(tmp.turnsLeft != ETERNAL_CHANGE) {
                            tmp.turnsLeft--;
                        }
                        if(tmp.turnsLeft == 0) {
                            recalc = true;
                            traitPool.RemoveAtIndex(i);
                        }
                    }
                }
            }

            if (recalc)
            {
                this.status.SetRecalc(true);
            }
        }

        /// <summary>
        /// Seeds the accumulators from an array of at least Trait.ALL values. Because -1 marks no
        /// forced value, a CHANGE_SET of -1 is treated at commit time as no forced value at all.
        /// </summary>
        public void InitTraitsValues(int[] baseStats)
        {
            for (int i = 0; i < (int)Trait.ALL; i++)
            {
                this.calcTraitAbsolute[i] = baseStats[i];
                this.calcTraitRelative[i] = 0;
                this.calcTraitSet[i] = -1;  //-1 as flag - do not set value to whole trait
            }
        }

        public void CommitTraitsChanges()
        {
            for (int i = 0; i < (int)Trait.ALL; i++)
            {
                // A forced value wins outright over the sums. Otherwise the trait is absolute plus
                // absolute times percent over 100, truncated: base SPEED 20, an item +5 and a
                // freeze -30% give 25 + (25 * -30) / 100 = 25 - 7 = 18. HP and MP are checked
                // against whatever MAX_HP and MAX_MP hold at that point of the loop, which depends
                // on the order of the Trait values.
                if (this.calcTraitSet[i] != -1)
                {
                    inner.traits[i] = this.calcTraitSet[i];
                    this.Validate(i);
                }
                else
                {
                    if (this.calcTraitRelative[i] == 0)
                    {
                        //no relative change, just use absolute value
                        inner.traits[i] = this.calcTraitAbsolute[i];
                    }
                    else
                    {
                        //apply relative change
                        inner.traits[i] = this.calcTraitAbsolute[i] + (this.calcTraitAbsolute[i] * this.calcTraitRelative[i]) / 100;
                    }
                    this.Validate(i);
                }
            }
        }

        /// <summary>
        /// Same formula written into calcTrait and clamped by ValidateIntermediate, leaving the
        /// stored traits untouched.
        /// </summary>
        public void CommitTraitsChangesIntermediate()
        {
            for (int i = 0; i < (int) Trait.ALL; i++)
            {
                if (calcTraitSet[i] != -1)
                {
                    this.calcTrait[i] = calcTraitSet[i];
                    this.ValidateIntermediate(i);
                }
                else
                {
                    if (this.calcTraitRelative[i] == 0)
                    {
                        //no relative change, just use absolute value
                        this.calcTrait[i] = this.calcTraitAbsolute[i];
                    }
                    else
                    {
                        //apply relative change
                        this.calcTrait[i] = this.calcTraitAbsolute[i] + (this.calcTraitAbsolute[i] * this.calcTraitRelative[i]) / 100;
                    }
                    this.ValidateIntermediate(i);
                }
            }
        }

        /// <summary>
        /// Returns the scratch array itself, so the next intermediate commit overwrites what a
        /// caller holds.
        /// </summary>
        public int[] GetIntermediateTraits()
        {
            return this.calcTrait;
        }

        public void ApplyTraitChanges()
        {
            int count = traitPool.Count();
            TraitChangeStruct tmp;

            for (int i = 0; i < count; i++)
            {
                if (traitPool.GetIfValid(i, out tmp))
                {
                    // Folds every valid entry into the accumulators: absolute and relative values
                    // sum, and for CHANGE_SET the entry latest in pool order wins. Passive-skill
                    // entries mark their trait affected even when negative turnsLeft keeps them
                    // out of the sums.
                    if (tmp.source == StatsChangeSource.SOURCE_PASSIVE_SKILL)
                    {
                        this.SetAffected(tmp.trait);
                    }
                    if(tmp.turnsLeft >= 0)
                    {
                        switch (tmp.type)
                        {
                            case StatsChangeType.CHANGE_ABSOLUTE:
                                this.calcTraitAbsolute[(int)tmp.trait] += tmp.value;
                                break;
                            case StatsChangeType.CHANGE_RELATIVE:
                                this.calcTraitRelative[(int)tmp.trait] += tmp.value;
                                break;
                            case StatsChangeType.CHANGE_SET:
                                this.calcTraitSet[(int)tmp.trait] = tmp.value;
                                //We don't check additional traits
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds only passive-skill entries on top of accumulators that already hold other changes;
        /// running it after ApplyTraitChanges on the same seed would count passive entries twice.
        /// </summary>
        public void ApplyTraitChangesForPassiveSkills()
        {
            int count = traitPool.Count();
            TraitChangeStruct tmp;

            for (int i = 0; i < count; i++)
            {
                if (traitPool.GetIfValid(i, out tmp) && tmp.source == StatsChangeSource.SOURCE_PASSIVE_SKILL && tmp.turnsLeft >= 0)
                {
                    this.SetAffected(tmp.trait);
                    switch (tmp.type)
                    {
                        case StatsChangeType.CHANGE_ABSOLUTE:
                            this.calcTraitAbsolute[(int)tmp.trait] += tmp.value;
                            break;
                        case StatsChangeType.CHANGE_RELATIVE:
                            this.calcTraitRelative[(int)tmp.trait] += tmp.value;
                            break;
                        case StatsChangeType.CHANGE_SET:
                            this.calcTraitSet[(int)tmp.trait] = tmp.value;
                            //We don't check additional traits
                            break;
                    }
                }
            }
        }

        public void CalculateTraitsWithoutPassive(Monster monster)
        {
            // Removes passive-skill entries, commits an intermediate result from base stats and
            // the remaining entries, lets player skills add fresh passive entries, then runs the
            // full CalculateTraits so current HP, MP and RAGE survive.
            this.RemoveTraitChangesWithSource(StatsChangeSource.SOURCE_PASSIVE_SKILL);
            Stats baseStats = monster.GetBaseStats();
            this.CalculateTraitsIntermediate(baseStats);
            this.ApplySkillsIntermediate(monster);
            this.CalculateTraits(baseStats);
        }

        public void CalculateTraitsAfterEquipmentChange(EquipmentSetBonus equipBonus, EquipmentItem oldItem, EquipmentItem newItem, Monster monster)
        {
            // Drops the old item's entries by owner and every set-bonus entry, re-adds the given
            // bonus so passing null removes a bonus that no longer applies, adds the new item,
            // then recomputes through the skill path.
            if(oldItem != null)
            {
                this.RemoveTraitChangesFor(oldItem);
            }
            this.RemoveTraitChangesWithSource(StatsChangeSource.SOURCE_EQUIPMENT_SET);
            if(equipBonus != null)
            {
                this.ApplyBonus(equipBonus);
            }
            if(newItem != null)
            {
                this.ApplyItem(newItem, status);
            }
            this.CalculateTraitsAfterSkillChange(monster);
        }

        public void CalculateTraitsAfterSkillChange(Monster monster)
        {
            // Same steps as CalculateTraitsWithoutPassive.
            this.RemoveTraitChangesWithSource(StatsChangeSource.SOURCE_PASSIVE_SKILL);
            Stats baseStats = monster.GetBaseStats();
            this.CalculateTraitsIntermediate(baseStats);
            this.ApplySkillsIntermediate(monster);
            this.CalculateTraits(baseStats);
        }

        /**
         * Counts traits for a monster according to base stats and stat modifiers.
         */
        public void CalculateTraits(Stats baseStats)
        {
            // HP, MP and RAGE are saved because the commit rebuilds them from base stats; SetTrait
            // restores them with clamping, so HP 110 after MAX_HP falls from 120 to 100 comes back
            // as 100.
            int oldHp = this.GetTrait(Trait.HP);
            int oldMp = this.GetTrait(Trait.MP);
            int oldRage = this.GetTrait(Trait.RAGE);

            this.InitTraitsValues(baseStats.GetTraits());
            this.ApplyTraitChanges();
            this.CommitTraitsChanges();

            this.SetTrait(Trait.HP, oldHp);
            this.SetTrait(Trait.MP, oldMp);
            this.SetTrait(Trait.RAGE, oldRage);
        }

        public void CalculateTraitsIntermediate(Stats baseStats)
        {
            // Same seeding and folding as CalculateTraits, committed only to calcTrait; the array
            // overload seeds from any array of length Trait.ALL.
            this.InitTraitsValues(baseStats.GetTraits());
            this.ApplyTraitChanges();
            this.CommitTraitsChangesIntermediate();
        }

        public void CalculateTraitsIntermediate(int[] traits)
        {
            this.InitTraitsValues(traits);
            this.ApplyTraitChanges();
            this.CommitTraitsChangesIntermediate();
        }

        /**
         * Applies item effects and counts traits for monster
         */
        public void CalculateStats(Status status, Equipment equipment, Monster monster)
        {

            // The seed set here is replaced by base stats inside CalculateTraitsIntermediate.
            // Current HP, MP and RAGE are not saved first, so they come out as computed from base
            // stats and changes.
            this.InitTraitsValues(inner.traits);

            //No effect of skills or items
            this.ClearTraitChanges();

            //ITEM
            if (equipment != null)
            {
                this.ApplyItems(status, equipment);
                EquipmentSetBonus bonus = equipment.CheckEquipmentSetBonus();
                if(bonus != null)
                {
                    this.ApplyBonus(bonus);
                }
            }
            
            // The pool was just cleared, so this intermediate pass folds in only item and bonus
            // entries.
            this.CalculateTraitsIntermediate(monster.GetBaseStats());

            //SKILLS
            this.ApplySkillsIntermediate(monster);

            // Passive entries from the skills go on top of the accumulators left by the
            // intermediate pass, so base, item and bonus changes are not counted twice.
            this.ApplyTraitChangesForPassiveSkills();

            this.CommitTraitsChanges();
        }

        public void CalculateStatsAfterLoading(Status status, Equipment equipment, Monster monster)
        {
            // Unlike CalculateStats, the pool is not cleared, so entries already in it are applied
            // together with the item and bonus entries added here, and seeding uses the stored
            // traits instead of base stats. HP, MP and RAGE are restored with clamping at the end.
            int oldHp = this.GetTrait(Trait.HP);
            int oldMp = this.GetTrait(Trait.MP);
            int oldRage = this.GetTrait(Trait.RAGE);

            this.InitTraitsValues(inner.traits);

            //ITEM
            if (equipment != null)
            {
                this.ApplyItems(status, equipment);
                EquipmentSetBonus bonus = equipment.CheckEquipmentSetBonus();
                if(bonus != null)
                {
                    this.ApplyBonus(bonus);
                }
            }

            this.CalculateTraitsIntermediate(inner.traits);

            //SKILLS
            this.ApplySkillsIntermediate(monster);

            this.ApplyTraitChangesForPassiveSkills();

            this.CommitTraitsChanges();

            this.SetTrait(Trait.HP, oldHp);
            this.SetTrait(Trait.MP, oldMp);
            this.SetTrait(Trait.RAGE, oldRage);
        }

        /**
         * The same as above, but without skills.
         */
        public void CalculateBasicStats(Status status, Equipment equipment, Monster monster)
        {

            // Items only, with no set bonus and no skills; the seed is the stored traits, so item
            // changes stack on current values rather than base stats.
            this.InitTraitsValues(inner.traits);

            //No effect of skills or items
            this.ClearTraitChanges();

            //ITEM
            if (equipment != null)
            {
                this.ApplyItems(status, equipment);
            }
            this.ApplyTraitChanges();
            this.CommitTraitsChanges();
        }

        public void AddRandomVulnerability(StatsChangeSource source)
        {
            Trait randomVulnerability = Dice.RandomResistance();
            // Adds a permanent -1 to one random resistance, owned by the boxed Trait value and
            // tagged with the caller's source.
            this.AddTraitChange(randomVulnerability, StatsChangeType.CHANGE_ABSOLUTE, -1, ETERNAL_CHANGE, source, randomVulnerability);
        }

        public void Dump()
        {
            // Uses Get rather than GetIfValid, so every slot is logged with its validity, trait
            // and value, removed slots included.
            int count = traitPool.Count();
            TraitChangeStruct tmp;

            for (int i = 0; i < count; i++)
            {
                tmp = traitPool.Get(i);
                Logger.Log("{0}: {1} - {2} {3}", i, traitPool.IsValidAtIndex(i), tmp.trait, tmp.value);
            }
        }

        public void SetPoisoned(int turns, int value)
        {
            // Resistance 3 means immunity. Otherwise the duration is scaled by the factor
            // BattleLogics gives for the resistance level and truncated: with a factor of 0.5, 5
            // turns become 2. Poison is a status only, with no trait changes.
            int existClyentResist = this.GetTrait(Trait.RESISTANCE_POISON);
            if (existClyentResist == 3)
            {
                //Immune to Poison      
                return;
            }
            float oldChance = BattleLogics.GetResistanceValue(existClyentResist);

            int newTurns = (int)(turns * oldChance);

            this.status.AddStatusChange(StateFlag.POISONED, newTurns, value);
        }

        public void SetInvisible()
        {
            // Lasts ETERNAL_CHANGE until SetVisible removes the flag.
            this.status.AddStatusChange(StateFlag.INVISIBLE, ETERNAL_CHANGE, 1);
        }

        public void SetVisible()
        {
            this.status.RemoveStatusChange(StateFlag.INVISIBLE);
        }

        public void SetFrozen(int turns, int value)
        {
            // Zero turns does nothing, and resistance 3 is immunity.
            if(turns == 0) 
            {
                return;
            }
            
            int existClyentResist = this.GetTrait(Trait.RESISTANCE_FREEZE);
            if (existClyentResist == 3)
            {
                // Immune to Cold
                return;
            }

            if (this.status.IsFrozen())
            {
                //Remove old frost for independency
                this.RemoveTraitChangesForStatus(StateFlag.FROZEN);
            }

            float oldChance = BattleLogics.GetResistanceValue(existClyentResist);
            int newTurns = (int)(turns * oldChance);

            this.status.AddStatusChange(StateFlag.FROZEN, newTurns, value);
            // The slowdown is a percent SPEED change for the scaled duration, owned by the boxed
            // FROZEN flag under SOURCE_STATUS so RemoveTraitChangesForStatus(FROZEN) and Clear
            // find it; value 40 means -40% speed.
            this.AddTraitChange(Trait.SPEED, StatsChangeType.CHANGE_RELATIVE, -value, newTurns, StatsChangeSource.SOURCE_STATUS, StateFlag.FROZEN);

        }

        public void SetFired(int turns, int value)
        {
            // Burning skips resistance checks and adds no trait changes.
            this.status.AddStatusChange(StateFlag.FIRED, turns, value);
        }

        public void SetStunned(int turns, int value)
        {
            // Uses RESISTANCE_STUN, which Validate floors at 0 without the upper cap of 3 the
            // other resistances get.
            int existClyentResist = this.GetTrait(Trait.RESISTANCE_STUN);
            if (existClyentResist == 3)
            {
                // Immune to Stun
                return;
            }
            float oldChance = BattleLogics.GetResistanceValue(existClyentResist);
            int newTurns = (int)(turns * oldChance);

            this.status.AddStatusChange(StateFlag.STUNNED, newTurns, value);
            // Being stunned also halves current rage with integer division: 15 becomes 7.
            this.SetTrait(Trait.RAGE, this.GetTrait(Trait.RAGE) / 2);

        }

        public void SetBerserk(bool setBerserk)
        {
            // Adds the flag with value 1 to set it or 0 to unset it, rather than removing it.
            this.status.AddStatusChange(StateFlag.BERSERK, 0, setBerserk ? 1 : 0);
        }

        public void SetMindControl(int turns)
        {
            if (this.status.IsMindControlled())
            {
                //Remove old control for independency
                this.RemoveTraitChangesForStatus(StateFlag.MIND_CONTROL);
            }
            this.status.AddStatusChange(StateFlag.MIND_CONTROL, turns, 1);
        }

        /// <summary>
        /// Calls SetMindControl with a very large turn count.
        /// </summary>
        [Obsolete("unused anymore")]
        public void SetMindControlForever()
        {
            this.SetMindControl(1000000);
        }

        /// <summary>
        /// Same scaling as the status setters, returned instead of applied; 0 for zero turns or
        /// immunity.
        /// </summary>
        public int ModifyDurationByResistance(Trait checkResistance, int turns)
        {
            if (turns == 0)
            {
                return 0;
            }

            int resist = this.GetTrait(checkResistance);
            if (resist == 3)
            {
                return 0;
            }
            float oldChance = BattleLogics.GetResistanceValue(resist);
            int newTurns = (int)(turns * oldChance);

            return newTurns;
        }

        public void SetWeakness(int turns)
        {
            if (turns == 0)
            {
                return;
            }

            // Charm resistance governs every mental effect below: weakness, shackles, horror and
            // madness.
            int existClyentResist = this.GetTrait(Trait.RESISTANCE_CHARM);
            if (existClyentResist == 3)
            {
                //Immune to Charm mental      
                return;
            }

            if (this.status.IsWeak())
            {
                //Remove old weakness for independency
                this.RemoveTraitChangesForStatus(StateFlag.WEAKNESS);
            }

            float oldChance = BattleLogics.GetResistanceValue(existClyentResist);
            int newTurns = (int)(turns * oldChance);

            // Weakness costs 30% of SPEED and POWER for the scaled duration; with no other percent
            // change, SPEED 20 commits as 20 + (20 * -30) / 100 = 14.
            this.status.AddStatusChange(StateFlag.WEAKNESS, newTurns, 1);
            this.AddTraitChange(Trait.SPEED, StatsChangeType.CHANGE_RELATIVE, -30, newTurns, StatsChangeSource.SOURCE_STATUS, StateFlag.WEAKNESS);
            this.AddTraitChange(Trait.POWER, StatsChangeType.CHANGE_RELATIVE, -30, newTurns, StatsChangeSource.SOURCE_STATUS, StateFlag.WEAKNESS);

        }

        /// <summary>
        /// Status only; the overload below also removes evasion and skips zero scaled durations.
        /// </summary>
        public void SetShackled(int turns)
        {
            if (turns == 0)
            {
                return;
            }

            int existClyentResist = this.GetTrait(Trait.RESISTANCE_CHARM);
            if (existClyentResist == 3)
            {
                //Immune to Charm mental      
                return;
            }

            float oldChance = BattleLogics.GetResistanceValue(existClyentResist);
            int newTurns = (int)(turns * oldChance);

            this.status.AddStatusChange(StateFlag.SHACKLED, newTurns, 1);
        }

        public void SetShackled(int turns, StatsChangeSource source, System.Object source_obj)
        {
            if (turns == 0)
            {
                return;
            }

            int existClyentResist = this.GetTrait(Trait.RESISTANCE_CHARM);
            if (existClyentResist == 3)
            {
                //Immune to Charm mental      
                return;
            }

            float oldChance = BattleLogics.GetResistanceValue(existClyentResist);
            int newTurns = (int)(turns * oldChance);
            // A scaled duration of 0 adds nothing here.
            if (newTurns == 0)
            {
                return;
            }

            this.status.AddStatusChange(StateFlag.SHACKLED, newTurns, 1);
            // -100% EVASION commits as absolute + absolute * -100 / 100 = 0 when no other percent
            // change applies; owned by the caller's source and object so the caller can remove it.
            this.AddTraitChange(Trait.EVASION, StatsChangeType.CHANGE_RELATIVE, -100, newTurns, source, source_obj);
        }

        public void SetBighead()
        {
            this.status.AddStatusChange(StateFlag.BIGHEAD, ETERNAL_CHANGE, 1);
        }

        /// <summary>
        /// Horror and madness follow the shackle rule: charm resistance, scaled duration, status
        /// flag only.
        /// </summary>
        public void SetHorror(int turns)
        {
            if (turns == 0)
            {
                return;
            }

            int existClyentResist = this.GetTrait(Trait.RESISTANCE_CHARM);
            if (existClyentResist == 3)
            {
                //Immune to Charm mental      
                return;
            }

            float oldChance = BattleLogics.GetResistanceValue(existClyentResist);
            int newTurns = (int)(turns * oldChance);

            this.status.AddStatusChange(StateFlag.HORROR, newTurns, 1);
        }

        public void SetMadness(int turns)
        {
            if (turns == 0)
            {
                return;
            }

            int existClyentResist = this.GetTrait(Trait.RESISTANCE_CHARM);
            if (existClyentResist == 3)
            {
                //Immune to Charm mental      
                return;
            }

            float oldChance = BattleLogics.GetResistanceValue(existClyentResist);
            int newTurns = (int)(turns * oldChance);

            this.status.AddStatusChange(StateFlag.MADNESS, newTurns, 1);
        }


        public void ClearBad()
        {
            // Drops the entries behind freeze and weakness and every SOURCE_SKILL entry before
            // Status.ClearBad clears its flags, so those speed and power penalties go along with
            // the flags.
            this.RemoveTraitChangesForStatus(StateFlag.FROZEN);
            this.RemoveTraitChangesForStatus(StateFlag.WEAKNESS);
            this.RemoveTraitChangesWithSource(StatsChangeSource.SOURCE_SKILL);
            this.status.ClearBad();
        }

        public void ClearBadAll()
        {
            // Same trait cleanup as ClearBad, then the wider Status.ClearBadAll.
            this.RemoveTraitChangesForStatus(StateFlag.FROZEN);
            this.RemoveTraitChangesForStatus(StateFlag.WEAKNESS);
            this.RemoveTraitChangesWithSource(StatsChangeSource.SOURCE_SKILL);
            this.status.ClearBadAll();
        }

        [Obsolete("Seems unsued")]
        public void ClearCurse()
        {
            // Removes only weakness entries before Status clears curses.
            this.RemoveTraitChangesForStatus(StateFlag.WEAKNESS);
            this.status.ClearCurse();
        }

        public void Clear()
        {
            // Drops every SOURCE_STATUS entry, which covers freeze and weakness, then clears the
            // status.
            this.RemoveTraitChangesWithSource(StatsChangeSource.SOURCE_STATUS);
            this.status.Clear();
        }

    }
}
