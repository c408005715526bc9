/*
 * Carries one inspector-set delay value and no behaviour of its own.
 */
using UnityEngine;

public class LevelEnd : MonoBehaviour 
{
	public float delayTime;
}
