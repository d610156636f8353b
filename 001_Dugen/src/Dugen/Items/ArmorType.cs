namespace Dugen.Items
{
	public enum ArmorType
	{
		CLOTH,		//ткань
		LIGHT,		//легкий
		HEAVY,		//тяжелый
		NONE,		//без брони
	};
}
