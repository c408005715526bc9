/*
 * Abstract base for tutorials started through ITriggerable. Trigger pauses the level prefab and
 * plans, caches the frame's movement handler, raises the focus objects and then calls the
 * subclass's OnTutorialStart. Subclasses call ShowMoveTutorial to play a ghost hint toward a
 * position from 1 to 9, SetStage to change which focus objects are raised, and the Kabina helpers
 * to dim and restore the cabin mesh. EndTutorial resumes play and drops focus one second later.
 * ShowMoveTutorial reads _frameScript, which is set only when Trigger runs.
 */
using System.Collections;
using UnityEngine;

public abstract class TutorialController : MonoBehaviour, ITriggerable
{
    public FrameGhost FrameGhost;
    public RectTransform Frame;
    public MeshRenderer KabinaMesh;

    private VerticalMovementHandlerController _frameScript;
    /// <summary>
    /// The position the current hint points at, compared against each selection.
    /// </summary>
    private int _destinatePosition;
    /// <summary>
    /// Starts null, so before SetStage only focus objects with an empty Stage are raised.
    /// </summary>
    private string _stage;

    public void Trigger()
    {
        StartTutorial();
    }

    protected void SetStage(string stageName)
    {
        _stage = stageName;
        SetFocus();
    }

    private void StartTutorial()
    {
        LevelPrefabManager.instance.PauseLevelPrefab();
        PlanManager.instance.TogglePausePlans(true);

        _frameScript = Frame.GetComponent<VerticalMovementHandlerController>();
        SetFocus();

        OnTutorialStart();
    }

    private void SetFocus()
    {
        var focusObjects = FindObjectsOfType<TutorialFocusObject>();
        foreach (var focusObject in focusObjects)
        {
            focusObject.GetFocus(_stage);
        }
    }

    protected void EndTutorial()
    {
        LevelPrefabManager.instance.ResumeLevelPrefab();
        PlanManager.instance.TogglePausePlans(false);
        Invoke("DelayedRemoveFocus", 1f); // delay because tutorials rely on coins getting colliding with cube - no delay could stop it 
    }

    private void DelayedRemoveFocus()
    {
        var focusObjects = FindObjectsOfType<TutorialFocusObject>();
        foreach (var focusObject in focusObjects)
        {
            focusObject.RemoveFocus();
        }
    }

    protected void ShowMoveTutorial(int destinatePosition)
    {
        // Standard movement plays the drag hint from the frame's current x. Other movement types
        // play the tap hint at the destination.
        if (GameManager.instance.currentUserProgress.userSettings.movementType == Enums.PlayerMovementType.standard)
        {
            FrameGhost.StartAnimation(
                startPosition: Frame.anchoredPosition,
                endPosition: GetFrameGhostDestinatePosition(destinatePosition));
        }
        else
        {
            FrameGhost.StartAnimationTap(GetFrameGhostDestinatePosition(destinatePosition));
        }
        _destinatePosition = destinatePosition;

        // This listener is removed on every selection and re-added here after a wrong one, so the
        // hint repeats until the correct position is chosen.
        Messenger.AddListener<int>(Message.PlayerPositionSelected, OnPlayerPositionSelected);
    }

    private void OnPlayerPositionSelected(int position)
    {
        if (GameManager.instance.currentUserProgress.userSettings.movementType == Enums.PlayerMovementType.standard)
        {
            FrameGhost.StopAnimation();
        }
        else
        {
            FrameGhost.StopAnimationTap();
        }
        Messenger.RemoveListener<int>(Message.PlayerPositionSelected, OnPlayerPositionSelected);

        // A wrong selection restarts the hint toward the same destination.
        if (position != _destinatePosition)
        {
            ShowMoveTutorial(_destinatePosition);
        }
    }

    private Vector2 GetFrameGhostDestinatePosition(int kalkuliloPosition)
    {
        // Maps position 1 to 9 onto the frame's x bounds. For example, 5 gives 0.5, the midpoint
        // of LeftBound and RightBound. InverseLerp clamps, so positions outside the range land on
        // a bound.
        float lerpValue = Mathf.InverseLerp(1, 9, kalkuliloPosition);
        float xPosition = Mathf.Lerp(_frameScript.LeftBound, _frameScript.RightBound, lerpValue);

        return new Vector2(xPosition, Frame.anchoredPosition.y);
    }

    protected void KabinaFadeIn()
    {
        var parameters = new Hashtable();
        parameters.Add("from", 1);
        // Tweens the grey level from 1 down to 0.208 over one second; KabinaFadeOut runs the
        // reverse.
        parameters.Add("to", 0.208f);
        parameters.Add("time", 1f);
        parameters.Add("onupdate", "KabinaSetColor");
        iTween.ValueTo(gameObject, parameters);
    }

    protected void KabinaFadeOut()
    {
        var parameters = new Hashtable();
        parameters.Add("from", 0.208f);
        parameters.Add("to", 1);
        parameters.Add("time", 1f);
        parameters.Add("onupdate", "KabinaSetColor");
        iTween.ValueTo(gameObject, parameters);
    }

    private void KabinaSetColor(float colorFloat)
    {
        // Uses equal RGB for a grey tint, and the three-argument Color constructor sets alpha to
        // 1.
        KabinaMesh.material.SetColor("_Color", new Color(colorFloat, colorFloat, colorFloat));    
    }

    protected abstract void OnTutorialStart();
}
