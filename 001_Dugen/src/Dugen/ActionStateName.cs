/*
 * Maps the action names "idle", "move", "skill1" and "skill2" to MonsterActionState values through
 * a fixed table of name/state pairs. GetMonsterActionState scans that table in order and returns
 * ACTION_ALL when no name matches.
 */
using Dugen.Items;

namespace Dugen
{
public struct ActionStateName {
	public string name;
	public MonsterActionState state;
	public ActionStateName(MonsterActionState state, string name)
	{
		this.state = state;
		this.name = name;
	}
	public static ActionStateName idle = new ActionStateName(MonsterActionState.ACTION_IDLE, "idle");
	public static ActionStateName move = new ActionStateName(MonsterActionState.ACTION_MOVE, "move");
	public static ActionStateName skill1 = new ActionStateName(MonsterActionState.ACTION_SKILL1, "skill1");
	public static ActionStateName skill2 = new ActionStateName(MonsterActionState.ACTION_SKILL2, "skill2");
	/// <summary>
	/// Must stay below the four fields: static initializers run in textual order, so moving it
	/// above them would fill the array with default structs whose names are null.
	/// </summary>
	public static ActionStateName[] actionNames = {
		idle,
		move,
		skill1,
		skill2
	};
	public static MonsterActionState GetMonsterActionState(string str)
	{
		for (int i = 0; i < actionNames.Length; i++)
		{
			// String == is ordinal and case-sensitive, so "Idle" falls through to ACTION_ALL.
			if (actionNames[i].name == str)
				return actionNames[i].state;
		}
		return MonsterActionState.ACTION_ALL;
	}
};
};
