using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LifesPanel : MonoBehaviour
{
    //
    // Public properties
    //

    public Sprite LifeDisabled;
    public Sprite LifeEnabled;

    //
    // Private properties
    //

    int _lifesLost = 0;         // pocitadlo straty zivota

    List<Image> _lifeImages = new List<Image>();     // Nachadzaju sa v nich aj prefaby, ktore su vytvorene neskor. Jedine, co z nich chceme
                                                     // je komponenta image, kvoli jednoduchosti. Namiesto komponenty image
                                                     // teda pouzivame zoznam vsetkych imiesgo.

    //
    // Unity messages, basic initialization
    //

    void Start ()
    {
        if (LevelManager.instance.LevelType == Enums.LevelType.Endless)
        {
            gameObject.SetActive(false);
            return;
        }

        var lifeImageGameObject = GetComponentInChildren<Image>().gameObject;

        _lifeImages.Add(lifeImageGameObject.GetComponent<Image>());

        int playerLife = FindObjectOfType<PlayerController>().LifeCount;

        for (int i = 1; i < playerLife; i++)
        {
            GameObject lifeImage = Instantiate(lifeImageGameObject, transform);
            _lifeImages.Add(lifeImage.GetComponent<Image>());
        }

        Messenger.AddListener(Message.PlayerHitTower, OnLifeLost);
        Messenger.AddListener<Enums.PowerUpType, Vector3>(Message.PlayerGotPowerUp, OnNewLifeFound);
    }

    //
    // Other logic
    //

    void OnLifeLost()
    {
        _lifeImages.ElementAt(_lifeImages.Count - _lifesLost - 1).sprite = LifeDisabled;
        _lifesLost++;
    }

    void OnNewLifeFound(Enums.PowerUpType powerUpType, Vector3 pos)
    {
        if (powerUpType == Enums.PowerUpType.life)
        {
            if (_lifesLost > 0)
            {
                _lifesLost--;
            }

            if (_lifesLost >= 0)
            { 
                _lifeImages.ElementAt(_lifeImages.Count - _lifesLost - 1).sprite = LifeEnabled;
            }
        }
    }
}
