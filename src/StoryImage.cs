/*
 * Pairs an inspector-set GameObject with a float delay value.
 */
using UnityEngine;

[System.Serializable]
public class StoryImage
{
    public GameObject imageGO;
    public float delay;
}
