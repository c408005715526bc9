/*
 * Applies the configured sortingOrder to this object's Renderer on Start.
 */
using UnityEngine;

public class SetSortingLayer : MonoBehaviour
{
    public int sortingOrder;
    void Start ()
    {
        GetComponent<Renderer>().sortingOrder = sortingOrder;
	}
}
