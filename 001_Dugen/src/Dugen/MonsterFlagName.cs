/*
 * Maps monster flag names in text to MonsterFlag values through a fixed table of name and flag
 * pairs.
 */
namespace Dugen
{
	public struct MonsterFlagName
	{
		public MonsterFlag type;
		public string name;

		public MonsterFlagName(MonsterFlag pClass, string name)
		{
			type = pClass;
			this.name = name;
		}

		/// <summary>
		/// Scans typeNames in order and returns the first exact match; an unknown or null string
		/// yields MONSTER_NORMAL, the same result as "normal".
		/// </summary>
		public static MonsterFlag GetMonsterFlag(string str)
		{
			for (int i = 0; i < typeNames.Length; i++)
			{
				if (typeNames[i].name == str)
				{
					return typeNames[i].type;
				}
			}
			return MonsterFlag.MONSTER_NORMAL;
		}

		public static MonsterFlagName undead = new MonsterFlagName(MonsterFlag.MONSTER_UNDEAD, "undead");
		public static MonsterFlagName boss = new MonsterFlagName(MonsterFlag.MONSTER_BOSS, "boss");
		public static MonsterFlagName ressurected = new MonsterFlagName(MonsterFlag.MONSTER_CANNOT_RESSURECT, "ressurected");
		public static MonsterFlagName normal = new MonsterFlagName(MonsterFlag.MONSTER_NORMAL, "normal");
		public static MonsterFlagName noskill = new MonsterFlagName(MonsterFlag.MONSTER_NOSKILL, "noskill");
		public static MonsterFlagName see_invisible = new MonsterFlagName(MonsterFlag.MONSTER_SEE_INVISIBLE, "see_invisible");
		public static MonsterFlagName invisible = new MonsterFlagName(MonsterFlag.MONSTER_INVISIBLE, "invisible");
		public static MonsterFlagName alternative_path = new MonsterFlagName(MonsterFlag.MONSTER_ALTERNATIVE_PATH, "alternative_path");
		public static MonsterFlagName miniboss = new MonsterFlagName(MonsterFlag.MONSTER_MINIBOSS, "miniboss");
		public static MonsterFlagName normal_only = new MonsterFlagName(MonsterFlag.MONSTER_NORMAL_ONLY, "normal_only");
		public static MonsterFlagName nyash = new MonsterFlagName(MonsterFlag.MONSTER_NYASH, "nyash");
		public static MonsterFlagName stay = new MonsterFlagName(MonsterFlag.MONSTER_STAY, "stay");
		public static MonsterFlagName dead = new MonsterFlagName(MonsterFlag.MONSTER_IS_DEAD, "dead");

		/// <summary>
		/// Must come after the entries it lists, since static fields are initialized in text order.
		/// Its order differs from the declaration order, which does not affect lookups because
		/// every name is distinct.
		/// </summary>
		public static MonsterFlagName[] typeNames = new MonsterFlagName[] {undead, boss,
			ressurected, normal, noskill, see_invisible, alternative_path, invisible,
			miniboss, normal_only, nyash, stay, dead};
	}
} // namespace Dugen
