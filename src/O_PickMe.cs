/*
 * Pulses the object between scale 1 and 0.7, 0.3 s each way, while it is enabled. Killing old
 * tweens first keeps loops from stacking.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Pick me system
/// </summary>
public class O_PickMe : MonoBehaviour {
	void OnEnable() {
		transform.localScale = Vector3.one;

		transform.DOKill ();
		transform.DOScale (0.7f, 0.3f).SetLoops(-1, LoopType.Yoyo);
	}

	void DisEnable() {
		transform.DOKill ();
		transform.localScale = Vector3.one;
	}
}
