/*
 * Explosion trigger that strikes Enemy-tagged colliders as a MAGICIAN_4 attack, then hides itself.
 */
using UnityEngine;

public class O_ExplosionHeroMeteo : MonoBehaviour
{
    public void FinishAnimation()
    {
        gameObject.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag.Equals("Enemy"))
        {
            // Enemy-tagged colliders need an IEnemy component for this call.
            col.GetComponent<IEnemy>().HitEnemy(HumanType.MAGICIAN_4);
        }
    }
}
