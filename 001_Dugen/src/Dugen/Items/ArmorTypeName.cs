/*
 * Maps armor types to their text names and back by linear search over armorTypeNames. An unknown
 * name gives ArmorType.NONE and an unknown type gives null.
 */
namespace Dugen.Items {
public struct ArmorTypeName
{
    public ArmorType type;
    public string name;

    public ArmorTypeName(ArmorType type, string name)
    {
	this.type = type;
	this.name = name;
    }

    static public ArmorType GetArmorType(string str)
    {
	int len = armorTypeNames.Length;

	for(int i = 0; i < len; i++){
	    if(armorTypeNames[i].name == str)
		return armorTypeNames[i].type;
	}

	return ArmorType.NONE;
    }

    static public string GetArmorTypeName(ArmorType type)
    {
	int len = armorTypeNames.Length;

	for(int i = 0; i < len; i++){
	    if(armorTypeNames[i].type == type)
		return armorTypeNames[i].name;
	}

	return null;
    }

    /// <summary>
    /// These must stay above armorTypeNames. Static initialisers run in text order, and the array
    /// copies these struct values when it is built.
    /// </summary>
    static public ArmorTypeName cloth = new ArmorTypeName(ArmorType.CLOTH, "cloth");
    static public ArmorTypeName light = new ArmorTypeName(ArmorType.LIGHT, "light");
    static public ArmorTypeName heavy = new ArmorTypeName(ArmorType.HEAVY, "heavy");

    static public ArmorTypeName[] armorTypeNames = new ArmorTypeName[]{cloth, 
		light, heavy};
}
}
