/*
 * While focused, raises the sorting order of every child SpriteRenderer, inactive ones included,
 * by 350, and restores the saved orders on removal. An empty Stage matches every stage. Otherwise
 * focus is granted only for a matching stage name and removed for any other.
 */
using UnityEngine;

public class TutorialFocusObject : MonoBehaviour
{
    public string Stage;

    private SpriteRenderer[] _renderers;
    private int[] _originalOrdesrInLayer;
    private bool _hasFocus = false;

    private void Start()
    {
        // Renderers are collected once here, so ones added later are never raised.
        _renderers = GetComponentsInChildren<SpriteRenderer>(true);
        _originalOrdesrInLayer = new int[_renderers.Length];
    }

    public void GetFocus(string stage = "")
    {
        if (Stage == string.Empty || Stage == stage)
        {
            // The guard stops the order from being raised twice and stops the saved originals from
            // being overwritten with raised values.
            if (!_hasFocus)
            {
                for (int i = 0; i < _renderers.Length; i++)
                {
                    // Skips renderers destroyed since Start; their saved slots stay unused.
                    if (_renderers[i] != null)
                    {
                        _originalOrdesrInLayer[i] = _renderers[i].sortingOrder;
                        _renderers[i].sortingOrder = _renderers[i].sortingOrder + 350;
                    }
                }

                _hasFocus = true;
            }
        }
        else
        {
            if (_hasFocus)
            {
                RemoveFocus();
            }
        }
    }

    public void RemoveFocus()
    {
        if (!_hasFocus)
        {
            return;
        }

        for (int i = 0; i < _renderers.Length; i++)
        {
            if (_renderers[i] != null)
            {
                _renderers[i].sortingOrder = _originalOrdesrInLayer[i];
            }
        }

        _hasFocus = false;
    }
}
