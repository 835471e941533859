/*
 * Sits on a child collider of a hero and passes damage to the IHuman on its parent. Damage comes
 * either from enemy arrows touching the collider or from boss item attacks scaled by the hero's
 * maximum HP.
 */
using UnityEngine;

/// <summary>
/// Hero damage trigger
/// </summary>
public class O_HeroDamageCollider : MonoBehaviour {
	IHuman parentHuman;

	void Awake() {
		parentHuman = transform.parent.GetComponent<IHuman>();
	}

	/// <summary>
	/// Damage calculate
	/// </summary>
	/// <param name="damage">Damage.</param>
	public void Damage(int damage) {
		parentHuman.Damage(damage);
	}

    public void BossDamage(ItemType param)
    {
        int maxHp = parentHuman.maxHp;

        // Damage is a fraction of max HP truncated to int, e.g. maxHp 150 with a factor of 0.25
        // gives 37. Item types other than laser and fire do nothing.
        if( param == ItemType.ITEM_1_LASER)
        {
            Damage((int)(maxHp * SettingVar.bossLaserDamage));
        }
        else if (param == ItemType.ITEM_2_FIRE)
        {
            Damage((int)(maxHp * SettingVar.bossFireDamage));
        }
    }

    void OnTriggerEnter2D(Collider2D col) {
		if (col.tag.Equals ("EnemyAttack")) {
			Damage (col.GetComponent<O_Arrow> ().power);
			M_EventManager.Instance.PostNotification (ZennoVia.EnumList.EVENT_TYPE.CREATE_PARTICLE, this, col.transform.position);
			col.gameObject.SetActive (false);
		}
	}
}
