/*
 * Runs an ITriggerable target's Trigger after a difficulty-dependent delay once the player enters,
 * then removes itself.
 */
using System;
using UnityEngine;

public class Trigger : MonoBehaviour
{
    public MonoBehaviour TriggeredObject;
    public float Delay;
    public float easyDelay;
    public float mediumDelay;
    Enums.Difficulty _difficulty;
    /// <summary>
    /// Looked up with GetComponent on every access rather than cached.
    /// </summary>
    private ITriggerable Triggerable { get { return TriggeredObject.GetComponent<ITriggerable>(); } }

    /// <summary>
    /// Throws at load if a set target lacks ITriggerable. Difficulty is read from PlayerPrefs once,
    /// using stored value 1 when the key is missing.
    /// </summary>
    void Awake()
    {
        if (TriggeredObject != null && Triggerable == null)
        {
            throw new Exception("TriggeredObject has to implement ITriggerable interface");
        }
        _difficulty = (Enums.Difficulty)PlayerPrefs.GetInt("Difficulty", 1);
    }

    /// <summary>
    /// easy uses easyDelay, normal uses mediumDelay and any other difficulty uses Delay; only
    /// objects tagged Player schedule the call.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        float myDelay;
        if (_difficulty == Enums.Difficulty.easy)
        {
            myDelay = easyDelay;
        }
        else if (_difficulty == Enums.Difficulty.normal)
        {
            myDelay = mediumDelay;
        }
        else{
            myDelay = Delay;
        }
        switch (other.gameObject.tag)
        {
            case Tag.Player:
                Invoke("DoTrigger", myDelay);
                break;
        }
    }

    /// <summary>
    /// Destroying the trigger after it fires keeps later entries from firing it again.
    /// </summary>
    void DoTrigger()
    {
        Triggerable.Trigger();
        Destroy(gameObject);
    }
}
