/*
 * Holds one value per difficulty, indexed by difficulty number; Get() uses the user's saved
 * gameDifficulty, and an index outside Values throws.
 */
using UnityEngine;

[System.Serializable]
public class DifficultyDependent<T>
{

    [SerializeField]
    public T[] Values;

    public T Get(int difficulty)
    {
        return Values[difficulty];
    }


    public T Get()
    {
        return Values[GameManager.instance.currentUserProgress.userSettings.gameDifficulty];
    }

}


[System.Serializable]
public class DifficultyDependentInt : DifficultyDependent<int>
{

}
