/*
 * Builds banner and interstitial ads for an ad unit, then loads them through CustomBuild with a
 * request that names one test device. Building and loading are separate calls, so an ad stays
 * unloaded until CustomBuild is called on it.
 */
using Android.Content;
using Android.Gms.Ads;

namespace TellaNor
{
	// builds the ad views and sends their load requests
	public static class AdWrapper
	{
		public static AdView ConstructStandardBanner(Context context, AdSize adSize, string adUnit)
		{
			AdView ad = new AdView(context);
			ad.AdSize = adSize;
			ad.AdUnitId = adUnit;
			return ad;
		}

		public static InterstitialAd ConstructFullPageAd(Context context, string adUnit)
		{
			InterstitialAd ad = new InterstitialAd(context);
			ad.AdUnitId = adUnit;
			return ad;
		}

		public static void CustomBuild(AdView ad, string testDeviceId)
		{
			ad.LoadAd(BuildRequest(testDeviceId));
		}

		public static void CustomBuild(InterstitialAd ad, string testDeviceId)
		{
			ad.LoadAd(BuildRequest(testDeviceId));
		}

		static AdRequest BuildRequest(string testDeviceId)
		{
			// Every request built here carries testDeviceId as a test device; both CustomBuild
			// overloads share it.
			return new AdRequest.Builder().AddTestDevice(testDeviceId).Build();
		}
	}
}
