/*
 * Shows a boss life bar only during a boss fight, driven by three Messenger events that Start
 * subscribes to.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossPanel : MonoBehaviour
{
	public Image BossLifeBar;
	int _bossLifePoints;

	void Start ()
    {
		Messenger.AddListener(Message.BossFightBegin, OnBossFightStart);
		Messenger.AddListener(Message.BossGotHit, OnBossGotHit);
		Messenger.AddListener(Message.BossDefeated, OnBossFightEnd);
	}

	void OnBossFightStart()
    {
		BossLifeBar.gameObject.SetActive(true);
		_bossLifePoints = FindObjectOfType<BossFightManager>().BossController.LifePoints;
	}

	void OnBossGotHit()
    {
		// Each hit removes an equal share of the fill, e.g. 4 life points remove 0.25 per hit,
		// starting from whatever fill the Image holds.
		BossLifeBar.fillAmount -= 1f / _bossLifePoints;
	}

	void OnBossFightEnd()
    {
		BossLifeBar.gameObject.SetActive(false);		
	}
}
