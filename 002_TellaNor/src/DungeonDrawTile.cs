using System.IO;
using Dugen;

namespace TellaNor
{
	// drawing layer of one map cell; light is rebuilt by MapDrawer.UpdateStaticLightMap and not saved
	public struct DungeonDrawTile
	{
		public int drawType;
		public int decorLayer;
		public DungeonSpriteDecorType spriteLayer;
		public float light;

		public void Save(BinaryWriter writer)
		{
			writer.Write(drawType);
			writer.Write(decorLayer);
			writer.Write((int)spriteLayer);
		}

		public static DungeonDrawTile Load(BinaryReader reader)
		{
			DungeonDrawTile tile = new DungeonDrawTile();
			tile.drawType = reader.ReadInt32();
			tile.decorLayer = reader.ReadInt32();
			tile.spriteLayer = (DungeonSpriteDecorType)reader.ReadInt32();
			return tile;
		}
	}
}
