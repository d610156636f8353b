/*
 * Forwards the three ad callbacks to C# events, so callers subscribe instead of subclassing the
 * listener; a callback with no subscribers does nothing.
 */
using Android.Gms.Ads;

namespace TellaNor
{
	// turns the ad callbacks into events
	public class CitadelAdListener : AdListener
	{
		public delegate void AdLoadedEvent();
		public delegate void AdClosedEvent();
		public delegate void AdFailedEvent();

		public event AdLoadedEvent AdLoaded;
		public event AdClosedEvent AdClosed;
		public event AdFailedEvent AdFailed;

		public override void OnAdLoaded()
		{
			if (AdLoaded != null)
			{
				AdLoaded();
			}
		}

		public override void OnAdClosed()
		{
			if (AdClosed != null)
			{
				AdClosed();
			}
		}

		/// <summary>
		/// errorCode is dropped; subscribers only learn that loading failed.
		/// </summary>
		public override void OnAdFailedToLoad(int errorCode)
		{
			if (AdFailed != null)
			{
				AdFailed();
			}
		}
	}
}
