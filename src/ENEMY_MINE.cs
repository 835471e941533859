/*
 * Mine hazard that, once Init is called, pops to its configured scale, pulses for the active time,
 * then shrinks and deactivates itself. A stage-clear event shrinks and hides it early, and a
 * dragon head touching it reports the hit and requests a camera shake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZennoVia.EnumList;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class ENEMY_MINE : MonoBehaviour {
	private Transform trans;

	// Use this for initialization
	void Start () {
		InitEventListener();
	}

	public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null) {
		switch(eventType) {
			case EVENT_TYPE.STAGE_CLEAR:
				OnStageClear();
				break;
		}
	}

	void InitEventListener() {
		M_EventManager.Instance.AddListener(EVENT_TYPE.STAGE_CLEAR, OnEvent);
	}

	/// <summary>
	/// Caches the transform before Init can start SetMine, which scales through trans.
	/// </summary>
	void Awake() {
		trans = this.transform;
	}
	
	public void Init () {
		StartCoroutine(SetMine());
	}

	void OnStageClear() {
		// Stops the pulse tween so it cannot fight the shrink.
		gameObject.transform.DOKill();
		gameObject.transform.DOScale(0f, 0.5f).OnComplete(delegate { 
			gameObject.SetActive(false); });
	}

	public IEnumerator SetMine () {
		// Clears leftover tweens so a reused mine starts clean.
		transform.DOKill();

		trans.DOScale(SettingVar.enemyMineScale, 0.2f).SetEase(Ease.OutExpo);
		yield return new WaitForSeconds(0.2f);
		// Each yoyo half-cycle takes a quarter of the active time, so an active time of 4s gives
		// 1s halves, about two full pulses before the kill below.
		trans.DOScale(SettingVar.enemyMineScale*1.2f, SettingVar.enemyMineActiveTime*0.25f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
		yield return new WaitForSeconds(SettingVar.enemyMineActiveTime);

		transform.DOKill();
		trans.DOScale(0f, 0.2f);
		yield return new WaitForSeconds(0.2f);
		gameObject.SetActive(false);
	}

	void OnTriggerEnter2D (Collider2D col) {
		if(col.tag.Equals("DragonHead")) {
			// Expects the head collider's parent to carry O_DragonTmp.
			col.transform.parent.GetComponent<O_DragonTmp>().HitMine();
			M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, 0.05f);
		}
	}
}
