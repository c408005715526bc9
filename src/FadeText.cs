/*
 * Does for a UI Text what the sprite fader does for a SpriteRenderer: tweens its alpha with iTween
 * between 0 and _maxAlpha / 255 over _fadeTime on unscaled time, with setAlpha called by name each
 * step. With _onMessage set, Start subscribes FadeOut to the Messenger event named by _message.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FadeText : MonoBehaviour {
    [SerializeField]
    private float _fadeTime;
    [SerializeField]
    private float _maxAlpha;
    [SerializeField]
    private bool _onMessage;
    [SerializeField]
    private string _message;

    private Text _text;

    public float FadeTime { get { return _fadeTime; } }

    private void Start() {
        _text = GetComponent<Text>();

        if (_onMessage) {
            Messenger.AddListener(_message, FadeOut);
        }
    }

    public bool Visible() {
        // Calls Start so _text is cached even if Unity has not run Start yet.
        Start();
        return _text.color.a != 0;
    }

    public void FadeOut() {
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

    public void FadeIn() {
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

    public void setAlpha(float newAlpha) {
        // Only alpha changes; the text keeps its RGB color.
        var c = _text.color;
        c.a = newAlpha;
        _text.color = c;
    }
}
