/*
 * Base for the cached asset wrappers, holding the loaded object, its asset type, and the valid and
 * permanent flags. Subclasses set assetName and reload obj in their getters while valid is false.
 * ContentProxy reads the permanent flag when it unloads assets.
 */
using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace TellaNor
{
	public class ContentWrapper
	{
		protected string assetName;
		protected AssetType assetType;
		protected object obj;
		protected bool valid;
		private bool permanent;

		public ContentWrapper(AssetType assetType, object obj)
		{
			this.assetType = assetType;
			this.obj = obj;

			valid = true;
		}

		public virtual void Invalidate()
		{
			valid = false;
		}

		public bool IsValid()
		{
			return valid;
		}

		public void SetPermanent()
		{
			permanent = true;
		}

		public bool IsPermanent()
		{
			return permanent;
		}

		public object GetWrappedObject()
		{
			return obj;
		}

		public AssetType GetAssetType()
		{
			return assetType;
		}
	}
}
