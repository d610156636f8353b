/*
 * Returns a new SpriteBatch on every call, for the device that Init must have set first.
 */
using Microsoft.Xna.Framework.Graphics;
using Dugen;

namespace TellaNor
{
	public class SpriteBatchFactory
	{
		private static GraphicsDevice device;
		
		public static void Init(GraphicsDevice deviceToSet)
		{
			device = deviceToSet;
		}
		
		public static SpriteBatch GetSpriteBatch()
		{
			return new SpriteBatch(device);
		}
	}
}
