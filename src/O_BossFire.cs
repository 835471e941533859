/*
 * Damages heroes standing in a boss fire area after a blinking warning. Enabling the object starts
 * a coroutine that grows and pulses the parent's warning sprite with sounds, then hides it and
 * scales this fire up for SettingVar.bossFireActiveTime before shrinking it. Disabling stops the
 * coroutine and resets both scales. Meanwhile trigger events keep a timer for each hero in
 * enemyList, and Update deals ITEM_2_FIRE boss damage whenever a timer passes the cool time.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class O_BossFire : MonoBehaviour {
    float coolTime;
    Coroutine initCor;
    SpriteRenderer warningRenderer;
    Transform warningTrans, fireTrans;
    /// <summary>
    /// Maps each Hero collider inside the trigger to the seconds since its last hit.
    /// </summary>
    Dictionary<Collider2D, float> enemyList = new Dictionary<Collider2D, float>();
    void Awake() {
        coolTime = SettingVar.itemFireAttackCoolTime;
        warningTrans = transform.parent;
        warningRenderer = warningTrans.GetComponent<SpriteRenderer>();
        fireTrans = transform;
        warningTrans.DOScale(0f, 0f);
        fireTrans.DOScale(0f, 0f);
    }
    public void OnTriggerExit2D(Collider2D col) {
        if (col.tag.Equals("Hero")&&enemyList.ContainsKey(col)) {
            enemyList.Remove(col);
        }
    }
    void OnTriggerEnter2D(Collider2D col) {
        if (col.tag.Equals("Hero") && !enemyList.ContainsKey(col)) {
            // Starting at coolTime means the first Update tick passes the check, so a hero is hit
            // on entry: with coolTime 1 and a 0.02 s frame the timer reads 1.02.
            enemyList.Add(col, coolTime);
        }
    }
    void Update() {
        // Loops over a copy so the dictionary can be written inside the loop; destroyed colliders
        // compare equal to null and are skipped.
        foreach(var tmp in enemyList.ToList()) {
            if (tmp.Key != null) {
                enemyList[tmp.Key] += Time.deltaTime;
                if (coolTime < enemyList[tmp.Key]) {
                    tmp.Key.GetComponent<O_HeroDamageCollider>().BossDamage(ItemType.ITEM_2_FIRE);
                    enemyList[tmp.Key] = 0f;
                }
            }
        }
    }
    void OnEnable() {
        initCor = StartCoroutine(Enable());
    }
    void OnDisable() {
        warningTrans.DOScale(0f, 0f);
        fireTrans.DOScale(0f, 0f);
        // Enable hides the warning sprite before the fire phase, so it is shown again here for the
        // next activation.
        warningRenderer.enabled = true;
        if (initCor != null)
            StopCoroutine(initCor);
    }
    public IEnumerator Enable() {
        warningTrans.DOScale(1f, 0.2f);
        warningRenderer.DOFade(0.8f, 0f);
        M_SoundManager.Instance.bossWarn.Play();
        // Seven 0.4 s waits make a 2.8 s warning with four warning sounds, each on a fade up to
        // 0.8 alpha.
        yield return new WaitForSeconds(0.4f);
        warningRenderer.DOFade(0.3f, 0.4f);
        yield return new WaitForSeconds(0.4f);
        M_SoundManager.Instance.bossWarn.Play();
        warningRenderer.DOFade(0.8f, 0.4f);
        yield return new WaitForSeconds(0.4f);
        warningRenderer.DOFade(0.3f, 0.4f);
        yield return new WaitForSeconds(0.4f);
        M_SoundManager.Instance.bossWarn.Play();
        warningRenderer.DOFade(0.8f, 0.4f);
        yield return new WaitForSeconds(0.4f);
        warningRenderer.DOFade(0.3f, 0.4f);
        yield return new WaitForSeconds(0.4f);
        M_SoundManager.Instance.bossWarn.Play();
        warningRenderer.DOFade(0.8f, 0.4f);
        yield return new WaitForSeconds(0.4f);
        M_SoundManager.Instance.bossAttack.Play();
        warningRenderer.enabled = false;
        fireTrans.gameObject.SetActive(true);
        fireTrans.DOScale(1f, 0.2f);
        yield return new WaitForSeconds(SettingVar.bossFireActiveTime);
        fireTrans.DOScale(0f, 0.2f);
        yield return new WaitForSeconds(0.2f);
    }
}
