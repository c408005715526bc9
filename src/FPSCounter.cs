/*
 * Counts the frames drawn each second; AverageFPS is the rate over the last full second.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    public int AverageFPS { get; private set; }

    int _frames;
    float _timer;

    void Update()
    {
        _frames++;
        _timer += Time.unscaledDeltaTime;
        if (_timer >= 1f)
        {
            AverageFPS = Mathf.RoundToInt(_frames / _timer);
            _frames = 0;
            _timer = 0f;
        }
    }
}
