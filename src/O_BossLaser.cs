/*
 * Deals ITEM_1_LASER boss damage to heroes inside a laser's trigger once per
 * SettingVar.laserAttackCoolTime, using a timer for each collider that Update advances every
 * frame. Trigger enter and exit add and drop heroes, a KILL_ENEMY event removes the killed unit's
 * collider, and disabling the object clears every timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ZennoVia;

public class O_BossLaser : MonoBehaviour {
    Dictionary<Collider2D, float> enemyList = new Dictionary<Collider2D, float>();
    float coolTime = 0.3f;
    void Awake() {
        coolTime = SettingVar.laserAttackCoolTime;
    }
    void Start() {
        InitEventListener();
    }
    void InitEventListener() {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.KILL_ENEMY, OnEvent);
    }
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
        switch (eventType) {
            case EnumList.EVENT_TYPE.KILL_ENEMY:
                // The KILL_ENEMY payload must be an IEnemy; any other type makes this cast throw.
                OnKillEnemy((IEnemy)param);
                break;
        }
    }
    void OnKillEnemy(IEnemy param) {
        var tmp = param.trans.GetComponent<Collider2D>();
        if (enemyList.ContainsKey(tmp)) {
            enemyList.Remove(tmp);
        }
    }
    void OnDisable() {
        enemyList.Clear();
    }
    void Update() {
        foreach(var tmp in enemyList.ToList()) {
            if (tmp.Key != null) {
                enemyList[tmp.Key] += Time.deltaTime;
                if (coolTime < enemyList[tmp.Key]) {
                    tmp.Key.GetComponent<O_HeroDamageCollider>().BossDamage(ItemType.ITEM_1_LASER);
                    enemyList[tmp.Key] = 0f;
                }
            }                
        }
    }

    public void OnTriggerEnter2D(Collider2D col) {
        if (col.tag.Equals("Hero") && !enemyList.ContainsKey(col)) {
            // The timer starts full, so a hero is hit on the first Update after entering.
            enemyList.Add(col, coolTime);
        }
    }
    public void OnTriggerExit2D(Collider2D col) {
        if (col.tag.Equals("Hero") && enemyList.ContainsKey(col)) {
            enemyList.Remove(col);
        }
    }
}
