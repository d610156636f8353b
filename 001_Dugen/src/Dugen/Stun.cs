/*
 * Holds STUN, a constant of zero, in a static class.
 */
namespace Dugen
{
	public static class Stun
	{
		public const int STUN = 0;
	}
}
