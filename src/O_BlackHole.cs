using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Magician 2 black hole: every enemy that touches it is hit once and pulled to its centre until
/// it closes, when the enemies go back to where they were pulled from.
/// </summary>
public class O_BlackHole : MonoBehaviour {
	List<IEnemy> enemyList = new List<IEnemy> ();

	Coroutine activeCor;

	public void Init() {
		enemyList.Clear ();

		transform.DOKill ();
		transform.localScale = Vector3.zero;
		transform.DOScale (SettingVar.blackHoleScale, 0.2f);

		if (activeCor != null) {
			StopCoroutine (activeCor);
		}
		activeCor = StartCoroutine (ActiveControl ());
	}

	public IEnumerator ActiveControl() {
		M_SoundManager.Instance.magic_black_hole.Play ();
		yield return new WaitForSeconds (SettingVar.blackHoleActiveTime);

		// The list is emptied first, so the exits the shrink causes release nobody twice.
		foreach (IEnemy tmpEnemy in enemyList.ToArray ()) {
			tmpEnemy.BlackHoleExit ();
		}
		enemyList.Clear ();

		transform.DOScale (0, 0.2f).OnComplete (() => {
			gameObject.SetActive (false);
		});
	}

	void OnTriggerEnter2D(Collider2D col) {
		if (col.tag.Equals ("Enemy")) {
			IEnemy tmpEnemy = col.GetComponent<IEnemy> ();

			if (!enemyList.Contains (tmpEnemy)) {
				enemyList.Add (tmpEnemy);
				tmpEnemy.BlackHoleEnter (transform.position);
				tmpEnemy.HitEnemy (HumanType.MAGICIAN_2);
			}
		}
	}

	void OnTriggerExit2D(Collider2D col) {
		if (col.tag.Equals ("Enemy")) {
			IEnemy tmpEnemy = col.GetComponent<IEnemy> ();

			if (enemyList.Remove (tmpEnemy)) {
				tmpEnemy.BlackHoleExit ();
			}
		}
	}
}
