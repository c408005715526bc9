/*
 * Plays button click sounds. Ordinary clicks go through FxSoundManager's click clip, while main
 * menu clicks play this object's own AudioSource; both play only when fx is on.
 */
using UnityEngine;

public class GUISoundManager : MonoBehaviour
{
    public static GUISoundManager instance;

    AudioSource audioSource;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        audioSource = GetComponent<AudioSource>();
    }

    public void PlayOnClickSound()
    {
        FxSoundManager.instance.OnButtonClick();
    }
    public void MainMenuPlayOnClickSound()
    {
        PlayFxOnce();
    }

    private void PlayFxOnce()
    {
        if (GameManager.instance.fx)
        {
            audioSource.Play();
        }
    }
    
}
