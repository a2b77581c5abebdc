// Stand-in for the ads service: shows no ad and reports the request through Debug.Log.
using UnityEngine;

public enum eMyAdsTypes { INTERSTIAL }

public class MyAdsManager
{
    public static MyAdsManager Instance { get; } = new MyAdsManager();

    public void ShowAds(eMyAdsTypes type)
    {
        Debug.Log("Ads: " + type + " requested; no ad shown");
    }
}
