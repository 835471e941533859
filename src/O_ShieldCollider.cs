/*
 * Deactivates any object tagged EnemyAttack that enters this trigger, first posting
 * CREATE_PARTICLE with that object's position.
 */
using UnityEngine;
using ZennoVia;
using ZennoVia.EnumList;

public class O_ShieldCollider : MonoBehaviour
{
	private void OnTriggerEnter2D ( Collider2D col)
	{
		if(col.tag.Equals("EnemyAttack"))
		{
			M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_PARTICLE, this, col.transform.position);
			col.gameObject.SetActive(false);
		}
	}
}
