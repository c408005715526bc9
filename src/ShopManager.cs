/*
 * Runs the pre-level power-up shop and signals through Finished when the level may start. On
 * preparation it either shows the shop or, when the shop is off or has nothing to offer, sets
 * Finished after a short delay. Items come from the user's unlockInShop list through
 * PowerupShopUnlocker. A click opens the confirmation window, and BuyAndCloseWindow deducts coins,
 * broadcasts PlayerGotPowerUp for the chosen type and closes it. Panels fade through CanvasGroup
 * coroutines, and several steps run through Invoke by method name, so those names must stay
 * stable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Enums;

public class ShopManager : LevelComponent
{
    /// <summary>
    /// Singleton assigned in Awake; any later duplicate destroys its own GameObject.
    /// </summary>
    public static ShopManager instance;

    public bool ShopIsAvailable = true;

    public float showTime = 0.5f;
    public float hideTime = 0.5f;
    public float animTime = 1f;

    public Animator ShopPanelAnimator;
    public Text coinsText;

    public List<ShopItemButton> items;
    public List<ShopItemButton> newItems;
    private int availableItemsCount;
    /// <summary>
    /// Written by ShowConfirmationWindow and read by BuyAndCloseWindow, so the window has to open
    /// before a purchase.
    /// </summary>
    private PowerUpType selectedItem;
    private int selectedPrice;
    /// <summary>
    /// Once set, further buy calls return at once and StartLevel skips its hide trigger; nothing in
    /// this class clears it.
    /// </summary>
    private bool itemWasBought = false;
    public Sprite randomSprite;
    public Color enableColor;

    // powerup details
    [Header("Confirmation window")]
    public CanvasGroup confirmationPanel;
    public Image confImage;
    public Text confText;

    public CanvasGroup itemContainerPanel;
    public CanvasGroup backgroundImage;
    public Text confCoinsText;
    public Color pulseColor;

    /// <summary>
    /// Becomes true only in StartCountdown.
    /// </summary>
    public bool Finished { get; private set; }

    private void Awake()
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

    protected override void OnPrepareLevel()
    {
        if (ShopIsAvailable)
        {
            ShowShop();
        }
        else
        {
            if (PowerupShopUnlocker.instance != null)
            {
                // An unlock attempt still runs with the shop off; the returned type is ignored
                // here.
                PowerupShopUnlocker.instance.TryUnlockNewItem();
            }

            // Every path that skips the shop sets Finished after 0.2 s.
            Invoke("StartCountdown", 0.2f);
            ShopPanelAnimator.gameObject.SetActive(false);
        }
    }

    private void ShowShop()
    {
        // manager nie istnieje, bo włączona jest wersja bez sklepu
        if (PowerupShopUnlocker.instance == null) {
            Invoke("StartCountdown", 0.2f);
            ShopPanelAnimator.gameObject.SetActive(false);
            return;
        }

        // The type returned here is what SetAvailableItem uses to mark one slot as new.
        PowerUpType newItemType = PowerupShopUnlocker.instance.TryUnlockNewItem();

        if (SetAvailableItem(newItemType))
        {
            ShopPanelAnimator.gameObject.SetActive(true);
            ShopPanelAnimator.SetTrigger("show");
            if (GameManager.instance != null)
            {
                coinsText.text = GameManager.instance.currentUserProgress.numberOfCoins.ToString();
            }
        }
        // No items to unlock
        else
        {
            Invoke("StartCountdown", 0.2f);
            ShopPanelAnimator.gameObject.SetActive(false);
        }
    }

    private bool SetAvailableItem(PowerUpType newItem)
    {
        bool available = false;

        List<PowerUpType> UnlockList = GameManager.instance.currentUserProgress.unlockInShop;
        // Slot i shows the i-th entry of unlockInShop, so items needs at least as many buttons as
        // the list has entries. Entries without unlock info leave their slot untouched and do not
        // count toward availability.
        int itemsCount = UnlockList.Count;

        for (int i = 0; i < itemsCount; i++)
        {
            PowerUpUnlock unlockedItem = PowerupShopUnlocker.instance.GetPowerupUnlockInfo(UnlockList[i]);

            if (unlockedItem != null)
            {
                items[i].SetPowerupItem(unlockedItem, newItem == unlockedItem.powerUpType ? true : false);
                items[i].price.color = enableColor;
                available = true;
            }
        }

        // False sends ShowShop down the no-items path.
        return available;
    }

    private void StartCountdown()
    {
        Finished = true;
    }

    public void BuyAndCloseWindow()
    {
        // aqurire spam
        if (itemWasBought)
        {
            return;
        }

        // With 25 coins and a price of 30, nothing is deducted and the coin text starts pulsing;
        // the same happens when GameManager is missing.
        if (GameManager.instance != null && GameManager.instance.currentUserProgress.numberOfCoins >= selectedPrice)
        {
            GameManager.instance.currentUserProgress.numberOfCoins -= selectedPrice;
            HUD_Panel hud = FindObjectOfType<HUD_Panel>();
            if (hud != null)
            {
                hud.UpdateCounter();
            }

            if (GameManager.instance != null)
            {
                coinsText.text = GameManager.instance.currentUserProgress.numberOfCoins.ToString();
                confCoinsText.text = GameManager.instance.currentUserProgress.numberOfCoins.ToString();
            }

            // send broadcast to black cube to add upgrade
            Messenger.Broadcast(Message.PlayerGotPowerUp, selectedItem, Vector3.zero);
            itemWasBought = true;
            CloseConfirmationWindow(false);
            // StartLevel then sees itemWasBought and skips the hide trigger, so Finished is set
            // about 0.7 s after the purchase (0.2 + 0.5).
            Invoke("StartLevel", 0.2f);
        }
        else
        {
            // Stopping by name before restarting keeps a single pulse loop running. Unity stops a
            // coroutine by name only if it was started by name, which is why the string form is
            // used.
            StopCoroutine("AnimateCoinsText");
            StartCoroutine("AnimateCoinsText");
        }
    }

    private IEnumerator AnimateCoinsText()
    {
        float timer = 0f;
        Color startColor = confCoinsText.color;

        // The loop never ends by itself; it stops only through StopCoroutine by name or
        // StopAllCoroutines.
        while (true)
        {
            timer = 0f;
            while (timer < animTime)
            {
                timer += Time.deltaTime;
                confCoinsText.color = Color.Lerp(startColor, pulseColor, timer / animTime);
                yield return null;
            }

            timer = 0f;
            while (timer < animTime)
            {
                timer += Time.deltaTime;
                confCoinsText.color = Color.Lerp(pulseColor, startColor, timer / animTime);
                yield return null;
            }
        }
    }

    //pokaż panel szczegołów
    public void ShowConfirmationWindow(PowerUpType powerUpType, Sprite img, string price)
    {
        // временное сохранение данных о покупке
        selectedItem = powerUpType;

        // 1) - włącz panel przez SetActive
        confirmationPanel.gameObject.SetActive(true);

        // 1.5 - ustaw tekst na wyglacie
        confImage.sprite = img;
        confText.text = price;
        confCoinsText.text = GameManager.instance.currentUserProgress.numberOfCoins.ToString();
        // The price text comes from an int's ToString in ShopItemButton, so it parses back to the
        // same value.
        selectedPrice = System.Int32.Parse(price);

        // Halts this component's running fades and coin pulse before new fades begin. It also
        // cancels a pending disable, so a window reopened during its fade-out is not switched off
        // afterwards.
        StopAllCoroutines();
        CancelInvoke("DisableConfirmationWindow");

        // 2) - wywolaj korutyne z efektem pojawiania (cg.alfa)
        AnimatePanel(confirmationPanel, true, showTime);
        AnimatePanel(backgroundImage, true, showTime);
        // wyłącz lista 
        ShopPanelAnimator.SetTrigger("hide");
    }

    //ukryj panel szczegołów
    public void CloseConfirmationWindow(bool showShop)
    {
        // Ends the endless coin pulse, if it is running.
        StopCoroutine("AnimateCoinsText");
        // 1) - wywolaj korutyne z efektem znikania (cg.alfa)
        AnimatePanel(confirmationPanel, false, hideTime);
        AnimatePanel(backgroundImage, false, showTime);
        if (showShop)
        {
            ShopPanelAnimator.SetTrigger("show");
        }

        // 2) -po animacji wyłącz panel przez SetActive                
        Invoke("DisableConfirmationWindow", hideTime);
    }

    private void DisableConfirmationWindow()
    {
        confirmationPanel.gameObject.SetActive(false);
    }

    public void StartLevel()
    {
        if (!itemWasBought)
        {
            ShopPanelAnimator.SetTrigger("hide");
        }
        // Whether or not an item was bought, Finished is set 0.5 s later.
        Invoke("StartCountdown", 0.5f);
    }

    // modyfikacja panelu -> ogolna
    private void AnimatePanel(CanvasGroup cg, bool show, float animTime)
    {
        StartCoroutine(AnimateFadeOutIn(cg, show, animTime));
    }

    // fade  -> ogolna
    private IEnumerator AnimateFadeOutIn(CanvasGroup cg, bool show, float animTime)
    {
        // settings for fade_out or fade_in
        float time = 0f;
        // Alpha runs 0 to 1 when showing and 1 to 0 when hiding; the object is activated before a
        // fade-in and deactivated after a fade-out.
        float startAlpha, endAlpha;

        if (show)
        {
            cg.gameObject.SetActive(true);
            startAlpha = 0f;
            endAlpha = 1f;
        }
        else
        {
            startAlpha = 1f;
            endAlpha = 0f;
        }

        // effect
        while (time < animTime)
        {
            time += Time.deltaTime;
            // time / animTime can pass 1 on the last frame, and Mathf.Lerp clamps it, so alpha
            // lands exactly on the target. With animTime 0 the loop is skipped and alpha stays as
            // it was.
            cg.alpha = Mathf.Lerp(startAlpha, endAlpha, time / animTime);
            yield return new WaitForEndOfFrame();
        }

        if (!show)
        {
            cg.gameObject.SetActive(false);
        }
    }

    private void AnimateImage(Image image, bool show, float animTime)
    {
        StartCoroutine(AnimateImageColor(image, show, animTime));
    }

    private IEnumerator AnimateImageColor(Image image, bool show, float animTime)
    {
        // settings for fade_out or fade_in
        float time = 0f;
        // Same fade as AnimateFadeOutIn, applied to an Image colour: RGB is forced to white, and
        // Image.enabled is toggled instead of the GameObject.
        Color startAlpha, endAlpha;

        if (show)
        {
            image.enabled = true;
            startAlpha = new Color(1f, 1f, 1f, 0f);
            endAlpha = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            startAlpha = new Color(1f, 1f, 1f, 1f);
            endAlpha = new Color(1f, 1f, 1f, 0f);
        }

        // effect
        while (time < animTime)
        {
            time += Time.deltaTime;
            image.color = Color.Lerp(startAlpha, endAlpha, time / animTime);
            yield return new WaitForEndOfFrame();
        }

        if (!show)
        {
            image.enabled = false;
        }
    }
}
