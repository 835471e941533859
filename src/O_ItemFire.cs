/*
 * A fire area from an item. It grows to itemFireScale and burns each Enemy inside it every
 * coolTime seconds until it shrinks away after itemFireActiveTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

/// <summary>
/// Fire for item
/// </summary>
public class O_ItemFire : MonoBehaviour {
	float coolTime;

	Coroutine initCor;

	Dictionary <Collider2D, float> enemyList = new Dictionary<Collider2D, float> ();

	void Awake() {
		coolTime = SettingVar.itemFireAttackCoolTime;
	}

	public void Init() {
		enemyList.Clear ();

		transform.localScale = Vector3.zero;

		transform.DOKill ();
		transform.DOScale (SettingVar.itemFireScale, 0.2f);

		initCor = StartCoroutine (ActiveControl ());
	}

    // Out of fire
	public void OnTriggerExit2D(Collider2D col) {
		if (col.tag.Equals ("Enemy") && enemyList.ContainsKey (col)) {
			enemyList.Remove (col);
		}
	}

	void OnTriggerEnter2D(Collider2D col) {
		if (col.tag.Equals ("Enemy") && !enemyList.ContainsKey (col)) {
			// Entries start at coolTime, so the first Update finds coolTime exceeded and hits at
			// once. With a 0.5 s cool time, for example, the enemy is hit on entry and then about
			// every 0.5 s.
			enemyList.Add (col, coolTime);
		}
	}

	void Update() {
		// Iterating a ToList copy lets values be written back during the loop. Keys whose objects
		// were destroyed compare equal to null and are skipped.
		foreach (KeyValuePair <Collider2D, float> kv in enemyList.ToList()) {
			if (kv.Key != null) {
				enemyList [kv.Key] += Time.deltaTime;

				if (coolTime < enemyList [kv.Key]) {
					kv.Key.GetComponent <IEnemy> ().HitEnemyItem (ItemType.ITEM_2_FIRE);
					enemyList [kv.Key] = 0;
				}
			}
		}
	}

	void OnDisable() {
		if (initCor != null) {
			StopCoroutine (initCor);
		}
	}

	public IEnumerator ActiveControl() {
		yield return new WaitForSeconds (SettingVar.itemFireActiveTime);
		transform.DOScale (0, 0.2f).OnComplete(() => {
			gameObject.SetActive(false);
		});
	}
}
