/*
 * Broadcasts PlayerPassedTower when the player enters and destroys the container if no child
 * objects remain.
 */
using System.Linq;
using UnityEngine;

public class NumberCubeContainer : MonoBehaviour 
{
	private void OnTriggerEnter2D (Collider2D other)
	{
		switch (other.gameObject.tag) 
		{
		case Tag.Player:
			Messenger.Broadcast (Message.PlayerPassedTower);
			// The count includes the container's own transform, so more than 1 means a child
			// exists.
			bool isObstacle = transform.GetComponentsInChildren<Transform>().Count() > 1;
			if (!isObstacle)
			{
				Destroy (gameObject);
			}
			break;
		}
	}	
}
