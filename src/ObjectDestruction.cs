/*
 * Destroys its GameObject either TimeToDie seconds after Start or once its x drops below
 * PositionToDie, as Type selects.
 */
using UnityEngine;

public class ObjectDestruction : MonoBehaviour 
{
	public Enums.ObjectDestructionType Type;

	public float TimeToDie = 5;
	public float PositionToDie = -20;

	void Start () 
	{
		if (Type == Enums.ObjectDestructionType.Time) 
		{
			Destroy (gameObject, TimeToDie);
		}
	}

	void Update () 
	{
		if (Type == Enums.ObjectDestructionType.OnPosition) 
		{
			if (transform.position.x < PositionToDie) 
			{
				Destroy (gameObject);
			}
		}
	}
}
