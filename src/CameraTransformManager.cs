/*
 * Gathers the position and rotation offsets that several camera components submit during Update,
 * and applies them together in LateUpdate, so none of them overwrites another. ChangePositionBy
 * and ChangeRotationBy queue raw deltas. ChangePosition and ChangeRotation turn an absolute target
 * into a delta against the current local transform. Both queues are emptied every LateUpdate, and
 * on paused frames they are dropped without being applied.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraTransformManager : MonoBehaviour {
    private List<Vector3> _positionChangeVectors;
    private List<Vector3> _rotationChangeVectors;

    void Start() {
        _positionChangeVectors = new List<Vector3>();
        _rotationChangeVectors = new List<Vector3>();
    }

    private void LateUpdate() {
        // While the game is paused, queued deltas are thrown away rather than kept, so nothing
        // piled up during the pause makes the camera jump on resume.
        if (Time.timeScale == 0) {
            _positionChangeVectors.Clear();
            _rotationChangeVectors.Clear();
            return;
        }

        foreach (var positionChangeValue in _positionChangeVectors) {
            transform.localPosition += positionChangeValue;
        }

        // Rotations are summed first and applied in one Euler conversion. For example, queued
        // (1,0,0) and (2,0,0) turn local x by 3 degrees.
        var rotationChangeValue = Vector3.zero;
        foreach (var rotationChangeV in _rotationChangeVectors) {
            rotationChangeValue += rotationChangeV;
        }

        transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + rotationChangeValue);

        _positionChangeVectors.Clear();
        _rotationChangeVectors.Clear();
    }

    public void ChangePositionBy(Vector3 position) {
        if (position != Vector3.zero) {
            _positionChangeVectors.Add(position);
        }
    }

    public void ChangeRotationBy(Vector3 rotationEuler) {
        if (rotationEuler != Vector3.zero) {
            _rotationChangeVectors.Add(rotationEuler);
        }
    }


    public void ChangePosition(Vector3 position) {
        var desiredPosition = position - transform.localPosition;
        if (desiredPosition != Vector3.zero) {
            _positionChangeVectors.Add(desiredPosition);
        }
    }

    public void ChangeRotation(Vector3 rotationEuler) {
        var desiredRotation = rotationEuler - transform.localRotation.eulerAngles;
        if (desiredRotation != Vector3.zero) {
            _rotationChangeVectors.Add(desiredRotation);
        }
    }
}
