/*
 * One shop slot. SetPowerupItem fills the icon, price text and type from a PowerUpUnlock and
 * enables the button, starting a highlight when the item is new. BuyItem passes the type, sprite
 * and price text to ShopManager's confirmation window.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static Enums;

public class ShopItemButton : MonoBehaviour
{
    public PowerUpType powerUpType;

    public Image img;
    public Text price;
    public Button button;
    public Image newItemFrame;
    public Color pulseColor;

    public float animTime = 1f;

    public void SetPowerupItem(PowerUpUnlock powerupUnlock, bool isNew)
    {
        powerUpType = powerupUnlock.powerUpType;
        img.sprite = powerupUnlock.powerupIcon;
        // The price is kept as text; ShopManager parses it back to an int when the confirmation
        // window opens.
        price.text = powerupUnlock.price.ToString();
        button.interactable = true;

        if (isNew)
            StartNewItemAnim();
    }

    public void BuyItem()
    {
        ShopManager.instance.ShowConfirmationWindow(powerUpType, img.sprite, price.text);
    }

    public void StartNewItemAnim()
    {
        newItemFrame.gameObject.SetActive(true);
        StartCoroutine(AnimateNewItemImage());
    }

    private IEnumerator AnimateNewItemImage()
    {
        float timer = 0f;
        // Each pulse returns to the colour the frame had when the animation began.
        Color startColor = newItemFrame.color;

        for (int i = 0; i < 5; i++)
        {
            timer = 0f;
            // Each leg lasts animTime seconds. With animTime 1 the effect runs about eleven
            // seconds: five round trips plus one final fade to pulseColor, after which the frame
            // is hidden.
            while (timer < animTime)
            {
                timer += Time.deltaTime;
                newItemFrame.color = Color.Lerp(startColor, pulseColor, timer / animTime);
                yield return null;
            }

            timer = 0f;
            while (timer < animTime)
            {
                timer += Time.deltaTime;
                newItemFrame.color = Color.Lerp(pulseColor, startColor, timer / animTime);
                yield return null;
            }
        }

        timer = 0f;
        while (timer < animTime)
        {
            timer += Time.deltaTime;
            newItemFrame.color = Color.Lerp(startColor, pulseColor, timer / animTime);
            yield return null;
        }

        newItemFrame.gameObject.SetActive(false);
    }
}
