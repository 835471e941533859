/*
 * A laser from an item that hits each Enemy inside its trigger every laserAttackCoolTime seconds,
 * with the first hit on entry. Enemies leave the list on trigger exit or when a KILL_ENEMY event
 * names them. The list is cleared whenever the laser is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ZennoVia.EventManager;
using ZennoVia.EnumList;

/// <summary>
/// Laser for item
/// </summary>
public class O_Laser : MonoBehaviour {
	Dictionary <Collider2D, float> enemyList = new Dictionary<Collider2D, float> ();
	float coolTime = 0.3f;

	void Awake() {
        coolTime = SettingVar.laserAttackCoolTime;
	}

	void Start () {
		InitEventListener ();
    }

    void InitEventListener()
	{
		M_EventManager.Instance.AddListener (EVENT_TYPE.KILL_ENEMY, OnEvent);
	}

	public void OnEvent (EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType) 
		{
		case EVENT_TYPE.KILL_ENEMY:
			OnKillEnemy ((IEnemy)param);
			break;
		}
	}

	void OnKillEnemy(IEnemy param) {
		// The dictionary is keyed by collider, so the killed enemy's collider is looked up from
		// its transform.
		Collider2D tmpCol = param.trans.GetComponent<Collider2D>();

		if (enemyList.ContainsKey (tmpCol)) {
			enemyList.Remove (tmpCol);
		}
	}

	void OnDisable() {
		enemyList.Clear ();
	}

	void Update() {
		// Each entry counts up and hits once it passes coolTime, then restarts at 0.
		foreach (KeyValuePair <Collider2D, float> kv in enemyList.ToList()) {
			if (kv.Key != null) {
				enemyList [kv.Key] += Time.deltaTime;

				if (coolTime < enemyList [kv.Key]) {
					kv.Key.GetComponent <IEnemy> ().HitEnemyItem (ItemType.ITEM_1_LASER);
					enemyList [kv.Key] = 0;
				}
			}
		}
	}

	public void OnTriggerEnter2D(Collider2D col) {
		if (col.tag.Equals ("Enemy") && !enemyList.ContainsKey (col)) {
			enemyList.Add (col, coolTime);
		}
	}

	public void OnTriggerExit2D(Collider2D col) {
		if (col.tag.Equals ("Enemy") && enemyList.ContainsKey (col)) {
			enemyList.Remove (col);
		}
	}
}
