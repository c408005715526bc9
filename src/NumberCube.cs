/*
 * Number cube obstacle. During level preparation it picks a sprite by the current stage and its
 * rounded height. When triggered, it shows a warning on the shared CyferBlat panel and, after
 * WarningAnimationTime, an equation keyed to its row. While the equation is shown it listens for
 * player position selections, and being on the cube's own row fires the correct-answer broadcast,
 * sound and panel effects. StopObstacle reports to the parent ObstacleMeasurment whether the
 * player touched the cube (true) or it left the screen or was destroyed (false), then clears the
 * panel and the listener.
 */
using UnityEngine;

public class NumberCube : LevelComponent, ITriggerable
{
	public SpriteRenderer NumberCubeSprite;
	public float WarningAnimationTime = 2;
	private float leftCameraBound;

	[Header("World 02")]
	public Sprite warningSprite;
	/// <summary>
	/// Shared by every NumberCube and looked up lazily before use.
	/// </summary>
	private static CyferBlat _cyferblat;
	private ObstacleMeasurment obstacleMeasurment;
	private bool measurmentEnded = false;
	private bool onCorrectPosition = false;
	private bool playerMoved = false;
	private Enums.EquationType equationType;
	private float cubeId;

	#region LevelComponent

	protected override void OnPrepareLevel()
	{
		if (NumberCubeSprite != null)
		{
			// The rounded height is also the sprite array index, so a cube at y 2.9 uses entry 3.
			int y = (int)Mathf.Round(transform.position.y);
			switch (GameManager.instance.currentStage)
			{
				case 0:
					// In world 01 the dotted sprite set is used when the grandparent has an
					// ObstacleMeasurment.
					if (transform.parent.parent.GetComponent<ObstacleMeasurment>() == null)
					{
						NumberCubeSprite.sprite = LevelAssetsManager.instance.W01_numberCubeSprites[y];
					}
					else
					{
						NumberCubeSprite.sprite = LevelAssetsManager.instance.W01_numberCubeDotsSprites[y];
					}
					break;
				case 1:
					NumberCubeSprite.sprite = LevelAssetsManager.instance.W02_numberCubeSprite;
					break;
				case 2:
					NumberCubeSprite.sprite = LevelAssetsManager.instance.W03_numberCubeSprites[y];
					break;
			}
			
		}
		else
		{
			Debug.LogError("NumberCube: brak SpriteRenderer");
		}

		// Off-screen threshold: an orthographic size of 5 puts it at x -10.
		leftCameraBound = Camera.main.orthographicSize * -2f;

		obstacleMeasurment = transform.parent.GetComponentInParent<ObstacleMeasurment>();
		cubeId = transform.position.x;
	}

	#endregion

	void Update()
	{
		if (transform.position.x < leftCameraBound)
		{
			StopObstacle(false);
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag(Tag.Player))
		{
			StopObstacle(true);
		}
	}

	public void OnLaserHit()
	{
		SpawnRandomCoins();
	}

	private void OnDestroy()
	{
		// The StopObstacle guard makes this do nothing if the measurement already ended; the
		// listener is removed either way.
		StopObstacle(false);
		Messenger.RemoveListener<int>(Message.PlayerPositionSelected, MoveToPositionByHandle);
	}

	private void SpawnRandomCoins()
	{
		// CoinSpawnPropability is compared, as a percentage, against a roll from 0 to 100.
		if (Random.Range(0,100f) <= LevelAssetsManager.instance.CoinSpawnPropability)
		{
			// The int overload excludes the upper bound, so 1 to 3 coins spawn.
			int numberOfCoins = Random.Range(1, 4);

			for (int i = 0; i < numberOfCoins; i++)
			{
				Coin coin = Instantiate(LevelAssetsManager.instance.CoinPrefab, transform.position, Quaternion.identity, transform.parent);
				// Each coin slides i units right, spreading them to offsets 0, 1 and 2.
				iTween.MoveBy(coin.gameObject,Vector3.right * i,0.7f); 
			}
		}
	}

	public void Trigger()
	{
		if (_cyferblat == null) _cyferblat = FindObjectOfType<CyferBlat>();

		ShowWarning();

		// The equation appears once the warning animation time has passed.
		Invoke("ShowEquation", WarningAnimationTime);
	}

	void StopObstacle(bool answer)
	{
		// Update, the player collision and OnDestroy can all reach this, and the flag keeps the
		// stats report to one.
		if (measurmentEnded) return;

		if (obstacleMeasurment == null)
		{
			obstacleMeasurment = transform.parent.GetComponentInParent<ObstacleMeasurment>();
		}

		if (obstacleMeasurment != null)
		{
			obstacleMeasurment.StopObstacleStats(answer);
		}
		HideEquation();

		obstacleMeasurment = null;
		measurmentEnded = true;
	}

	void ShowWarning()
	{
		if (_cyferblat == null) _cyferblat = FindObjectOfType<CyferBlat>();
		_cyferblat.SetWarningImageOnPanel(warningSprite);
	}

	void ShowEquation()
	{
		if (_cyferblat == null) _cyferblat = FindObjectOfType<CyferBlat>();

		// The panel gets row 1 + rounded y; y 0 gives 1.
		equationType = _cyferblat.SetEquationOnPanel(1 + (int)Mathf.Round(transform.position.y));

		Messenger.AddListener<int>(Message.PlayerPositionSelected, MoveToPositionByHandle);

		// If the player already sits on this row, the answer counts after 1.2 s unless a position
		// selection arrives first.
		if(PlayerController.instance.GetPlayerPosition() == transform.position.y.ToKalkuliloPosition())
		{
			Invoke("StayedOnCorrectAnswer", 1.2f);
		}
	}

	void ShowEquationAgain()
	{
		if (_cyferblat == null) _cyferblat = FindObjectOfType<CyferBlat>();
		_cyferblat.SetEquationOnPanel(1 + (int)Mathf.Round(transform.position.y));
	}

	void HideEquation()
	{
		if (_cyferblat == null) _cyferblat = FindObjectOfType<CyferBlat>();

		if (_cyferblat != null)
		{
			_cyferblat.HardResetPanel();
		}

		Messenger.RemoveListener<int>(Message.PlayerPositionSelected, MoveToPositionByHandle);
	}

	void StayedOnCorrectAnswer()
	{
		if (!playerMoved)
		{
			CorrectAnswerEffects();
		}
	}

	void CorrectAnswerEffects()
	{
		Messenger.Broadcast<Enums.EquationType>(Message.PlayerSolvedEquation, equationType);
		FxSoundManager.instance.MeasurmentCorrectAnswer();
		_cyferblat.ResetPanel();
		_cyferblat.SetCorrectAnswerOnPanel();
	}

	void MoveToPositionByHandle(int position)
	{
		// Selecting this row fires the effects after 0.32 s; leaving it after having been on it
		// shows the equation again.
		if (position == transform.position.y.ToKalkuliloPosition())
		{
			Invoke("CorrectAnswerEffects", 0.32f);
			onCorrectPosition = true;
		}
		else if (onCorrectPosition)
		{
			onCorrectPosition = false;
			ShowEquation();
		}

		// Any selection, right or wrong, cancels the effect of the delayed StayedOnCorrectAnswer
		// check.
		playerMoved = true;
	}
}
