/*
 * Spike obstacle that moves by yBy on y and back forever with an iTween ping-pong, its duration
 * scaled at Start by the level's SpeedMultiplier. Movement begins in Start when triggered is
 * false, otherwise only when Trigger is called. OnGroup disables this component and immediately
 * removes the child Trigger object.
 */
using System.Collections;
using UnityEngine;

public class MovingSpikes : MonoBehaviour, ITriggerable, IGroupable
{
	
	/// <summary>
	/// True means movement waits for Trigger(); false means Start begins it at once.
	/// </summary>
	public bool triggered = true;

	public iTween.EaseType easeType;
	public float yBy;
	public float time;

	// Use this for initialization
	void Start ()
	{
		// Must run before StartMoving so the tween uses the scaled time.
		CalculcateNewTime ();

		if (!triggered) 
		{
			StartMoving ();
		}
	}

	void MoveTrigger()
	{
		Trigger trigger = this.GetComponentInChildren<Trigger>();
		float referenceDistance = this.transform.position.x - trigger.transform.position.x; // dystans bez zmian
		float referenceTimer = referenceDistance / LevelSpeedManager.instance.ReferenceSpeed; // czas dystansu referencyjnego
		float newDistance = LevelSpeedManager.instance.NormalLevelSpeed * referenceTimer; // nowy dystans z levelspeedem
		float offset = referenceDistance - newDistance;
		Debug.Log("Rusz kolce o: "+ offset);
		trigger.transform.position = new Vector3(trigger.transform.position.x+offset, trigger.transform.position.y, trigger.transform.position.z);
	}

	void CalculcateNewTime()
	{
		// Duration scales inversely with SpeedMultiplier: yBy 2, time 1 and multiplier 2 give
		// speed 2, new speed 4 and time 0.5, so the net effect is time divided by the multiplier.
		float speed = yBy / time;
		float newSpeed = speed * LevelSpeedManager.instance.SpeedMultiplier;

		float newTime = yBy / newSpeed;
		time = newTime;
	}

	void StartMoving ()
	{
		Hashtable hash = new Hashtable ();

		hash.Add ("y", yBy);
		hash.Add ("time", time);
		hash.Add ("easetype", easeType);
		hash.Add ("looptype", iTween.LoopType.pingPong);

		iTween.MoveBy (gameObject, hash);
	}

	public void Trigger ()
	{
		StartMoving ();
	}

	public void OnGroup ()
	{
		this.enabled = false;
		Trigger trigger = this.GetComponentInChildren<Trigger>();

		if (trigger != null)
		{
			// DestroyImmediate removes the child now rather than at the end of the frame.
			DestroyImmediate (trigger.gameObject);
		}
	}
}
