/*
 * Check is true at most once per interval of Time.time; with 2 seconds, the first true comes once
 * Time.time reaches 2.
 */
using UnityEngine;

public class OnceInSeconds
{
    float _seconds;
    float _lastTimeAsked;

    public OnceInSeconds(float seconds)
    {
        _seconds = seconds;
    }

    public bool Check()
    {
        if(Time.time - _lastTimeAsked >= _seconds)
        {
            _lastTimeAsked = Time.time;
            return true;
        }
        return false;
    }
}
