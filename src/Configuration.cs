/*
 * Base of the game's configuration assets: Load<T>() returns the asset of type T kept in Resources
 * under the type's name.
 */
using UnityEngine;

public class Configuration : ScriptableObject
{
    public static T Load<T>() where T : Configuration
    {
        return Resources.Load<T>(typeof(T).Name);
    }
}
