/*
 * Asset holding the player's movement tuning values: speed, acceleration, deceleration and
 * rotation speed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerConfiguration", menuName = "Underdressed/Player/PlayerConfiguration")]
public class PlayerConfiguration : ScriptableObject
{
    public float MovementSpeed = 2f;
    public float Acceleration = 12f;
    public float Deceleration = 40f;
    public float RotationSpeed = 720f;
}
