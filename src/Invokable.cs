/*
 * Delegate type for any parameterless method that returns nothing.
 */
using UnityEngine;

public delegate void Invokable();
