/*
 * Controls one pickup item. On enable, the item and its shadow grow in over 0.2 s, the item then
 * bobs up and down, and the collider turns on only after the shadow has grown. Start maps the
 * object's tag to an ItemType. The first DragonHead touch plays a sound and posts GET_ITEM with
 * that type.
 */
using UnityEngine;
using DG.Tweening;
using ZennoVia.EnumList;
using ZennoVia.EventManager;

/// <summary>
/// Item Control
/// </summary>
public class O_Item : MonoBehaviour {
	Transform trans;
	Transform shadowTrans;

	ItemType type;

	bool isCol;

	Collider2D col;

	void Awake() {
		trans = transform;
		col = GetComponent<Collider2D> ();
		// The shadow is the first child of the item's parent, a sibling of this object.
		shadowTrans = trans.parent.GetChild(0);
	}

	void OnEnable() {
		col.enabled = false;
		isCol = false;

		transform.localScale = Vector3.zero;
		shadowTrans.localScale = Vector3.zero;

		transform.localPosition = Vector3.zero;

		gameObject.transform.DOScale (Vector3.one, 0.2f).OnComplete (() => {
			// This is an endless bob: 0.2 units up and back, 1 s each way, starting from local y
			// 0.
			transform.DOLocalMoveY(trans.localPosition.y + 0.2f, 1.0f).SetLoops (-1, LoopType.Yoyo);
		});

		shadowTrans.DOScale (Vector3.one, 0.2f).OnComplete (() => {
			col.enabled = true;
		});
	}

	void OnDisable() {
		// The endless bob ends here; OnEnable starts a new one.
		transform.DOKill();
		transform.localScale = Vector3.zero;
		shadowTrans.localScale = Vector3.zero;
	}

	void Start () {
		InitEventListener ();

		if (tag.Equals ("Item0Shield")) {
			type = ItemType.ITEM_0_SHIELD;
		} else if (tag.Equals ("Item1Laser")) {
			type = ItemType.ITEM_1_LASER;
		} else if (tag.Equals ("Item2Fire")) {
			type = ItemType.ITEM_2_FIRE;
		} else if (tag.Equals ("Item3All")) {
			type = ItemType.ITEM_3_ALL;
		} else if (tag.Equals ("Item4PowerUp")) {
			type = ItemType.ITEM_4_POWER_UP;
		} else if (tag.Equals ("Item5SpeedUp")) {
			type = ItemType.ITEM_5_SPEED_UP;
		} else if (tag.Equals ("Item6EggHeal")) {
			type = ItemType.ITEM_6_EGG_HEAL;
		} else if (tag.Equals ("Item7Coin")) {
			type = ItemType.ITEM_7_COIN;
		}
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

	void OnStageClear() {
		gameObject.transform.DOKill ();
		// Tweening scale to its own value changes nothing; it serves as a timer that disables the
		// item after gameClearShowTime.
		gameObject.transform.DOScale (gameObject.transform.localScale.x, SettingVar.gameClearShowTime).OnComplete (() => {
			gameObject.SetActive (false);
		});
	}

	void OnTriggerEnter2D(Collider2D col) {
		if (col.tag.Equals ("DragonHead") && !isCol) {
			M_SoundManager.Instance.item_gain.Play ();

            // Non-coin items hide the whole parent, shadow included. A coin stays visible, and
            // isCol keeps it from being collected again.
            if(type != ItemType.ITEM_7_COIN)
            {
                trans.parent.gameObject.SetActive(false);
            }

            isCol = true;
			M_EventManager.Instance.PostNotification (EVENT_TYPE.GET_ITEM, this, type);
		}
	}
}
