// Stand-in for the ad services (the StartApp SDK and the game's AdsManager over its ad networks):
// nothing is shown; each call prints one line of what was asked.
using System;
using UnityEngine;

namespace StartApp
{
    public static class StartAppWrapper
    {
        static bool loaded;

        // An ad loads only with a network.
        public static void loadAd()
        {
            loaded = Application.internetReachability != NetworkReachability.NotReachable;
            Console.WriteLine("ads: StartApp ad " + (loaded ? "loaded" : "not loaded"));
        }

        public static void showSplash() => Console.WriteLine("ads: StartApp splash");

        // Shows the loaded ad on the back press and keeps the app; false when none is loaded.
        public static bool onBackPressed(string name)
        {
            if (loaded)
            {
                Console.WriteLine("ads: StartApp exit ad for " + name);
            }
            return loaded;
        }
    }
}

public class AdsManager
{
    public static AdsManager Instance = new AdsManager();

    public void ShowBannnerAtTop() => Ask("banner at top");
    public void HideBannner() => Ask("hide banner");
    public void ShowUnityadd() => Ask("Unity ad");
    public void ShowHeyzapp() => Ask("Heyzap ad");
    public void ShowInterstitial() => Ask("interstitial");
    public void ShowStartApp() => Ask("StartApp ad");

    static void Ask(string what) => Console.WriteLine("ads: " + what);
}
