/*
 * Stores named true or false flags in PlayerPrefs as 1 or 0 under keys prefixed with "_ff_", so a
 * flag that was never set reads as false.
 */
using UnityEngine;

public static class Flags
{
	private const string _flagPrefix = "_ff_";

	public static bool Check(Flag flag)
	{
		// Enum flags use the member name as key, so renaming a Flag member orphans its saved
		// value.
		return Check(flag.ToString());
	}

	public static void Set(Flag flag, bool value)
	{
		Set(flag.ToString(), value);
	}

	public static bool Check(string flag)
	{
		return PlayerPrefs.GetInt(_flagPrefix + flag, 0) > 0;
	}

	public static void Set(string flag, bool value)
	{
		PlayerPrefs.SetInt(_flagPrefix + flag, value ? 1 : 0);

	}
}
