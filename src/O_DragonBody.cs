/*
 * Puts a hero on a dragon and shows the dragon's power-up icon. RideHero picks the child slot by
 * index, then places, activates and initialises that hero with the given hp bar. RideHeroTime then
 * pauses the game while the hero jumps to the seat. Awake stores the seat position from child 1,
 * and Start finds the parent O_DragonTmp that RideHero reads, so both must have run first.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class O_DragonBody : MonoBehaviour {
    public Vector3 heroFirstPos;
    O_DragonTmp dragon;
    int nowHeroIndex;
    GameObject powerBuffImage;
    /// <summary>
    /// Showing is instant and undoes a hide still running; hiding scales to 0 over 0.2 s first.
    /// </summary>
    public void PowerBuffImageActiveControl(bool isActive) {
        if (isActive) {
            DOTween.Kill(powerBuffImage.transform);
            powerBuffImage.transform.localScale = Vector3.one;
            powerBuffImage.SetActive(isActive);
        } else {
            DOTween.Kill(powerBuffImage.transform);
            powerBuffImage.transform.DOScale(0f, 0.2f).OnComplete(() => {
                powerBuffImage.SetActive(false);
            });
        }
    }
    void Start() {
        dragon = transform.parent.GetComponent<O_DragonTmp>();
        powerBuffImage = transform.GetChild(0).GetChild(0).gameObject;
    }

    void OnIsNowPowerUp(bool isActive) {
        PowerBuffImageActiveControl(isActive);
    }


    void Awake() {
        heroFirstPos = transform.GetChild(1).localPosition;
        nowHeroIndex = 0;
    }

    public void RideHero(int tmpDragonIndex, int tmpHeroIndex, Vector3 tmpHeroPos, IHuman tmpHorseHero, GameObject tmpHpBar) {
        Transform tmpChild = transform.GetChild(tmpHeroIndex);
        // Sorting order is the dragon index plus 14, so riders of higher-indexed dragons draw on
        // top.
        tmpChild.GetComponent<SpriteRenderer>().sortingOrder = tmpDragonIndex + 14;
        tmpChild.position = tmpHeroPos;
        tmpChild.gameObject.SetActive(true);
        tmpChild.GetComponent<IHuman>().InitHuman(tmpDragonIndex);
        tmpChild.GetComponent<IHuman>().SetHpBar(tmpHpBar, tmpHorseHero.hp, false);
        StartCoroutine(RideHeroTime(tmpChild));
        nowHeroIndex = tmpHeroIndex;
        //파워업인지 아닌지 확인
        PowerBuffImageActiveControl(dragon.isNowPowerUp);
    }
    public IEnumerator RideHeroTime(Transform tmpHero) {
        // Time scale 0 freezes play; the jump uses SetUpdate(true) and a realtime wait, so it
        // still finishes in 0.5 s before the scale returns to 1.
        Time.timeScale = 0f;
        DOTween.Kill(tmpHero);
        tmpHero.transform.up = Vector3.up;
        tmpHero.DOLocalJump(heroFirstPos, 1.5f, 1, 0.5f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.5f);
        Time.timeScale = 1f;
        tmpHero.transform.up = tmpHero.parent.up;
    }
}
