/*
 * Serializable result codes; Ok is 0, so an unset value reads as Ok.
 */
using System;

[Serializable]
public enum ResponseCode
{
    Ok,
    NotEnoughData
}
