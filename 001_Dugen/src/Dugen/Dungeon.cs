namespace Dugen
{
	public enum LastAction
	{
		IDLE,
		MOVE,
		ATTACK,
		SKILL,
		OPEN_DOOR,
		TAKE_ITEM,
		ACTIVATED_TRAP,
		CHANGED_WEAPONS,
		ALL = CHANGED_WEAPONS
	}

	public enum MonsterActionState
	{
		ACTION_IDLE,
		ACTION_MOVE,
		ACTION_SKILL1,
		ACTION_SKILL2,
		ACTION_ALL
	}

	public enum MonsterActionType
	{
		MONSTER_ACTION_NONE,
		MONSTER_MOVE,
		MONSTER_SKILL,
		MONSTER_OPEN_DOOR
	}

	public struct MonsterAction
	{
		public LastAction action;
		public Direction dir;
		public Skill skill;
		public Monster target;
		public Door door;
	}
}
