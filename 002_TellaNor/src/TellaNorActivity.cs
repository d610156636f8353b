/*
 * Hosts the MonoGame game inside an Android activity and lays a banner ad over it, along with an
 * interstitial ad whose load, close and failure events update a flag and a counter on the game
 * class. OnCreate builds the game, takes its view and places it under a bottom-aligned banner
 * before starting the game loop. The game drives ads through LoadAds, ShowAds and SetAdsVisible,
 * and showing is passed to the UI thread. Lifecycle overrides pause and resume the banner and the
 * game, tear down shared factories on pause and stop, and ask the game to reload when the same
 * activity instance resumes again.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Gms.Common;
using Android.Gms.Ads;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Dugen;





namespace TellaNor
{
    /// <summary>
    /// SingleInstance launch and the handled keyboard and orientation changes keep Android from
    /// recreating the activity, and with it the game, on rotation or keyboard toggles.
    /// </summary>
    [Activity(Label = "@string/ApplicationName",
        MainLauncher = true,
        Icon = "@drawable/icon",
        Theme = "@style/Theme.Splash",
        AlwaysRetainTaskState = false,
        LaunchMode = Android.Content.PM.LaunchMode.SingleInstance,
        ScreenOrientation = ScreenOrientation.SensorLandscape,
        ConfigurationChanges =ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
    public class TellaNorActivity : AndroidGameActivity
    {       
        const string AD_UNIT = "YOUR_BANNER_AD_UNIT_ID"; 
        const string AD_UNIT_FULLSCREEN = "YOUR_INTERSTITIAL_AD_UNIT_ID"; 

        /// <summary>
        /// Passed to every ad build call in this class.
        /// </summary>
        const string TEST_DEVICE_ID = "YOUR_TEST_DEVICE_ID";
        
        TellaNor game;
      
        private AdView _smallBannerad;
        private InterstitialAd _interstitialAd;
        CitadelAdListener citadelListener;
        
        /// <summary>
        /// Holds the last activity that resumed, so OnResume can tell a return of the same instance
        /// from a first start.
        /// </summary>
        private static TellaNorActivity previousActivity = null;
        static CitadelAdListener.AdFailedEvent am;                 
        
        /// <summary>
        /// Static and initially true, it mirrors the banner's visibility so SetAdsVisible can skip
        /// changes that are already in effect.
        /// </summary>
        public static bool adsAreVisble = true;



        protected override void OnCreate(Bundle bundle)
        {
             base.OnCreate(bundle);
                          
            game = new TellaNor();
 
            // The game exposes its Android view as a service, and the view must be wrapped and set
            // as content before Run starts the loop.
            View gameView = (View)game.Services.GetService(typeof(View));
         
            CreateAdsView(gameView);
            
            game.Run();     
        }

        /// <summary>
        /// Builds requests for whichever ads exist, and logs any exception instead of letting it
        /// reach the game.
        /// </summary>
        public void LoadAds()
        {            
            try
            {                
                if (_interstitialAd != null)
                {
                    AdWrapper.CustomBuild(_interstitialAd, TEST_DEVICE_ID);
                }
                if (_smallBannerad != null)
                {
                    AdWrapper.CustomBuild(_smallBannerad, TEST_DEVICE_ID);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Failed to Load ads: {0}", ex.ToString());                
            }
        }

        /// <summary>
        /// Rebuilds only the interstitial, so the next one is requested after one is closed.
        /// </summary>
        public void LoadInterstialAds()
        {
            
            try
            {
                if (_interstitialAd != null)
                {
                    AdWrapper.CustomBuild(_interstitialAd, TEST_DEVICE_ID);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Failed to Load ads: {0}", ex.ToString());                
            }
        }

        /// <summary>
        /// Runs on the UI thread and does nothing unless the ad is loaded; the game's ad flag is
        /// cleared before showing.
        /// </summary>
        void _ShowAds()
        {
            if (!_interstitialAd.IsLoaded)
                return;
            TellaNor.SetHaveAds(false);
            _interstitialAd.Show();
        }

        /// <summary>
        /// Returns true once the show is queued, even if the ad is not loaded yet; it returns false
        /// only when no interstitial was constructed.
        /// </summary>
        public bool ShowAds()
        {
            if (_interstitialAd == null)
                return false;
            this.RunOnUiThread(() => { _ShowAds(); });
            return true;
        }

        protected void CreateAdsView(View window)
        {
            // The frame stacks its children, so the game view added first fills the screen and the
            // bottom-centred bar holding the banner draws over it.
            FrameLayout layout = new FrameLayout(this);

            LinearLayout bottom = new LinearLayout(this);
            bottom.Orientation = Orientation.Horizontal;
            bottom.SetGravity(GravityFlags.Center | GravityFlags.Bottom);

            layout.AddView(window);

            _smallBannerad = AdWrapper.ConstructStandardBanner(this, AdSize.SmartBanner, AD_UNIT);
            _interstitialAd = AdWrapper.ConstructFullPageAd(this, AD_UNIT_FULLSCREEN);
            citadelListener = new CitadelAdListener();
            // A load counts only when the interstitial reports loaded; it then resets the game's
            // failure counter and marks an ad as available.
            citadelListener.AdLoaded += new CitadelAdListener.AdLoadedEvent(() =>
                                                                            {
                                                                                if (_interstitialAd.IsLoaded)
                                                                                {
                                                                                    TellaNor.failedToLoadAdCounter = 0;
                                                                                    TellaNor.SetHaveAds(true);
                                                                                }
                                                                            });
            citadelListener.AdClosed += new CitadelAdListener.AdClosedEvent(() =>
                                                                            {                                                                            
                                                                                LoadInterstialAds();
                                                                            });
            // Each failure raises the counter, and only a later successful load sets it back to
            // zero.
            citadelListener.AdFailed += new CitadelAdListener.AdFailedEvent(() =>
                                                                            {
                                                                                TellaNor.failedToLoadAdCounter++;
                                                                            });
            // Only the interstitial gets this listener, so banner events are not observed here.
            _interstitialAd.AdListener = citadelListener;

            bottom.AddView(_smallBannerad);
            
            layout.AddView(bottom);

            this.SetContentView(layout);
           
        }
        /// <summary>
        /// Acts only when the requested state differs from the cached one; calling with false twice
        /// hides the banner once, and Invisible keeps its layout space.
        /// </summary>
        public void SetAdsVisible(bool toSet)
        {
            if (_smallBannerad != null && toSet != adsAreVisble)
            {
                _smallBannerad.Enabled = toSet;
                _smallBannerad.Visibility = toSet ? ViewStates.Visible : ViewStates.Invisible;
                adsAreVisble = toSet;
            }
        }
       
        protected override void OnStart()
        {

            base.OnStart();


        }
        /// <summary>
        /// Tells the game it is leaving and destroys the content proxy and the item graphics and
        /// sprite factories.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (_smallBannerad != null)
            {
                _smallBannerad.Pause();
            }
            game.LeaveApp();
            ContentProxy.Destroy();
            ItemGraphicsFactory.Destroy();
            SpriteFactory.Destroy();           
        }
        protected override void OnResume()
        {
            base.OnResume();
            if (_smallBannerad != null)
            {
                _smallBannerad.Resume();
            }
            game.ResumeApp();
            // On the first resume previousActivity is null, so no reload happens; later resumes of
            // this instance, after OnPause's teardown, trigger one.
            if (TellaNorActivity.previousActivity == this)
            {
                game.TriggerReload();
            }                        
            TellaNorActivity.previousActivity = this;            
            
        }

        /// <summary>
        /// Stopping also destroys the scene manager and the monster graphics factory, skipping the
        /// factory when GetInstance returns null.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            SceneManager.Destroy();
            MonsterGraphicsFactory monFactory = MonsterGraphicsFactory.GetInstance();            
            if (monFactory != null)
            {
                monFactory.Destroy();
            }
            
        }

        /// <summary>
        /// Releases the banner and the game's license manager.
        /// </summary>
        protected override void OnDestroy()
        {            
            base.OnDestroy();
            if (_smallBannerad != null)
            {
                _smallBannerad.Destroy();
            }  
            game.DestroyLicenseManager();           
        }
    }
}
