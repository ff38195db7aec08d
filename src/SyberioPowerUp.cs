/*
 * Binds the collectable base to powerup types and GRacerCar collectors.
 */
using UnityEngine;

public class SyberioPowerUp : SyberioCollectable<EPowerUpType, GRacerCar>
{
}
