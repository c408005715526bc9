/*
 * Subscribes to BossFightBegin during level preparation and finds the first BossController,
 * inactive ones included; on that message it sets level speed to 1, disables LevelPrefabManager
 * and starts the boss fight.
 */
using UnityEngine;
using System.Linq;

public class BossFightManager : LevelComponent
{
    public BossController BossController;

    protected override void OnPrepareLevel ()
	{
		Messenger.AddListener (Message.BossFightBegin, BeginBossFight);
        BossController = Extensions.FindObjectsOfTypeIncludingInactive<BossController>().FirstOrDefault();
    }

	private void BeginBossFight ()
	{
		LevelSpeedManager.instance.SetLevelSpeed (1f);
		GetComponent<LevelPrefabManager> ().enabled = false;
		BossController.BeginBossFight ();
	}
}
