/*
 * Holds a skill's name, texture wrapper and source rectangle; SkillInfoScene draws its image from
 * these.
 */
using System;
using Microsoft.Xna.Framework;
using Dugen;

namespace TellaNor
{
	public class SkillGraphics
	{
		public Texture2DWrapper textureWrapper;
		public Rectangle src;
		public String name;

		public SkillGraphics()
		{

		}
	}
}
