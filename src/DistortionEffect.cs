/*
 * Runs a timed animation, started by the D key or by RunAnim, that grows a sprite from zero to
 * maxScale while fading the material's _BumpAmt from 0.2 to 0.
 */
using System.Collections;
using UnityEngine;

public class DistortionEffect : MonoBehaviour
{
    public Transform spriteTr;
    public SpriteRenderer diffSprite;

    public float animTime = 0.5f;
    public float maxScale = 2f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            StartCoroutine(Anim());
        }
    }

    public void RunAnim()
    {
        StartCoroutine(Anim());
    }

    /// <summary>
    /// Both values follow timer / animTime, so with animTime 0.5 and timer 0.25 the scale is 1 (for
    /// maxScale 2) and _BumpAmt is 0.1. Lerp clamps its input, so an overshooting last frame still
    /// ends at maxScale and 0.
    /// </summary>
    IEnumerator Anim()
    {
        Debug.Log("Anim");
        float timer = 0;

        while (timer < animTime)
        {
            timer += Time.deltaTime;

            float tmpScale = Mathf.Lerp(0f, maxScale, timer / animTime);

            spriteTr.localScale = new Vector3(tmpScale, tmpScale, 1f);

            // Reading renderer.material gives this renderer its own material instance, so other
            // sprites sharing the material are not affected.
            diffSprite.material.SetFloat("_BumpAmt", Mathf.Lerp(0.2f, 0f, timer / animTime));

            yield return null;
        }
    }
}
