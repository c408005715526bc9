/*
 * Plays this object's AudioSource when a level starts, only if music is enabled in GameManager,
 * and stops it on request through one shared instance.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class LevelMusic : LevelComponent {

    public static LevelMusic instance;
    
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
    }
    
    protected override void OnLevelStart()
    {
        if(GameManager.instance.music)
            GetComponent<AudioSource>().Play();
    }

    internal void StopMusic()
    {
        GetComponent<AudioSource>().Stop();
    }
}
