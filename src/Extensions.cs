/*
 * Extension and static helpers used across the game: random picks and shuffling, child and
 * scene-wide component lookup, finding the nearest NumberCube ahead of a point, tolerant float
 * comparison, linear remapping and turning camelCase into spaced lower-case words. The methods are
 * independent of one another except GetClosestNumberCube, which relies on
 * FindObjectsOfTypeIncludingInactive. None of them keep state; randomness comes from
 * UnityEngine.Random, so results follow its current seed.
 */
using System.Linq;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the index is 0..Length-1; an empty
    /// array gives index 0 and throws IndexOutOfRangeException.
    /// </summary>
    public static T RandomElement<T>(this T[] table)
    {
        return table[UnityEngine.Random.Range(0, table.Length)];
    }

    public static T RandomElement<T>(this System.Collections.Generic.ICollection<T> table)
    {
        // ElementAt walks the collection up to the chosen index, so each pick on a non-indexed
        // collection costs time proportional to its size.
        return table.ElementAt(UnityEngine.Random.Range(0, table.Count()));
    }

    /// <summary>
    /// Shuffle the elements within this IList in a pseudo-random order
    /// </summary>
    /// <typeparam name="T">Member type</typeparam>
    /// <param name="list">this IList to be shuffled</param>
    /// <returns>A copy of list, shuffled</returns>
    public static System.Collections.Generic.List<T> Shuffle<T>(this System.Collections.Generic.IList<T> list)
    {
        // Works on a copy, so the caller's list is untouched; each pass moves one random element
        // to the result, e.g. [A,B,C] picking 1 then 0 then 0 gives [B,A,C].
        var tempList = list.ToList();
        var result = new System.Collections.Generic.List<T>();
        int i = 0;
        while (tempList.Count > 0)
        {
            i = UnityEngine.Random.Range(0, tempList.Count);
            result.Add(tempList[i]);
            tempList.RemoveAt(i);
        }
        return result;
    }

    public static UnityEngine.Transform[] GetFirstChildren(this UnityEngine.Transform parent, bool includeInactive)
    {
        // GetComponentsInChildren returns the parent itself and every descendant; the parent check
        // below keeps only direct children and drops the parent, whose own parent differs.
        Transform[] children = parent.GetComponentsInChildren<Transform>(includeInactive);
        System.Collections.Generic.List<Transform> transforms = new System.Collections.Generic.List<Transform>();
        foreach (var item in children)
        {
            if (item.parent == parent)
            {
                transforms.Add(item);
            }
        }
        return transforms.ToArray();
    }

    public static void FillWith<T>(this T[] array, T value)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = value;
        }
    }

    public static T[] FindObjectsOfTypeIncludingInactive<T>() 
    {
        System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();
        // Only root objects of the active scene are searched, and passing true also collects
        // components on inactive objects.
        GameObject[] roots = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();
        foreach (var item in roots)
        {
            items.AddRange(item.GetComponentsInChildren<T>(true));
        }
        return items.ToArray();
    }

    public static int ToKalkuliloPosition(this UnityEngine.Vector3 point)
    {
        // Floors the height and adds one, e.g. y = 2.7 gives 3 and y = -0.5 gives 0.
        return (int)UnityEngine.Mathf.Floor(point.y) + 1;
    }

    public static int ToKalkuliloPosition(this float height)
    {
        return (int)UnityEngine.Mathf.Floor(height) + 1;
    }

    public static NumberCube GetClosestNumberCube(this UnityEngine.Transform referencePoint)
    {
        NumberCube closestNc = null;

        // Every call scans the whole active scene, inactive cubes included.
        NumberCube[] ncs = Extensions.FindObjectsOfTypeIncludingInactive<NumberCube>();

        float distance = float.PositiveInfinity;
        var refPos = referencePoint.position;

        foreach (var numberCube in ncs)
        {

            // Ignore number cubes that are behind this one
            if (numberCube.transform.position.x < refPos.x)
            {
                continue;
            }

            Vector3 diff = numberCube.transform.position - refPos;
            // Squared distance keeps the same ordering as true distance without a square root;
            // when no cube lies at or ahead of the reference x, the method returns null.
            float curDistance = diff.sqrMagnitude;

            if (curDistance < distance)
            {
                distance = curDistance;
                closestNc = numberCube;
            }

        }

        return closestNc;
    }

    /// <summary>
    /// Outside the shortcuts this compares the difference to the sum of magnitudes, e.g. 100 and
    /// 100.01 give 0.01 / 200.01 ≈ 0.00005, which is below the default 0.0001, so they count as
    /// equal.
    /// </summary>
    public static bool NearlyEqual(float a, float b, float epsilon = 0.0001f)
    {
        float absA = System.Math.Abs(a);
        float absB = System.Math.Abs(b);
        float diff = System.Math.Abs(a - b);

        if (a == b)
        { // shortcut, handles infinities
            return true;
        }
        else if (a == 0 || b == 0 || diff < double.Epsilon)
        {
            // a or b is zero or both are extremely close to it
            // relative error is less meaningful here
            return diff < epsilon;
        }
        else
        {  // use relative error
            return diff / (absA + absB) < epsilon;
        }
    }

    public static bool NearlyEqual(double a, double b, double epsilon = 0.0001f)
    {
        double absA = System.Math.Abs(a);
        double absB = System.Math.Abs(b);
        double diff = System.Math.Abs(a - b);

        if (a == b)
        { // shortcut, handles infinities
            return true;
        }
        else if (a == 0 || b == 0 || diff < double.Epsilon)
        {
            // a or b is zero or both are extremely close to it
            // relative error is less meaningful here
            return diff < epsilon;
        }
        else
        {  // use relative error
            return diff / (absA + absB) < epsilon;
        }
    }

    /// <summary>
    /// Maps value linearly from [from1, to1] onto [from2, to2], e.g. 5 from 0..10 onto 100..200
    /// gives 150; values outside the first range are extrapolated, and from1 == to1 divides by
    /// zero.
    /// </summary>
    public static float Remap(this float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }

    /// <summary>
    /// Keeps the first character as is and puts a space before each later capital, lowering it,
    /// e.g. "fireRate" becomes "fire rate"; an empty string throws at the first index.
    /// </summary>
    public static string DisplayCamelCaseString(this string camelCase)
    {

        System.Collections.Generic.List<char> chars = new System.Collections.Generic.List<char>();
        chars.Add(camelCase[0]);

        foreach (var c in camelCase.Skip(1))
        {
            if (System.Char.IsUpper(c))
            {
                chars.Add(' ');
                chars.Add(System.Char.ToLower(c));
            }
            else
            {
                chars.Add(c);
            }
        }
        return new string(chars.ToArray());
    }

    public static bool TryGetComponent<T>(this GameObject gO, out T component)
    {
        component = gO.GetComponent<T>();
        // True only when GetComponent found a component of type T on this object.
        return component != null;
    }
}
