/*
 * Plays a hero death. Init shows the hero's sprite on child 0 and starts Die. Die drops and fades
 * the hero, pops the die sprite on child 1 up to 1.5 scale, blinks it three times, fades it and
 * disables the object about 3.5 s after the start. OnDisable hides the hero sprite and resets both
 * scales so the object can be used again.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Hero die effect
/// </summary>
public class O_HeroDieObject : MonoBehaviour {
	Transform heroTrans;
	SpriteRenderer heroRender;

	Transform dieTrans;
	SpriteRenderer dieRender;

	void Awake() {
		heroTrans = transform.GetChild (0);
		heroRender = heroTrans.GetComponent<SpriteRenderer> ();

		dieTrans = transform.GetChild (1);
		dieRender = dieTrans.GetComponent<SpriteRenderer> ();

		// The die sprite stays at zero scale until Die pops it in.
		dieTrans.DOScale (0, 0);
	}

	/// <summary>
	/// Init
	/// </summary>
	/// <param name="tmpSprite">Tmp sprite.</param>
	public void Init(Sprite tmpSprite) {
		heroRender.DOFade (1, 0);
		dieRender.DOFade (1, 0);

		heroRender.sprite = tmpSprite;
		heroRender.enabled = true;

		StartCoroutine (Die ());
	}

	void OnDisable() {
		heroRender.enabled = false;
		dieTrans.DOScale (0, 0);
		heroTrans.DOScale (1, 0);
	}

	public IEnumerator Die() {
		transform.DOMoveY (transform.position.y - 2.5f, 0.3f).SetEase(Ease.InBack);
		heroRender.DOFade (0, 1).SetEase(Ease.InBack);

		yield return new WaitForSeconds (1f);

		dieTrans.DOScale (1.5f, 0.1f);
		yield return new WaitForSeconds (1f);

		// Alpha toggles instantly every 0.1 s, giving three off-on blinks before the 0.5 s fade.
		dieRender.DOFade(0, 0);
		yield return new WaitForSeconds (0.1f);

		dieRender.DOFade(1, 0);
		yield return new WaitForSeconds (0.1f);

		dieRender.DOFade(0, 0);
		yield return new WaitForSeconds (0.1f);

		dieRender.DOFade(1, 0);
		yield return new WaitForSeconds (0.1f);

		dieRender.DOFade(0, 0);
		yield return new WaitForSeconds (0.1f);

		dieRender.DOFade(1, 0);
        yield return new WaitForSeconds (0.5f);

		dieRender.DOFade(0, 0.5f);
        yield return new WaitForSeconds(0.5f);

		gameObject.SetActive (false);
	}
}
