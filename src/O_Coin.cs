/*
 * Holds a coin's value and reports it with GAIN_COIN. InitCoin stores the amount, snaps the scale
 * to SettingVar.firstCoinScale and posts at once. CreateCoin moves the coin to dropPos over 0.5 s
 * or hops it 0.8 units in place, then posts after 0.5 s.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using ZennoVia;

public class O_Coin : MonoBehaviour {
    public int coinAmount;
    float firstScale;
    Transform trans;
    void Awake() {
        trans = transform;
        firstScale = SettingVar.firstCoinScale;
    }
    public void InitCoin(int tmpCoinAmount, Vector3 dropPos, bool isJump) {
        coinAmount = tmpCoinAmount;
        trans.DOScale(firstScale, 0f);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAIN_COIN, this, coinAmount);
    }
    public IEnumerator CreateCoin(Vector3 dropPos, bool isJump) {
        if (!isJump)
            transform.DOMove(dropPos, 0.5f).SetEase(Ease.InCubic);
        else
            transform.DOJump(transform.position, 0.8f, 1, 0.3f);
        yield return new WaitForSeconds(0.5f);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAIN_COIN, this, coinAmount);
    }
}
