/*
 * Turns the player's trigger contact into Messenger events: an entrance picks a random exit from
 * Exits and announces it as a portal or hyperspace entry, while an exit part reports only leaving
 * hyperspace.
 */
using System;
using UnityEngine;

public class Portal : MonoBehaviour
{
    public Enums.PortalType Type;
	public Enums.PortalPart Part;
	public Portal[] Exits = new Portal[1];
    
	private void OnTriggerEnter2D(Collider2D other)
	{
		switch (other.gameObject.tag)
		{
			case Tag.Player:	
				if (Part == Enums.PortalPart.Enter)
				{
					Portal exit = RandomizeExit();
					if (Type == Enums.PortalType.Portal)
					{
						Messenger.Broadcast(Message.PlayerEnteredPortal, exit);
					}
					else
					{
						Messenger.Broadcast(Message.PlayerEnteredHyperspace, exit);
					}
				}
				else
				{
					if (Type == Enums.PortalType.Hyperspace)
					{
						Messenger.Broadcast(Message.PlayerExitHyperspace);
					}
				}
				break;
		}
    }

	private Portal RandomizeExit()
	{
		return Exits.RandomElement();	
	}
}
