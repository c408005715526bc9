/*
 * Contract for objects that react to being grouped, through OnGroup.
 */
using UnityEngine;

public interface IGroupable
{
   void OnGroup();
}
