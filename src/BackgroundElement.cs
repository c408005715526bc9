/*
 * Links background pieces in a chain through NextElement.
 */
using UnityEngine;

public class BackgroundElement : MonoBehaviour
{
    public BackgroundElement NextElement { get; set; }
}
