/*
 * Runs a temporary mine. Init (re)starts SetHeroMine, which grows the mine to heroMineScale in 0.2
 * s, keeps it for heroMineActiveTime, then shrinks and disables it. An Enemy trigger cuts this
 * short: it hits that enemy as MAGICIAN_1 and shrinks the mine away in 0.1 s. Stage clear shrinks
 * it away over 0.5 s.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using ZennoVia.EventManager;
using ZennoVia.EnumList;

/// <summary>
/// Hero mine object
/// </summary>
public class O_HeroMine : MonoBehaviour {
	public CircleCollider2D cirCollider;
    Coroutine heroMine;

    void Start() {
		InitEventListener ();
    }

	public void OnEvent (EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType) 
		{
		case EVENT_TYPE.STAGE_CLEAR:
			OnStageClear ();
			break;
		}
	}

	void InitEventListener()
	{
		M_EventManager.Instance.AddListener (EVENT_TYPE.STAGE_CLEAR, OnEvent);
	}

	void Awake() {
		cirCollider = GetComponent<CircleCollider2D> ();
	}

	void OnStageClear() {
		gameObject.transform.DOKill ();
		gameObject.transform.DOScale (0, 0.5f).OnComplete (() => {
			gameObject.SetActive (false);
		});
	}

    public void Init(bool tmpIsNowPowerUp) {
        // Stopping the previous run keeps an older timer from disabling a mine that was just
        // restarted.
        if (heroMine != null) {
            StopCoroutine(heroMine);
        }

        heroMine = StartCoroutine (SetHeroMine());
    }

    public IEnumerator SetHeroMine() {
		cirCollider.enabled = true;
		transform.localScale = Vector3.zero;

		transform.DOScale (SettingVar.heroMineScale, 0.2f);
		yield return new WaitForSeconds (0.2f);

        yield return new WaitForSeconds(SettingVar.heroMineActiveTime);

		transform.DOScale (0, 0.2f);
        yield return new WaitForSeconds (0.2f);

        gameObject.SetActive(false);
    }

    void OnTriggerEnter2D(Collider2D col) {
        if (col.tag.Equals("Enemy")) {
            if (heroMine != null) {
                StopCoroutine(heroMine);
            }

            // With the collider off, no further enemies can trigger the mine while it shrinks.
            cirCollider.enabled = false;
			transform.DOScale (0, 0.1f).OnComplete (() => {
				gameObject.SetActive (false);
			});

            col.GetComponent<IEnemy>().HitEnemy(HumanType.MAGICIAN_1);
        }
    }
}
