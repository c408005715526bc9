/*
 * Collectible coin that may be spawned fresh or reused from a pool. Its sprite is picked from
 * per-stage arrays by its rounded height. It flies to the player after touching a GetCoinObject
 * and is pulled by a CoinMagnet while inside one. Touching the player collects it: effects play,
 * PlayerGotCoin is broadcast, and two seconds later the coin is returned to the pool or destroyed.
 * SetParameters repeats the setup Start performs, so a pooled coin is reset each time it is
 * reused.
 */
using static Enums;
using UnityEngine;

public class Coin : PooledObject
{
    public int Value = 1;
    public CoinType coinType;
    public ParticleSystem normalParticleSystem;
    public ParticleSystem collectParticleSystem;
    public ParticleSystem specialParticleSystem;
    public SpriteRenderer coinSprite;
    private GameObject meshGO;

    /// <summary>
    /// Last rounded y used to pick the sprite, so SetCoinSprite can skip work when the height has
    /// not changed.
    /// </summary>
    private float currentYPos;

    private bool _goToPlayer;
    private Transform _playerTransform;
    /// <summary>
    /// Set by SetParameters. Decides whether DestroyOrReturn pools or destroys the coin, and
    /// whether the off-screen check reclaims it.
    /// </summary>
    private bool isFromPool = false;
    private bool coinCollected = false;
    int coinHeight = 0;

    private float timeToDestroy = 2.0f;

    
    void Start () {
        if (coinType == CoinType.normal)
        {
            if (normalParticleSystem == null)
            {               
                Debug.Log("Coin: brak normal particle");
            }
        }
        if(collectParticleSystem == null)
        {
            Debug.Log("Coin: brak collect particle");
        }
        if(specialParticleSystem == null)
        {
            Debug.Log("Coin: brak special particle");
        }
        else if(coinType == CoinType.special)
        {
            specialParticleSystem.Play();
        }

        if (coinSprite != null)
        {
            meshGO = coinSprite.gameObject;

            if (meshGO == null)
            {
                Debug.Log("Coin: brak GO mesha");
            }
            SetCoinSprite(true);
        }
        else
        {
            Debug.Log("Coin: brak SpriteRenderer");
        }

        _playerTransform = LevelAssetsManager.instance.playerController.gameObject.transform;

        coinCollected = false;
    }

    private void FixedUpdate()
    {
        if (_goToPlayer)
        {
            // MoveTowards advances at most 0.7 units per physics step and stops exactly on the
            // target.
            transform.position = Vector2.MoveTowards(transform.position, _playerTransform.position, 0.7f);
        }
        // Only pooled coins are reclaimed by this off-screen check.
        if (transform.position.x < -15 && isFromPool)
        {
            DestroyOrReturn();
        }
    }

    public void SetParameters(Vector3 pos, Transform parentT, bool fromPool)
    {
        transform.position = pos;
        transform.SetParent(parentT);
        isFromPool = fromPool;
        SetCoinSprite(true);
        coinSprite.gameObject.SetActive(true);
        normalParticleSystem.Play();
        _playerTransform = LevelAssetsManager.instance.playerController.transform;
        coinCollected = false;
    }

    private void SetCoinSprite(bool forceRefresh = false)
    {
        if(currentYPos != Mathf.Round(transform.position.y) || forceRefresh) // czy byla sie zmiana wysokosci wzgledem ostatniej klatki
        {          
            // Mathf.Round rounds halves to even, and the result is then clamped to the 9 sprite
            // slots. So y 3.6 gives 4, y 2.5 gives 2, y -1.2 gives 0 and y 10 gives 8. Each sprite
            // array therefore needs at least 9 entries.
            coinHeight = (int)Mathf.Round(transform.position.y);
            coinHeight = Mathf.Clamp(coinHeight, 0, 8);

            currentYPos = Mathf.Round(transform.position.y);

            if (coinType == CoinType.normal)
            {
                // Only stages 0 to 2 have sprite arrays. Any other stage leaves the previous
                // sprite in place.
                switch (GameManager.instance.currentStage)
                {
                    case 0:
                        coinSprite.sprite = LevelAssetsManager.instance.W01_coinSprites[coinHeight];
                        break;
                    case 1:
                        coinSprite.sprite = LevelAssetsManager.instance.W02_coinSprites[coinHeight];
                        break;
                    case 2:
                        coinSprite.sprite = LevelAssetsManager.instance.W03_coinSprites[coinHeight];
                        break;
                }
            }
            else
            {
                switch (GameManager.instance.currentStage)
                {
                    case 0:
                        coinSprite.sprite = LevelAssetsManager.instance.W01_coinSpecialSprites[coinHeight];
                        break;
                    case 1:
                        coinSprite.sprite = LevelAssetsManager.instance.W02_coinSpecialSprites[coinHeight];
                        break;
                    case 2:
                        coinSprite.sprite = LevelAssetsManager.instance.W03_coinSpecialSprites[coinHeight];
                        break;
                }
            }            
        }
    }


    void GetCoin()
    {
        // Flagged first so OnTriggerEnter2D ignores further contacts while the coin lingers for
        // its collect particles.
        coinCollected = true;
        _goToPlayer = false;
        FxSoundManager.instance.PickUpCoin(coinType, coinHeight);
        if(normalParticleSystem != null)
        {
            normalParticleSystem.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
        collectParticleSystem.Play();
        specialParticleSystem.gameObject.SetActive(false);
        meshGO.SetActive(false);

        Messenger.Broadcast(Message.PlayerGotCoin, Value, coinType);
        // Invoke looks up DestroyOrReturn by its name.
        Invoke("DestroyOrReturn", timeToDestroy);
    }

    private void DestroyOrReturn()
    {
        // Cancels any pending delayed call, so a coin reclaimed early is not returned or destroyed
        // a second time when its timer fires.
        CancelInvoke();
        _goToPlayer = false;
        if(isFromPool)
        {
            ReturnToPool();
        }
        else
        {
            Destroy(gameObject);
        }
    }


    private void OnTriggerEnter2D(Collider2D other)
    {
        if (coinCollected)
            return;

        switch (other.gameObject.tag)
        {
            case Tag.Player:
                GetCoin();
                break;
            case Tag.GetCoinObject:
                _goToPlayer = true;
                break;
            default:
                break;
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        switch (other.gameObject.tag)
        {
            case Tag.CoinMagnet:
                if (!_goToPlayer) transform.position = Vector2.MoveTowards(transform.position, other.transform.position, 0.7f);
                break;
            default:
                break;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        switch (collision.gameObject.tag)
        {
            case Tag.CoinMagnet:
                // Leaving a magnet snaps the coin back onto whole-unit coordinates at z 0, then
                // forces the sprite to match the new height.
                transform.position = new Vector3(Mathf.Round(transform.position.x), Mathf.Round(transform.position.y), 0);
                SetCoinSprite(true);
                break;
            default:
                break;
        }
    }
}
