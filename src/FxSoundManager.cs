/*
 * Plays one-shot sound effects for gameplay and menus through a single shared instance, each gated
 * by the fx setting on GameManager. Coin pickups use their own audio source, whose pitch is set
 * from a per-height table before each shot. Every other effect plays on this object's AudioSource,
 * either at once or after a delay through Invoke. The PlayerHitUpOrDown message supplies the delay
 * for its hit sound.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class FxSoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys its GameObject.
    /// </summary>
    public static FxSoundManager instance;

    public AudioSource coinsAudioSource;
    public AudioSource fxAudioSource;
    public AudioSource projectileFlyFxAudioSource;
    public AudioSource ShipFxAudioSource;

    /// <summary>
    /// Holds the clip for a pending PlayCurrentAC. Only one clip is held, so a second delayed call
    /// before the first fires makes both invocations play the newer clip.
    /// </summary>
    private AudioClip currentAC;

    [Header("Global sfx")]
    public AudioClip coinPickUp;
    public AudioClip specialCoinPickUp;
    public AudioClip bonusPickUp;
    public AudioClip bonusUse;
    public AudioClip playerHitUpOrDown;
    public AudioClip playerHitObstacle;
    public AudioClip playerHitNumberCube;
    public AudioClip playerHitAdversity;
    public AudioClip engineStart;
    public AudioClip measurmentCorrectAnswer;

    [Header("GUI sfx")]
    public AudioClip starFind;
    public AudioClip starFail;
    public AudioClip fourthStarFind;
    public AudioClip guiClick;

    /// <summary>
    /// Pitch multipliers indexed by coin height. Valid heights are 0 to 8, index 4 keeps normal
    /// pitch, and height 0 plays at 0.67.
    /// </summary>
    public float[] coinPercentage = { 0.67f, 0.74f, 0.83f, 0.94f, 1f, 1.12f, 1.25f, 1.33f, 1.49f};
    public float[] specialPercentage = { 0.67f, 0.74f, 0.83f, 0.94f, 1f, 1.12f, 1.25f, 1.33f, 1.49f};

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            // Returning here keeps a destroyed duplicate from touching the audio sources.
            return;            
        }

        // Replaces any inspector value with this object's AudioSource, which RequireComponent
        // guarantees.
        fxAudioSource = GetComponent<AudioSource>();
        if(fxAudioSource == null)
        {
            Debug.LogError("Nie znaleziono AudioSource");
        }
    }

    void Start()
    {
        Messenger.AddListener<float>(Message.PlayerHitUpOrDown, OnPlayerHitUpOrDown);
    }

    public void PlayFxOnce(AudioClip ac)
    {
        if (GameManager.instance.fx && ac != null)
        {
            fxAudioSource.PlayOneShot(ac);
        }
    }

    public void PlayFxOnce(AudioClip ac, float delay)
    {
        if (GameManager.instance.fx && ac != null)
        {
            currentAC = ac;
            // The fx setting is checked now and again when PlayCurrentAC runs, so turning fx off
            // during the delay silences the sound.
            Invoke("PlayCurrentAC", delay);
        }
    }

    void PlayCurrentAC()
    {
        PlayFxOnce(currentAC);
    }

    public void PickUpCoin(Enums.CoinType ct, int coinHeight)
    {
        if(ct == Enums.CoinType.normal)
        {
            PlayCoinWithPitch(coinHeight);
        }
        else
        {
            PlaySpecialCoinWithPitch(coinHeight);
        }
    }

    public void PlayCoinWithPitch(int height)
    {
        float basicMusicPitch = 1f;
        // The height indexes the table directly, so a value outside 0 to 8 throws; height 6, for
        // example, gives pitch 1.25.
        SetPitch(basicMusicPitch * coinPercentage[height]);
        PlayCoinOnce(coinPickUp);
    }

    public void PlaySpecialCoinWithPitch(int height)
    {
        float basicMusicPitch = 1f;
        SetPitch(basicMusicPitch * specialPercentage[height]);
        PlayCoinOnce(specialCoinPickUp);
    }

    public void PlayCoinOnce(AudioClip ac)
    {
        if (GameManager.instance.fx && ac != null)
        {
            coinsAudioSource.PlayOneShot(ac);
        }
    }

    /// <summary>
    /// The pitch stays on coinsAudioSource until the next coin call changes it.
    /// </summary>
    public void SetPitch(float newPitch)
    {
        coinsAudioSource.pitch = newPitch;
    }

    public void PickUpBonus()
    {
        PlayFxOnce(bonusPickUp);
    }

    public void UseBonus()
    {
        PlayFxOnce(bonusUse);
    }

    public void OnPlayerHitUpOrDown(float time)
    {
        PlayFxOnce(playerHitUpOrDown, time);
    }

    internal void PlayerHitObstacle(string tag)
    {
        switch (tag)
        {
            case Tag.TowerRock:
                PlayFxOnce(playerHitObstacle);
                break;
            case Tag.NumberCube:
                PlayFxOnce(playerHitNumberCube);
                break;
            case Tag.Adversity:
                PlayFxOnce(playerHitAdversity);
                break;
            // Any unrecognised tag falls back to the obstacle-hit clip.
            default:
                PlayFxOnce(playerHitObstacle);
                break;
        }
    }

    public void StarFind()
    {
        PlayFxOnce(starFind);
    }

    public void FourthStarFind()
    {
        PlayFxOnce(fourthStarFind);
    }

    public void StarFail()
    {
        PlayFxOnce(starFail);
    }

    public void StartEngine()
    {
        PlayFxOnce(engineStart);
    }

    public void MeasurmentCorrectAnswer()
    {
        PlayFxOnce(measurmentCorrectAnswer);
    }

    internal void OnButtonClick()
    {
        PlayFxOnce(guiClick);
    }
}
