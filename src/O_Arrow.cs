using UnityEngine;

/// <summary>
/// An enemy's shot. Colliders tagged EnemyAttack carry it; what it hits takes power as damage.
/// </summary>
public class O_Arrow : MonoBehaviour
{
    public int power;
}
