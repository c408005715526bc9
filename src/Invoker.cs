/*
 * Runs a method once after a delay in seconds of real time, from a helper object in the current scene.
 */
using System;
using System.Collections;
using UnityEngine;

public class Invoker : MonoBehaviour
{
    static Invoker _instance;

    public static void InvokeDelayed(Action action, float delay)
    {
        if (_instance == null)
        {
            _instance = new GameObject("Invoker").AddComponent<Invoker>();
        }
        _instance.StartCoroutine(_instance.InvokeDelayedCoroutine(action, delay));
    }

    IEnumerator InvokeDelayedCoroutine(Action action, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        action();
    }
}
