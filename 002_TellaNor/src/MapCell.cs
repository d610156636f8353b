/*
 * Pairs two rectangles, from and to, with a color for one map cell.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace TellaNor
{
public struct MapCell
{
	public Rectangle from,to;
	public Color color;

	public MapCell(Rectangle from,Rectangle to,Color color)
	{
		this.from=from;this.to=to;this.color=color;
	}
}
}
