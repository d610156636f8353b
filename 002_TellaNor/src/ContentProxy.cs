/*
 * Static cache of game assets keyed by asset name, on top of an XNA ContentManager that Init must
 * set before any load. Scenes declare what they need through RequireAsset. LoadRequiredAssets
 * loads each declared asset not yet cached, and UnloadObsoleteAssets drops cached entries no
 * longer declared unless they are permanent. Each Get method returns the cached wrapper for a
 * name, or loads the asset, wraps it, and records the name in both the dictionary and an indexed
 * pool. Invalidate marks wrappers stale so their getters reload on next use.
 */
using System;
using System.Collections.Generic;
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace TellaNor
{
	public class ContentProxy
	{
		static ContentManager manager = null;
		/// <summary>
		/// Holds the names the current scenes asked for; the value only chooses which Get method
		/// loads the asset.
		/// </summary>
		static Dictionary<string, AssetType> requiredAssets = new Dictionary<string, AssetType>();
		/// <summary>
		/// Holds one wrapper per name, so a name already cached as another asset type makes the
		/// typed getters return null.
		/// </summary>
		static Dictionary<string, ContentWrapper> loadedAssets = new Dictionary<string, ContentWrapper>(1024);
		/// <summary>
		/// Mirrors loadedAssets' keys so UnloadObsoleteAssets can walk them by index while removing
		/// entries; removing from a Dictionary inside a foreach over it throws.
		/// </summary>
		static ObjectPool<string> loadedAssetsPool = new ObjectPool<string>(512);
		
		public static void ClearRequiredAssets()
		{
			requiredAssets.Clear();
		}
		
		public static void Destroy()
		{
			Invalidate();
		}
		
		public static void RequireAsset(string str, AssetType type)
		{
			// Repeat requests are ignored, so the first type given for a name wins.
			if(requiredAssets.ContainsKey(str)) {
				return;
			}
			
			requiredAssets.Add(str, type);
		}
		
		public static void UnloadObsoleteAssets()
		{
			// Count is read once, and GetIfValid skips slots holding no name, so the walk covers
			// pool slots rather than only live names.
			int count = loadedAssetsPool.Count();
			string key;
			
			for(int i = 0; i < count; i++) {
				if(!loadedAssetsPool.GetIfValid(i, out key))
					continue;
				
				if(requiredAssets.ContainsKey(key)) {
					continue;
				}
				
				ContentWrapper wrapper = null;
				
				if(loadedAssets.TryGetValue(key, out wrapper)) {
					// Permanent assets stay cached even when no scene requires them.
					if(wrapper.IsPermanent()) {
						continue;
					}
					
					loadedAssets.Remove(key);
					loadedAssetsPool.RemoveAtIndex(i);
				}
			}
		}
		
		public static void Invalidate()
		{
			Logger.Log("Invalidating loaded asssets");
			// This only marks wrappers. The particle and song wrappers override Invalidate to do
			// nothing, so they keep their objects.
			foreach(ContentWrapper wrapper in loadedAssets.Values) {
				wrapper.Invalidate();
			}
		}
		
		public static void LoadRequiredAssets()
		{
			Logger.Log("assets: {0}", requiredAssets.Count);
			
			// Assets already cached are skipped, and new ones are loaded as non-permanent.
			foreach(KeyValuePair<string,AssetType> kv in requiredAssets) {
				if(loadedAssets.ContainsKey(kv.Key)) {
					continue;
				}
				
				switch(kv.Value) {
					case AssetType.ASSET_TEXTURE2D:
						GetTexture2D(kv.Key, false);
						
						break;
						
					case AssetType.ASSET_SPRITEFONT:
						GetFont(kv.Key, false);
						
						break;
						
					case AssetType.ASSET_SOUNDEFFECT:
						GetSoundEffect(kv.Key, false);
						
						break;
						
					case AssetType.ASSET_PARTICLE_SYSTEM:
						GetParticleSettings(kv.Key, false);
						
						break;
						
					case AssetType.ASSET_BGM:
						GetSong(kv.Key, false);
						
						break;
						
				}
			}
		}
		
		public static void Init(ContentManager managerToSet)
		{
			manager = managerToSet;
		}
		
		/// <summary>
		/// A ContentLoadException is logged and returns default(T), which is null for the reference
		/// types loaded here; other exceptions still propagate.
		/// </summary>
		public static T Load<T>(string name)
		{			
			try {
				return manager.Load<T>(name);
			}
			catch(ContentLoadException ex) {
				Logger.Log("Failed to load asset " + name + "; " + ex.Message);
				
				return default(T);
			}
		}
		
		/// <summary>
		/// This uncached overload is what SpriteFontWrapper uses to reload a font. It builds the
		/// same path as the cached overload but touches neither dictionary.
		/// </summary>
		public static SpriteFont GetFont(string name)
		{			
			SpriteFont xFont = null;
			// Fonts sit under gui/fonts plus DrawingSettings.guiSubDir; if guiSubDir were "hd/",
			// BaseFont would load from "gui/fonts/hd/BaseFont".
			string path = "gui/fonts/" + DrawingSettings.guiSubDir + name;
			
			try {
				xFont = manager.Load<SpriteFont>(path);
			}
			catch(ContentLoadException cex) {
				Logger.Log("Failed to load asset {0} ({1}); {2}", name, path, cex.Message);
				
				return null;
			}
			
			return xFont;
		}
		
		public static SpriteFontWrapper GetFont(string name, bool permanent)
		{
			ContentWrapper wrapper;			
			
			// The cache key is the bare name, not the path, so a name maps to one font whatever
			// guiSubDir is at lookup time.
			if(loadedAssets.TryGetValue(name, out wrapper)) {
				if(wrapper.GetAssetType() != AssetType.ASSET_SPRITEFONT)
					return null;
				
				return (SpriteFontWrapper)wrapper;
			} else {
				SpriteFont sprite;
				string path = "gui/fonts/" + DrawingSettings.guiSubDir + name;
				
				sprite = Load<SpriteFont>(path);
				
				// Failed loads are not cached, so every later call tries the load again.
				if(sprite == null)
					return null;
				
				SpriteFontWrapper wrap = new SpriteFontWrapper(name, sprite);
				loadedAssets.Add(name, wrap);
				loadedAssetsPool.Add(name);
				
				// The permanent flag is applied only on first load; a later call with true for a
				// cached name leaves the flag unchanged.
				if(permanent)
					wrap.SetPermanent();
				
				return wrap;
			}
		}
		
		public static SpriteFontWrapper GetBaseFont()
		{
			// BaseFont becomes permanent only if this call is the first to load it; if
			// LoadRequiredAssets loaded it first, it stays non-permanent.
			return GetFont("BaseFont", true);
		}
		
		public static Texture2DWrapper GetTexture2D(string name, bool permanent)
		{
			ContentWrapper wrapper;			
			
			if(loadedAssets.TryGetValue(name, out wrapper)) {
				if(wrapper.GetAssetType() != AssetType.ASSET_TEXTURE2D)
					return null;
				
				return (Texture2DWrapper)wrapper;
			} else {
				Texture2D texture;
				
				// Textures load by their bare name, unlike fonts, which get the gui/fonts prefix.
				texture = Load<Texture2D>(name);
				
				if(texture == null)
					return null;
				
				Texture2DWrapper wrap = new Texture2DWrapper(name, texture);
				loadedAssets.Add(name, wrap);
				loadedAssetsPool.Add(name);
				
				if(permanent)
					wrap.SetPermanent();
				
				return wrap;
			}
		}
		
		public static SoundEffectWrapper GetSoundEffect(string name, bool permanent)
		{
			ContentWrapper wrapper;			
			
			if(loadedAssets.TryGetValue(name, out wrapper)) {
				if(wrapper.GetAssetType() != AssetType.ASSET_SOUNDEFFECT)
					return null;
				
				return (SoundEffectWrapper)wrapper;
			} else {
				SoundEffect snd;
				
				snd = Load<SoundEffect>(name);
				
				if(snd == null)
					return null;
				
				SoundEffectWrapper wrap = new SoundEffectWrapper(name, snd);
				loadedAssets.Add(name, wrap);
				loadedAssetsPool.Add(name);
				
				if(permanent)
					wrap.SetPermanent();
				
				return wrap;
			}
		}
		
		public static SongWrapper GetSong(string name, bool permanent)
		{
			ContentWrapper wrapper;
			
			if(loadedAssets.TryGetValue(name, out wrapper)) {
				if(wrapper.GetAssetType() != AssetType.ASSET_BGM)
					return null;
				
				return (SongWrapper)wrapper;
			} else {
				Song song;
				
				song = Load<Song>(name);
				
				if(song == null)
					return null;
				
				SongWrapper wrap = new SongWrapper(name, song);
				loadedAssets.Add(name, wrap);
				loadedAssetsPool.Add(name);
				
				if(permanent) {
					wrap.SetPermanent();
				}
				
				return wrap;
			}
		}
		
		public static ParticleSystemSettingsWrapper GetParticleSettings(string name, bool permanent)
		{
			ContentWrapper wrapper;
			
			if(loadedAssets.TryGetValue(name, out wrapper)) {
				if(wrapper.GetAssetType() != AssetType.ASSET_PARTICLE_SYSTEM)
					return null;
				
				return (ParticleSystemSettingsWrapper)wrapper;
			} else {
				ParticleSystemSettings psset;
				
				psset = Load<ParticleSystemSettings>(name);
				
				if(psset == null)
					return null;
				
				ParticleSystemSettingsWrapper wrap = new ParticleSystemSettingsWrapper(name, psset);
				loadedAssets.Add(name, wrap);
				loadedAssetsPool.Add(name);
				
				if(permanent)
					wrap.SetPermanent();
				
				return wrap;
			}
		}
	}
}
