/*
 * Fades a UI Image between alpha 0 and a configured maximum using an iTween value tween. iTween
 * calls setAlpha by name on every update, passing the interpolated alpha, and setAlpha writes it
 * into the image color while keeping RGB. The maximum alpha is set in 0..255 units and divided by
 * 255 before tweening, so 128 becomes about 0.502.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class FadeImage : MonoBehaviour
{
    /// <summary>
    /// Default duration in seconds for the parameterless FadeIn and FadeOut.
    /// </summary>
    [SerializeField]
    private float _fadeTime;
    /// <summary>
    /// Peak alpha in 0..255 units, not 0..1.
    /// </summary>
    [SerializeField]
    private float _maxAlpha;
    private Image _image;

    public float FadeTime { get { return _fadeTime; } }


    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    public bool Visible() {
        // Re-runs Awake so the image is cached even if this is called before Unity has run Awake.
        Awake();
        return _image.color.a != 0;
    }

    public void FadeOut()
    {
        if(this.gameObject == null)
        {
            return;
        }

        // The "onupdate" value must match the setAlpha method name exactly, since iTween finds it
        // by name; unlike the sprite and text faders, no ignoretimescale option is passed here.
        iTween.ValueTo(gameObject, iTween.Hash(
                "from", _maxAlpha / 255f,
                "to", 0f,
                "time", _fadeTime,
                "easetype", "linear",
                "onupdate", "setAlpha"
            )
        );
    }

    public void FadeIn()
    {
        if (this.gameObject == null)
        {
            return;
        }

        iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0f,
                "to", _maxAlpha / 255f,
                "time", _fadeTime,
                "easetype", "linear",
                "onupdate", "setAlpha"
            )
        );
    }
    /// <summary>
    /// Same fade as FadeOut() but with a caller-chosen duration instead of _fadeTime.
    /// </summary>
    public void FadeOut(float time)
    {
        if (this.gameObject == null)
        {
            return;
        }

        iTween.ValueTo(gameObject, iTween.Hash(
                "from", _maxAlpha / 255f,
                "to", 0f,
                "time", time,
                "easetype", "linear",
                "onupdate", "setAlpha"
            )
        );
    }

    public void FadeIn(float time)
    {
        if (this.gameObject == null)
        {
            return;
        }

        iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0f,
                "to", _maxAlpha / 255f,
                "time", time,
                "easetype", "linear",
                "onupdate", "setAlpha"
            )
        );
    }

    public void setAlpha(float newAlpha)
    {
        // Skips the update when no image was cached, so a tween step arriving before Awake changes
        // nothing.
        if (_image != null)
        {
            var c = _image.color;
            c.a = newAlpha;
            _image.color = c;
        }
    }
}
