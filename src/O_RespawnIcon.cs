/*
 * Shows a respawn countdown icon. It pops in, its cover image drains linearly over
 * heroRespawnTime, and then it shrinks away and disables itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class O_RespawnIcon : MonoBehaviour {
	public int heroIndex;

	Image coverImage;

	void Awake() {
		coverImage = transform.GetChild (0).GetComponent<Image> ();
	}

	void OnEnable() {
		transform.localScale = Vector3.zero;
		transform.DOScale (1.0f, 0.2f);

		coverImage.fillAmount = 1;

		coverImage.DOFillAmount(0, SettingVar.heroRespawnTime)
				  .SetEase (Ease.Linear)
				  .OnComplete (() => {
					  transform.DOScale (0, 0.2f).OnComplete (() => {
						  gameObject.SetActive (false);
					  });
				  });
	}

	void OnDisable() {
		transform.localScale = Vector3.zero;
		// A countdown cut short is dropped, so an icon enabled again runs only its new one.
		DOTween.Kill(coverImage);
		DOTween.Kill(transform);

		// Every disable, including one that cuts the countdown short, posts CREATE_HORSE with
		// heroIndex.
		M_EventManager.Instance.PostNotification (ZennoVia.EnumList.EVENT_TYPE.CREATE_HORSE, this, heroIndex);
  }
}
