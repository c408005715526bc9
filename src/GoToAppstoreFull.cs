/*
 * Opens a store page chosen from the build's configured store type. Each of the four known store
 * types opens one address and returns, and any other type opens nothing.
 */
using UnityEngine;

public class GoToAppstoreFull : MonoBehaviour
{
    public void GoToPremiumInMarket()
    {
        if (BuildManager.instance.configuration.storeType == Enums.StoreType.Android)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.Prilaza.Numbala_Free");
            return;
        }

        // The remaining three store types all open the same address.
        if (BuildManager.instance.configuration.storeType == Enums.StoreType.Amazon)
        {
            Application.OpenURL("http://game.example/");
            return;
        }

        if (BuildManager.instance.configuration.storeType == Enums.StoreType.Baidu)
        {
            Application.OpenURL("http://game.example/");
            return;
        }

        if (BuildManager.instance.configuration.storeType == Enums.StoreType.Bemobi)
        {
            Application.OpenURL("http://game.example/");
            return;
        }
    }
}
