using UnityEngine;
using UnityEngine.UI;

public class BossPanel : MonoBehaviour
{
	public Image BossLifeBar;
	int _bossLifePoints;

	void Start ()
    {
		Messenger.AddListener("BF_BossFightBegin", OnBossFightStart);
		Messenger.AddListener("BF_BossGotGit", OnBossGotHit);
		Messenger.AddListener("BF_BossDefeated", OnBossFightEnd);
	}

	void OnBossFightStart()
    {
		BossLifeBar.gameObject.SetActive(true);
		_bossLifePoints = FindObjectOfType<BossFightManager>().BossController.LifePoints;
	}

	void OnBossGotHit()
    {
		BossLifeBar.fillAmount -= 1f / _bossLifePoints;
	}

	void OnBossFightEnd()
    {
		BossLifeBar.gameObject.SetActive(false);		
	}
}
