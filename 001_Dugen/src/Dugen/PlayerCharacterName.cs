/*
 * Maps the lowercase character names "strong", "wise", "sly" and "generous" to PlayerCharacter
 * values through a fixed table. GetCharacter does a linear, case-sensitive search of that table.
 */
using Dugen.Items;

namespace Dugen
{
public struct PlayerCharacterName {
	public PlayerCharacter characterType;
	public string name;
	public PlayerCharacterName(PlayerCharacter pChar, string name)
	{
		this.characterType = pChar;
		this.name = name;
	}
	public static PlayerCharacterName strong = new PlayerCharacterName(PlayerCharacter.CHARACTER_STRONG, "strong");
	public static PlayerCharacterName wise = new PlayerCharacterName(PlayerCharacter.CHARACTER_WISE, "wise");
	public static PlayerCharacterName sly = new PlayerCharacterName(PlayerCharacter.CHARACTER_SLY, "sly");
	public static PlayerCharacterName generous = new PlayerCharacterName(PlayerCharacter.CHARACTER_GENEROUS, "generous");
	/// <summary>
	/// Must stay below the four fields, because static initializers run in textual order.
	/// </summary>
	public static PlayerCharacterName[] charNames = {
		strong,
		wise,
		sly,
		generous
	};
	public static PlayerCharacter GetCharacter(string str)
	{
		for (int i = 0; i < charNames.Length; i++)
		{
			if (charNames[i].name == str)
				return charNames[i].characterType;
		}
		// Unknown names default to CHARACTER_STRONG, so unrecognised text cannot be told apart
		// from "strong".
		return PlayerCharacter.CHARACTER_STRONG;
	}
};
};
