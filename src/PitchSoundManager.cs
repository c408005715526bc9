/*
 * Raises the pitch of this object's AudioSource in proportion to a percentage through one shared
 * instance, and stops it on request. The AudioSource is fetched in OnPrepareLevel, so ChangePitch
 * and StopAudioSource need that step to have run first.
 */
using UnityEngine;

public class PitchSoundManager : LevelComponent {

    public static PitchSoundManager instance;
    private AudioSource _audioSource;
    private AudioClip _myClip;
    private int _lengthSamples;
    private int _samplePosition;
    private int _sampleRate;
    private int _freq = 44100;
    public float _length = 10f;
    public int _channels = 1;
    public float _frequency = 261.626f;
    public float _frequencyMax = 523.251f;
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

    public void ChangePitch(float percentage)
    {
        // Sound plays when fx is on, or when no GameManager exists at all.
        if(GameManager.instance != null && GameManager.instance.fx == false)
        {
            return;
        }
        // Pitch is 1 plus percentage times (_frequencyMax - _frequency) / _frequency. With the
        // default fields that ratio is about 1, so percentage 0 gives pitch 1, 0.5 about 1.5 and 1
        // about 2.
        _audioSource.pitch = percentage * (_frequencyMax - _frequency) / _frequency + 1;
        if (_audioSource.isPlaying == false)
        {
            // Playback is started once and then only re-pitched on later calls.
            _audioSource.Play();
        }
    }

    public void StopAudioSource()
    {
        _audioSource.Stop();
    }

    protected override void OnPrepareLevel()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    private void OnAudioRead(float[] data)
    {
        for (int i = 0; i < data.Length; i++)
        {
            float t = Mathf.PI * 2 * _frequency * _samplePosition / _sampleRate;
            data[i] = Mathf.Sin(t);
            _samplePosition = _samplePosition + 1;
        }
    }

    private void OnAudioSetPosition(int newPosition)
    {
        _samplePosition = newPosition;
    }
    
}
