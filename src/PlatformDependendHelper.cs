/*
 * Checks through Android's Java bridge whether a given social app is installed, by scanning the
 * package manager's installed-package list for an exact package name.
 */
using UnityEngine;

public static class PlatformDependendHelper
{
    /// <summary>
    /// Order must match the PopularApps values, since the enum value is used as the array index.
    /// </summary>
    static string[] PopularAppsPackageNames = new string[]
    {
        "com.facebook.katana",          //Facebook
        "com.twitter.android",          //Twitter
        "com.instagram.android",        //Instagram
        "com.google.android.youtube"    //Youtube
    };

    public static bool CheckPackageAppIsPresent(PopularApps app)
    {
        return AndroidCheckPackageAppIsPresent(PopularAppsPackageNames[(int)app]);
    }


    static bool AndroidCheckPackageAppIsPresent(string package)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        // Uses the current Unity activity's package manager; each installed package is read across
        // JNI until a match, so the cost grows with the number of apps.
        AndroidJavaObject apps = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int size = apps.Call<int>("size");

        for (int i = 0; i < size; ++i)
        {
            AndroidJavaObject app = apps.Call<AndroidJavaObject>("get", i);
            string packageNew = app.Get<string>("packageName");
            if (packageNew.CompareTo(package) == 0)
            {
                return true;
            }
        }
        return false;
    }
}
