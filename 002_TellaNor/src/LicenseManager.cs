/*
 * Holds the trial flag that IsTrial reads. The constructor ignores its context and calls
 * ReloadLicense, which clears the flag, so IsTrial returns false from construction on.
 * UpgradeTrial hands a localisation key to TellaNor.OpenLink.
 */
using Android.Content;
using Android.OS;
using Dugen;
using System.Security.Cryptography;
using Android.Net;
using Android.Util;

namespace TellaNor
{
  public class LicenseManager
  {
    private bool _isTrial = true;

    public LicenseManager( Context context )
    {
      ReloadLicense();
    }
    public void ReloadLicense()
    {
      _isTrial = false;
    }
    public bool IsTrial()
    {
      return _isTrial;
    }
    public void Destroy()
    {
    }
    public void UpgradeTrial()
    {
      TellaNor.OpenLink( "app:marketlink" );
    }
  }
}
