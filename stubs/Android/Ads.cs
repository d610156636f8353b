// Stand-in for Google Mobile Ads (Android.Gms.Ads): no network. An interstitial's load request is answered at once
// through its listener as loaded, and a shown interstitial is closed at once.
using System;
using Android.Content;
using Android.Views;

namespace Android.Gms.Ads
{
	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public Builder AddTestDevice(string deviceId)
			{
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdListener
	{
		public virtual void OnAdLoaded() { }
		public virtual void OnAdClosed() { }
		public virtual void OnAdFailedToLoad(int errorCode) { }
	}

	public class AdView : View
	{
		public AdSize AdSize { get; set; }
		public string AdUnitId { get; set; }

		public AdView(Context context) : base(context)
		{
		}

		public void LoadAd(AdRequest request) { }
		public void Pause() { }
		public void Resume() { }
		public void Destroy() { }
	}

	public class InterstitialAd
	{
		public string AdUnitId { get; set; }
		public AdListener AdListener { get; set; }
		public bool IsLoaded { get; private set; }

		public InterstitialAd(Context context)
		{
		}

		public void LoadAd(AdRequest request)
		{
			IsLoaded = true;
			if (AdListener != null)
				AdListener.OnAdLoaded();
		}

		public void Show()
		{
			if (!IsLoaded)
				return;
			IsLoaded = false;
			Console.WriteLine("InterstitialAd: shown and closed");
			if (AdListener != null)
				AdListener.OnAdClosed();
		}
	}
}
