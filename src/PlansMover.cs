/*
 * Moves each layer's graphics left at level speed times that layer's multiplier, and scales the
 * layers to suggest depth. While no zoom effect runs, Update turns the speed gained since the
 * level start into a power from 0 to 1, and SetDolly eases the scale toward it; layers with larger
 * starting z shrink more. StartDollyZoom runs a timed coroutine that queues per-frame scale
 * deltas, and LateUpdate sums and applies them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DollyZoomParams {
	[Tooltip("Max zoom określa moc maksymalnego przeskalowania - może być ujemny")]
	public float maxZoom = 0;

	/// <summary>
	/// Sampled at elapsed time divided by dollyZoomTime; a value of 1 gives no scale change for
	/// that frame.
	/// </summary>
	public AnimationCurve zoomCurve;
	[Tooltip("Czas trwania całego efektu")]
	public float dollyZoomTime = 0;
	
}
public class PlanManager : LevelComponent {
	public static PlanManager instance;

	public List<PlanStruct> plans;
	public float minimumScale = 0.7f;

	[Range(1, 50)]
	public float speedDollyMultiplier = 1f;
	[Range(1,50)]
	public float maxDollySpeed = 25;

	/// <summary>
	/// Counts running DollyZoom coroutines; above zero it stops Update's speed scaling and lets
	/// LateUpdate apply the queued deltas.
	/// </summary>
	int numOfDollyZoomCoroutineWorking = 0;
	private float maxChangeInFrame = 0.01f;
	LevelPrefabManager _lvlPrefabManager;
	LevelSpeedManager _lvlSpeedManager;

	float lastDollyPower = 0;

	void Awake()
	{
		if(instance == null)
			instance = this;
		else if(instance != this)
		{
			// A second instance removes its whole GameObject and skips the manager lookups.
			Destroy(gameObject);
			return;
		}
		_lvlPrefabManager = FindObjectOfType<LevelPrefabManager>();
		if (_lvlPrefabManager == null)
		{
			Debug.LogError("Nie można znaleźć LevelPrefabManager na scenie");
		}
		
		_lvlSpeedManager = FindObjectOfType<LevelSpeedManager>();
		if (_lvlSpeedManager == null)
		{
			Debug.LogError("Nie można znaleźć LevelSpeedmanager na scenie" );
		}
			
	}

	void Start() {
		for(int i = 0; i < plans.Count; i++) {
			// The z recorded here weights every later scale change, so moving a layer in z
			// afterwards does not change its weighting.
			plans[i].StartZValue = plans[i].planGO.transform.position.z;
			plans[i].scaleChanges = new List<float>();
			plans[i].planGraphicsGO = plans[i].planGO.transform.GetChild(0).gameObject;
		}
	}

	void Update() {
		if(_lvlPrefabManager.LevelStarted && !_lvlPrefabManager.LevelPaused)
		{
			Vector3 speedVector = Vector3.left * _lvlSpeedManager.LevelSpeed;
			for(int i = 0; i < plans.Count; i++) {
				if(!plans[i].Paused)
				{
					plans[i].planGraphicsGO.transform.Translate(speedVector * plans[i].speedMuliplier * Time.deltaTime);
				}
			}
		}

		if(numOfDollyZoomCoroutineWorking == 0) {
			
			float power = LevelSpeedManager.instance.LevelSpeed - LevelSpeedManager.instance.StartingLevelSpeed;
			// Example: a speed gain of 30 is capped to maxDollySpeed 25, giving power 1; a speed
			// below the start gives a negative power that SetDolly clamps to 0.
			if(power > maxDollySpeed) {
				power = maxDollySpeed;
			}

			SetDolly(power / maxDollySpeed);
		}
			
	}

	public void SetDolly(float power)
	{
		float realPower = Mathf.Clamp(power, 0, 1f);
		
		// Change is limited to maxChangeInFrame per call, e.g. from 0.2 toward 0.5 gives 0.21, so
		// the scale eases in over frames.
		if(Mathf.Abs(realPower - lastDollyPower) > maxChangeInFrame)
		{
			
			if(realPower > lastDollyPower) {
				realPower = lastDollyPower + maxChangeInFrame;
			} else {
				realPower = lastDollyPower - maxChangeInFrame;
			}

		}
		for(int i =0; i < plans.Count; i++)
		{
			// Example: power 1, multiplier 10 and starting z 20 give 1 - 1 * 0.01 * 10 * 2 = 0.8.
			float scale = 1f - ( realPower * 0.01f * speedDollyMultiplier * (plans[i].StartZValue / 10) );
			plans[i].planGO.transform.localScale = new Vector3(scale, scale, 1);

		}
		lastDollyPower = realPower;
	}

	public void TogglePausePlans(bool paused) {
		for(int i = 0; i < plans.Count; i++) {
			plans[i].Paused = paused;
		}
	}

	/// <summary>
	/// planNo indexes the plans list, and an index outside it throws.
	/// </summary>
	public void TogglePausePlans(bool paused, int planNo) {
		plans[planNo].Paused = paused;
	}

	public void StartDollyZoom(DollyZoomParams dollyZoomParams) {
		StartCoroutine(DollyZoom(dollyZoomParams));
	}

	IEnumerator DollyZoom(DollyZoomParams dzp) {
		float timer = 0;
		numOfDollyZoomCoroutineWorking++;

		while(timer < dzp.dollyZoomTime) {
			timer += Time.deltaTime;

			for(int i = 0; i < plans.Count; i++) {
				float scale = 1f - (( 1f - dzp.zoomCurve.Evaluate(timer/dzp.dollyZoomTime) ) * dzp.maxZoom * (plans[i].StartZValue / 10));

				// Only the offset from 1 is stored; LateUpdate adds it to the current scale, so
				// deltas from overlapping effects combine.
				plans[i].scaleChanges.Add(scale - 1);
			}

			yield return new WaitForEndOfFrame();
		}

		numOfDollyZoomCoroutineWorking--;
	}
	void LateUpdate() {
		if(numOfDollyZoomCoroutineWorking > 0) {
			for(int i = 0; i < plans.Count; i++) {
				float forCurrentFrame = 0;
				for(int j = 0; j < plans[i].scaleChanges.Count; j++) {
					forCurrentFrame += plans[i].scaleChanges[j];
				}

				// If the summed change would fall below minimumScale, the scale snaps to
				// minimumScale instead.
				if((plans[i].planGO.transform.localScale.x + forCurrentFrame) < minimumScale) {
					plans[i].planGO.transform.localScale = new Vector3(minimumScale, minimumScale, 1);
				} else {
					plans[i].planGO.transform.localScale += new Vector3(forCurrentFrame, forCurrentFrame, 0);
				}

				// Cleared so each queued delta is applied only once.
				plans[i].scaleChanges.Clear();
			}
		}
	}
}

[Serializable]
public class PlanStruct {
	public Plan planGO;
	[HideInInspector]
	public GameObject planGraphicsGO;
	[Range(0, 5)]
	public float speedMuliplier;

	[HideInInspector]
	public float StartZValue;

	[HideInInspector]
	public List<float> scaleChanges;
	[HideInInspector]
	public bool Paused;

}
