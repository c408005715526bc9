/*
 * Four members; the first, being 0, is what unset fields hold.
 */
using UnityEngine;

public enum PopularApps
{
    Facebook,
    Twitter,
    Instagram,
    Youtube
}
