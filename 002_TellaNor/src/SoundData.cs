/*
 * Two plain data holders. SoundData pairs a SoundEffectInstance with the atFinish string, and
 * SoundFxData pairs a sound name with a preload flag. Because SoundData is a struct, Set changes
 * only the copy it is called on.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace TellaNor
{
  public struct SoundData
  {
    public SoundEffectInstance instance;
    public String atFinish;
    public SoundData( SoundEffectInstance instance, string atFinish )
    {
      this.instance = instance;
      this.atFinish = atFinish;
    }
    public void Set( SoundEffectInstance instance, string atFinish )
    {
      this.instance = instance;
      this.atFinish = atFinish;
    }
  }
  public class SoundFxData
  {
    public string name;
    public bool preload;
    public SoundFxData( string name, bool preload )
    {
      this.name = name;
      this.preload = preload;
    }
  }
}
