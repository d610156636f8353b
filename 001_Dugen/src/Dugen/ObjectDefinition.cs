/*
 * Describes one decoration object: its name, size, light and flags. Width and height are
 * classified into a DecorationObjectType, and weighted variant names are kept, to be drawn at
 * random once Build has run.
 */
namespace Dugen
{
	public class ObjectDefinition
	{
		private int width;
		private int height;
		private float light;
		private string name;
		private int flags;
		private DecorationObjectType objType = DecorationObjectType.ALL;
		private DropTable<string> variants = new DropTable<string>();

		public ObjectDefinition(string name, int width, int height, float light)
		{
			this.width = width;
			this.height = height;
			this.name = name;
			this.light = light;

			// Only the sizes 1x1, 1x2, 2x1 and 2x2 are classified. Every other size keeps
			// DecorationObjectType.ALL.
			if (width == 1)
			{
				if (height == 1)
				{
					objType = DecorationObjectType.DECOR_1x1;
				}
				else if (height == 2)
				{
					objType = DecorationObjectType.DECOR_1x2;
				}
			}
			else if (width == 2)
			{
				if (height == 2)
				{
					objType = DecorationObjectType.DECOR_2x2;
				}
				else if (height == 1)
				{
					objType = DecorationObjectType.DECOR_2x1;
				}
			}
		}

		public void AddVariant(string variantName, int dropValue)
		{
			// Add all variants before calling Build, because GetRandomVariant draws from the built
			// table.
			variants.Add(variantName, dropValue);
		}

		public void Build()
		{
			variants.Build();
		}

		public bool Empty()
		{
			return variants.Empty();
		}

		public string GetRandomVariant()
		{
			return variants.Get();
		}

		public string GetName()
		{
			return name;
		}

		public DecorationObjectType GetDecorationType()
		{
			return objType;
		}

		public float GetLight()
		{
			return light;
		}

		public int GetFlags()
		{
			return flags;
		}

		public void SetFlags(int newFlags)
		{
			// Replaces the flags instead of combining them with the old ones.
			flags = newFlags;
		}
	}
}
