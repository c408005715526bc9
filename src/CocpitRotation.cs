/*
 * Tilts the camera about x according to the player's height. Each PlayerMoved message recomputes a
 * target angle from RotationRatioCurve. Update eases the current angle toward it and queues the
 * difference with the required CameraTransformManager. OnPrepareLevel sets the player, the manager
 * and the start angle that both methods rely on.
 */
using UnityEngine;

[RequireComponent(typeof(CameraTransformManager))]
public class CocpitRotation : LevelComponent {
    public AnimationCurve RotationRatioCurve;
    public float RotationToPlayerPositionAspect;
    public float _dampingRate;
    public bool InverseRotationDirection;

    private float _startingRotation;
    private float _desiredRotation;

    private PlayerController _player;
    private CameraTransformManager _transformManager;

    private void Update() {
        var velocity = 0f;
        var value = transform.localRotation.eulerAngles.x;
        // Angles above 180 are made negative so SmoothDamp does not take the long way round, for
        // example from 350 to 10. The 360 offset this leaves in change does no harm, because Euler
        // angles wrap.
        value = value > 180f ? value - 360f : value;
        value = Mathf.SmoothDamp(value, _desiredRotation, ref velocity,_dampingRate);
        var change = value - transform.localRotation.eulerAngles.x;
        if (change != 0) {
            _transformManager.ChangeRotationBy(new Vector3(change, 0, 0));
        }
    }

    private void PlayerMoved() {
        var horizontalPositionValue =
            Mathf.InverseLerp(0, 8, _player.transform.localPosition.y);
        var rateToChangeRotation = RotationRatioCurve.Evaluate(horizontalPositionValue);
        // Example: at player y 4 the curve input is 0.5 and the sign is +1. At y 6 the input is
        // 0.75 and the sign flips to -1.
        var rotationDirectionMultiplier = _player.transform.localPosition.y <= 5 ? 1 : -1;
        if (InverseRotationDirection) {
            rotationDirectionMultiplier *= -1;
        }

        _desiredRotation = _startingRotation + rateToChangeRotation * RotationToPlayerPositionAspect *
            rotationDirectionMultiplier;
    }

    protected override void OnPrepareLevel() {
        Messenger.AddListener(Message.PlayerMoved, PlayerMoved);
        _player = FindObjectOfType<PlayerController>();
        _transformManager = GetComponent<CameraTransformManager>();

        _startingRotation = transform.localRotation.eulerAngles.x;
        _desiredRotation = _startingRotation;
    }
}
