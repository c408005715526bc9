/*
 * Holds endless distance and per-level star counts; Clear resets both.
 */
using System.Collections.Generic;

public class StageInfo
{
    public float EndlessDistance;
    public List<int> LevelStars = new List<int>();

    public void Clear()
    {
        LevelStars.Clear();
        EndlessDistance = 0;
    }
}
