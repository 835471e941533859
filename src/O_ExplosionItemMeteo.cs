/*
 * Item explosion trigger that hits Enemy-tagged colliders with ITEM_3_ALL, then hides itself.
 */
using UnityEngine;

public class O_ExplosionItemMeteo : MonoBehaviour
{
    public void FinishAnimation()
    {
        gameObject.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag.Equals("Enemy"))
        {
            // Item hit path, unlike the hero-attack HitEnemy.
            col.GetComponent<IEnemy>().HitEnemyItem(ItemType.ITEM_3_ALL);
        }
    }
}
