/*
 * Minion that flies in showing one random mask, links shield beams to every other existing minion
 * 2.5 s after starting, and dies on a laser hit or when the boss is defeated. On death it reports
 * its lane to the boss controller and destroys each shield it is part of.
 */
using Random = UnityEngine.Random;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class BossTwoMinion2 : MonoBehaviour, ILaserInteractable
{
    [HideInInspector]
    public BossTwoController2 BossController;
    public AdversityProjectile RocketPrefab;
    public float RocketVelocity;
    public List<BossTwoShield2> ConnectedShields;

    public List<GameObject> MaskObjects;

    public float MinionPosition;
    
    // Use this for initialization
    void Start () {
        GetComponentInChildren<Animator>().SetTrigger("Fly");

        foreach (var maskObject in MaskObjects)
        {
            maskObject.SetActive(false);
        }

        MaskObjects.RandomElement().SetActive(true);

        // Connecting waits past the 2 s fly-in, so this minion has arrived before its shields are
        // drawn.
        Invoke("ConnectWitOtherMinions", 2.5f);
    }

    IEnumerator MinionCoroutine()
    {
        // Fires one rocket every 2 seconds by restarting itself.
        yield return new WaitForSeconds(2f);
        ShootRocket();
        StartCoroutine("MinionCoroutine");
    }

    private void ShootRocket()
    {
        var rocket = RocketPrefab.GetPooledInstance<AdversityProjectile>();
        rocket.transform.position = new Vector3(transform.position.x, transform.position.y + 0.5f, 0f);
        rocket.movementVector = Vector3.left;
        rocket.Velocity = RocketVelocity;
    }

    private void ConnectWitOtherMinions()
    {
        var minions = GameObject.FindObjectsOfType<BossTwoMinion2>();
        for (int i = 0; i < minions.Length; i++)
        {
            // Skips itself, so one shield is created for each other minion found.
            if (minions[i].gameObject != this.gameObject)
            {
                var newShield = Instantiate(BossController.BossShieldPrefab);                
                newShield.SetMinions(this, minions[i]);
            }
        }
    }

    public void Interact(WeaponBase laser)
    {
        DestroyMinion();
    }

    private void DestroyMinion()
    {
        StopCoroutine("MinionCoroutine");
        BossController.OnMinionDied(this.MinionPosition.ToKalkuliloPosition());
        Destroy(gameObject);

        // DestroyShield removes the shield from this list, so the loop ends; Destroy takes effect
        // at the end of the frame, so this code still runs.
        while (ConnectedShields.Count > 0)
        {
            ConnectedShields[0].DestroyShield();
        }
    }

    private void Explosion()
    {

    }
    
    public void OnBossDefeated()
    {
        Explosion();
        DestroyMinion();
    }
}
