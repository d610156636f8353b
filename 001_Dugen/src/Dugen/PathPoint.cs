/*
 * Holds one path step: its tile coordinates and a direction.
 */
namespace Dugen
{
    public class PathPoint
    {
        public int x, y;
        public Direction dir;
    }
}
