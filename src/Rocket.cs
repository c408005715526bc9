/*
 * Warns of a projectile and then fires it along the rocket's row. Preparation or spawning stores
 * the warning panel and the row as y + 1. Trigger copies Velocity to the projectile and shows the
 * warning for that row. WarningDelay seconds later it hides the warning, moves the projectile to x
 * = 18 and activates it.
 */
using UnityEngine;

public class Rocket : LevelSpawnableComponent, ITriggerable
{
    public AdversityProjectile ProjectilePrefab;

    public float Velocity = 10f;

    public float WarningDelay = 1f;

    private int _position;

    private RocketsWarningPanel _warningPanel;

    protected override void OnPrepareLevel()
    {
        _warningPanel = RocketsWarningPanel.instance;

        _position = (int)transform.position.y + 1;
    }

    protected override void OnSpawn()
    {
        _warningPanel = RocketsWarningPanel.instance;
        _position = (int)transform.position.y + 1;
    }

    public void Trigger()
    {
        ProjectilePrefab.Velocity = Velocity;
        ShowWarning();
        Invoke("EnableProjectile", WarningDelay);

    }

    private void ShowWarning()
    {
        _warningPanel.ShowWarning(_position);
    }

    private void EnableProjectile()
    {
        _warningPanel.HideWarning(_position);
        int playerPosition = 12;
        ProjectilePrefab.transform.position = new Vector3(playerPosition + 6, ProjectilePrefab.transform.position.y, ProjectilePrefab.transform.position.z);
        ProjectilePrefab.gameObject.SetActive(true);
    }
}
