/*
 * Moves a horse upward at its type's speed, carrying a hero chosen by type. Once the horse passes
 * attackStartPivot while still ridden, the rider is started and the horse's collider is enabled;
 * ColHero and DieHero end the ride. When the horse leaves the top of the screen it disables itself
 * and its rider, asking for a respawn only if the ride never ended.
 */
using UnityEngine;
using DG.Tweening;
using ZennoVia.EnumList;
using ZennoVia.EventManager;

/// <summary>
/// Horse object
/// </summary>
public class O_Horse : MonoBehaviour {
	bool isNowRide;

	Transform trans;

	public HumanType type;
	float moveSpeed;

	public Collider2D col;

	bool isStartAttack;
	float attackStartPivot;

	public IHuman nowHero;

    GameObject pickObject;

	void Awake() {
		trans = transform;
		col = GetComponent<Collider2D> ();

        pickObject = trans.GetChild(0).GetChild(1).gameObject;
    }

	void OnEnable() {
		isStartAttack = false;
		col.enabled = false;
	}

	/// <summary>
	/// Init
	/// </summary>
	/// <param name="tmpType">Tmp type.</param>
	/// <param name="tmpAttackStartPivot">Tmp attack start pivot.</param>
	/// <param name="tmpNowHpBar">Tmp now hp bar.</param>
	public void Init(HumanType tmpType, float tmpAttackStartPivot, GameObject tmpNowHpBar) {
		M_SoundManager.Instance.horse_howl.Play ();

        pickObject.SetActive(true);
        attackStartPivot = tmpAttackStartPivot;

		isNowRide = true;
		type = tmpType;
		moveSpeed = SettingVar.horseSpeed[(int)type];

		// Starting at 1 keeps child 0, which holds the pick marker, active while every rider child
		// is hidden.
		for (int i = 1; i < trans.childCount; i++) {
			trans.GetChild (i).gameObject.SetActive (false);
		}

		// Child index equals the HumanType value, so only types after HORSE have a rider and get
		// the HP bar.
		if (type > HumanType.HORSE) {
			trans.GetChild ((int)type).gameObject.SetActive (true);

			nowHero = trans.GetChild ((int)type).GetComponent<IHuman> ();
			nowHero.SetHpBar (tmpNowHpBar, 1, true);
		}
	}

	/// <summary>
	/// Col with dragon
	/// </summary>
	/// <param name="tmpType">Tmp type.</param>
	public void ColHero(int tmpType) {
        pickObject.transform.DOScale(0, 0.2f).OnComplete(() => {
            pickObject.SetActive(false);
        });

        isNowRide = false;
		trans.GetChild (tmpType).gameObject.SetActive (false);

		col.enabled = false;
	}

	void Update() {
		// isStartAttack makes this fire once per enable; OnEnable resets it.
		if (!isStartAttack && isNowRide) {
			if (trans.position.y > attackStartPivot) {
				nowHero.InitHuman (-1);
				isStartAttack = true;
				col.enabled = true;
			}
		}

		trans.position += Vector3.up * Time.deltaTime * moveSpeed;
		AdjustPos (trans);
	}

    public void DieHero() {
		M_SoundManager.Instance.hero_die.Play ();

        pickObject.transform.DOScale(0, 0.2f).OnComplete(() => {
            pickObject.SetActive(false);
        });

        isNowRide = false;
        col.enabled = false;
    }

	/// <summary>
	/// if out of cam adjust pos and off
	/// </summary>
	/// <param name="obj">Object.</param>
	public void AdjustPos(Transform obj) {
		// A viewport y above 1.1 means the horse is a tenth of the screen height past the top
		// edge.
		if (Camera.main.WorldToViewportPoint (obj.position).y > 1.1f) {
			if (isNowRide) {
				M_EventManager.Instance.PostNotification (EVENT_TYPE.CREATE_HORSE_RESPAWN_START, this, (int)type);
			}

			nowHero.trans.gameObject.SetActive (false);
			gameObject.SetActive (false);
		}
	}
}
