/*
 * Physics layer indices as plain integers, for comparisons with gameObject.layer or masks such as
 * 1 << Layer.Player.
 */
using UnityEngine;

public class Layer {
    public const int Player = 8;
    public const int Laser = 9;
    public const int Obstacle = 10;
    public const int Trigger = 11;
    public const int TurretProjectile = 12;
    public const int BossLaser = 13;
    public const int Powerup = 14;
    public const int Adversity = 15;
    public const int CoinMagnet = 16;
    public const int PlayerProjectile = 17;
    public const int BossEntity = 20;
}
