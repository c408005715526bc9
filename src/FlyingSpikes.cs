/*
 * Moves a spike hazard back and forth horizontally within the horizontal range of its parent
 * ItemRandomizer, using Rigidbody2D.MovePosition in FixedUpdate. On enable it caches references,
 * places itself at the right bound and starts moving through Trigger. Height changes are tweened
 * with iTween.ValueTo, which pauses movement, calls UpdateHeight on each step and calls
 * StartMoving on completion. A height change happens at each turn at the right bound when
 * RandomStartHeight is set, and on a random 1-3 second timer when ChangeHeightOnScene is set.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class FlyingSpikes : LevelComponent, ITriggerable
{
	public float Velocity = 10f;
	public bool RandomStartHeight;
	public bool ChangeHeightOnScene;
    public bool ExpandingSpikes;

	private ItemRandomizer _parentRandomizer;
	private float _rightBound;
	private float _leftBound;

	private bool _movingEnabled;
	private bool _playerCloseToRightBound;

    private float _startingHeight;

	private MovementDirection _movementDirection;
	private Transform _playerTransform;
	private Rigidbody2D _rigidbody;
	private Transform _spikesContainer;

	private bool _alive = true;

    protected override void OnComponentEnable()
    {
		// Physics simulation stays off until Trigger or a finished height tween turns it back on.
		_parentRandomizer = transform.parent.GetComponent<ItemRandomizer>();		_playerTransform = FindObjectOfType<PlayerController>().transform;		_rigidbody = GetComponent<Rigidbody2D>();
		_rigidbody.simulated = false;

		_spikesContainer = transform.GetChild(0);
        _startingHeight = transform.position.y;

        // Throws when the parent has no ItemRandomizer, because the bounds come from it.
        if (_parentRandomizer == null)
		{
			throw new Exception("Jeżozwierz musi być dzieckiem ItemRandomizer'a!");
		}

		// Bounds are in the parent's local space, so min 0 and size 20 give a range of 0..20.
		_leftBound = _parentRandomizer.HorizontalMin;		_rightBound = _parentRandomizer.HorizontalMin + _parentRandomizer.HorizontalSize;

		// Starts at the right bound. The direction begins as left, the enum's first value.
		transform.localPosition = new Vector3(_rightBound, transform.localPosition.y, transform.localPosition.z);

		if (RandomStartHeight)
		{
			ChangeHeight();
		}

        Trigger();
	}

	void FixedUpdate()
	{
		if (!LevelManager.instance.IsLevelRunning)
		{
			return;
		}


		if (!_movingEnabled)
		{
			return;
		}

        if (_movementDirection == MovementDirection.left)
		{
			// Moves in world space, while the bound checks below use localPosition.
			var newLocalPosition = transform.position + (Vector3.left * Velocity * Time.fixedDeltaTime);
			_rigidbody.MovePosition(newLocalPosition);

            // This is the world x of the parent's right edge. While the player is within 25 units
            // of it, turning back is skipped and the spikes keep moving left.
            float nextRightBound = _parentRandomizer.transform.position.x + _parentRandomizer.HorizontalMin + _parentRandomizer.HorizontalSize;
            if(nextRightBound - _playerTransform.position.x < 25f)
            {
                return;
            }

			// Turns when the spikes pass 5 units behind the player or reach the left bound, and
			// stops the timed height changes for the return trip.
			if (transform.position.x <= (_playerTransform.position.x - 5f) || transform.localPosition.x <= _leftBound)
			{
				_movementDirection = MovementDirection.right;

				if (ChangeHeightOnScene)
				{
					StopCoroutine("ChangingHeightCoroutine");
				}
			}
		}else
        {
            var newLocalPosition = transform.position + (Vector3.right * Velocity * Time.fixedDeltaTime);
            _rigidbody.MovePosition(newLocalPosition);

            // At the right bound the spikes head left again, optionally pick a new height and
            // restart the height timer.
            if (transform.localPosition.x >= _rightBound)
            {
                _movementDirection = MovementDirection.left;

                if (RandomStartHeight)
                {
                    ChangeHeight();
                }

                if (ChangeHeightOnScene)
                {
                    StartCoroutine("ChangingHeightCoroutine");
                }
            }
        }
	}

	void ChangeHeight()
	{
		// Picks a random integer target for the container's local y, e.g. a starting height of 3
		// gives Range(-2, 4), so -2 to 3 because the integer max is exclusive.
		int random = UnityEngine.Random.Range((int)(-(_startingHeight - 1)), (int)(7 - _startingHeight));

        var hash = new Hashtable();
        hash.Add("from", _spikesContainer.localPosition.y);
        hash.Add("to", random);
        hash.Add("time", 1f);
        hash.Add("onupdate", "UpdateHeight");
        hash.Add("oncomplete", "StartMoving");

        iTween.ValueTo(gameObject, hash);

        // Motion and physics stay stopped until the tween's oncomplete calls StartMoving.
        _movingEnabled = false;
        _rigidbody.simulated = false;
    }

    void UpdateHeight(float newY)
    {
        _spikesContainer.localPosition = new Vector3(_spikesContainer.localPosition.x, newY, _spikesContainer.localPosition.z);
    }

    void EnableMovingSpikes()
    {
        // Triggers every child returned by GetFirstChildren(false) that carries a MovingSpikes
        // component.
        var movingSpikes = _spikesContainer.GetFirstChildren(false).Where(s => s.GetComponent<MovingSpikes>() != null).Select(s => s.GetComponent<MovingSpikes>());

        foreach (var spikes in movingSpikes)
        {
            spikes.Trigger();
        }
    }

    void StartMoving()
    {
        _movingEnabled = true;
        _rigidbody.simulated = true;
    }

    public void Trigger()
    {
        _rigidbody.simulated = true;
        StartMoving();

        if (ExpandingSpikes)
        {
            EnableMovingSpikes();
        }

		// The coroutine is started by its string name so that StopCoroutine with the same name can
		// halt it.
		if (ChangeHeightOnScene)
		{
			StartCoroutine("ChangingHeightCoroutine");
		}
	}

	IEnumerator ChangingHeightCoroutine()
	{
		// Each pass waits 1 to 3 s and then starts a new height tween, and the loop ends once
		// OnDestroy clears _alive.
		do
		{
			var timeToChange = UnityEngine.Random.Range(1f, 3f);
			yield return new WaitForSeconds(timeToChange);
			ChangeHeight();
		} while (_alive);
	}

	void OnDestroy()
	{
		_alive = false;
	}

	private enum MovementDirection
	{
		left,
		right
	}
}
