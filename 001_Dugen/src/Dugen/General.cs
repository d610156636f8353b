/*
 * Shared enumerations for directions, sides, rage, attack effects and achievements.
 */
namespace Dugen
{
	/// <summary>
	/// The order matters: Dungeon casts 0..3 to a direction and flips a direction with ^1, which
	/// pairs NORTH (0) with SOUTH (1) and WEST (2) with EAST (3).
	/// </summary>
	public enum Direction
	{
		NORTH,
		SOUTH,
		WEST,
		EAST,
		NONE
	}

	public enum Alignment
	{
		PLAYER,
		NEUTRAL,
		ENEMY
	}
	
	public enum RageType
	{
		NONE,
		HALF,
		FULL,
		KEEP_RAGE
	}

	public enum AttackEffectType
	{
		POISON,
		FREEZE,
		FIRE,
		LIGHTNING,
		CHARM,
		PHYSICAL,
		ALL
	}
	
	public enum Achievement
	{
		MinotaurDefeat,
		HydraDefeat,
	}
}
