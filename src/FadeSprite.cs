/*
 * Fades a SpriteRenderer's alpha through iTween tweens that call setAlpha by name on each step. If
 * _onMessage is set, Start subscribes FadeOut to the Messenger event named by _message, so a
 * broadcast of that name fades the sprite out. Fades use unscaled time and go between 0 and
 * _maxAlpha / 255.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class FadeSprite : MonoBehaviour
{
    [SerializeField]
    private float _fadeTime;
    [SerializeField]
    private float _maxAlpha;
    /// <summary>
    /// When true, Start registers FadeOut as a listener for the _message event.
    /// </summary>
    [SerializeField]
    private bool _onMessage;
    [SerializeField]
    private string _message;

    private SpriteRenderer _sprite;

    public float FadeTime { get { return _fadeTime; } }

    private void Start()
    {
        _sprite = GetComponent<SpriteRenderer>();
        if (_onMessage)
        {
            Messenger.AddListener(_message, FadeOut);
        }
    }

    public bool Visible()
    {
        // Calls Start so the renderer is cached even before Unity has run it.
        Start();
        return _sprite.color.a != 0;
    }

    public void FadeOut()
    {
        // ignoretimescale makes the fade advance even while Time.timeScale is 0.
        iTween.ValueTo(gameObject, iTween.Hash(
                "from", _maxAlpha / 255f,
                "to", 0f,
                "time", _fadeTime,
                "easetype", "linear",
                "ignoretimescale", true,
                "onupdate", "setAlpha"
            )
        );
    }

    public void FadeIn()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0f,
                "to", _maxAlpha / 255f,
                "time", _fadeTime,
                "easetype", "linear",
                "ignoretimescale", true,
                "onupdate", "setAlpha"
            )
        );
    }

    public void setAlpha(float newAlpha)
    {
        var c = _sprite.color;
        c.a = newAlpha;
        _sprite.color = c;
    }
}
