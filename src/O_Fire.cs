/*
 * Fire trigger that hits each Enemy-tagged collider as a HUNTER_1 attack.
 */
using UnityEngine;

public class O_Fire : MonoBehaviour
{

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag.Equals("Enemy"))
        {
            col.GetComponent<IEnemy>().HitEnemy(HumanType.HUNTER_1);
        }
    }
}
