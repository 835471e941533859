using UnityEngine;

/// <summary>
/// A hero's shot (SHOT_ARROW): flies along its direction and hits the first enemy it touches for
/// the hero type that shot it.
/// </summary>
public class O_HeroArrow : MonoBehaviour {
	Transform trans;

	HumanType arrowType;
	Vector3 shotDir;
	float speed;

	void Awake() {
		trans = transform;
	}

	/// <summary>
	/// arrowSpeed is a force given for one physics step to a unit mass, so the shot flies at
	/// arrowSpeed * fixedDeltaTime units a second.
	/// </summary>
	public void Init(ArrowShotStruct tmpShot) {
		arrowType = tmpShot.arrowType;
		shotDir = tmpShot.shotDir.normalized;
		speed = SettingVar.arrowSpeed * Time.fixedDeltaTime;

		trans.position = tmpShot.shotPos;
		trans.up = shotDir;
	}

	void Update() {
		trans.position += shotDir * speed * Time.deltaTime;

		// Off once it is a tenth of the screen past any edge.
		Vector3 tmpViewPort = Camera.main.WorldToViewportPoint (trans.position);
		if (tmpViewPort.x < -0.1f || tmpViewPort.x > 1.1f || tmpViewPort.y < -0.1f || tmpViewPort.y > 1.1f) {
			gameObject.SetActive (false);
		}
	}

	void OnTriggerEnter2D(Collider2D col) {
		// activeSelf keeps a shot that touches two enemies in one frame to one hit.
		if (col.tag.Equals ("Enemy") && gameObject.activeSelf) {
			gameObject.SetActive (false);
			col.GetComponent<IEnemy> ().HitEnemy (arrowType);
		}
	}
}
