/*
 * Each time the icon is enabled, it shrinks toward 0.8 scale, rises and fades out over one second,
 * then disables itself. OnDisable resets it for reuse.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Hero heal effect
/// </summary>
public class O_HealIconHero : MonoBehaviour {
	SpriteRenderer spriteRenderer;
	Transform trans;

	void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
		trans = transform;
    }

	void OnEnable() {
		// init
		spriteRenderer.DOFade(1.0f, 0.0f);
		transform.DOScale(0.8f, 1.0f);

		// fade out
		spriteRenderer
			.DOFade(0.0f, 1.0f).SetEase(Ease.InExpo)
			.OnComplete(() => {
				gameObject.SetActive(false);
			});
	}

	void Update() {
		// This moves the icon up about 2 units per second. At 60 fps that is 2 × 0.0167 ≈ 0.033
		// units per frame.
		transform.position = Vector3.Lerp (trans.position, trans.position + new Vector3 (0, 2.0f, 0), Time.deltaTime * 1.0f);
	}

	void OnDisable() {
		transform.localPosition = new Vector3 (0f, 0.5f, 0f);
		transform.localScale = Vector3.one;
		spriteRenderer.DOFade(1.0f, 0.0f);
	}
}
