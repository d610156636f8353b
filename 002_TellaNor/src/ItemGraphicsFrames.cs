using Dugen;

namespace TellaNor
{
	// frame of a worn item for each direction the wearer looks to
	public class ItemGraphicsFrames
	{
		public ItemFrame[] frames;

		public void Init()
		{
			frames = new ItemFrame[4];
		}

		public void SetSpriteFrame(Direction dir, ItemFrame frame)
		{
			frames[(int)dir] = frame;
		}
	}
}
