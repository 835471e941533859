/*
 * A magician meteor that falls at meteoSpeed to a random height between 40% and 70% of the screen.
 * There it plays a sound, shakes the camera and posts a hero explosion 1.3 units above that point,
 * then disables itself.
 */
using UnityEngine;
using DG.Tweening;
using ZennoVia.EnumList;
using ZennoVia.EventManager;

/// <summary>
/// Meteor object for magician 1
/// </summary>
public class O_Meteo : MonoBehaviour {
	Transform trans;

	Vector3 floorPos;
	float speed;
	public bool isNowPowerUp;

	float explodePosY;

	/// <summary>
	/// Init
	/// </summary>
	/// <param name="floor">Floor.</param>
	public void Init(Transform floor) {
		trans = transform;

        floorPos = floor.position;
		speed = SettingVar.meteoSpeed;

		// Viewport y 0.4 to 0.7 is converted to a world height through the main camera.
		explodePosY = Camera.main.ViewportToWorldPoint (new Vector3 (0, Random.Range (0.4f, 0.7f), 0)).y;
	}

	void Update() {
		trans.position += Vector3.down * speed * Time.deltaTime;

		if (trans.position.y < explodePosY) {
			M_SoundManager.Instance.item_meteor.Play ();
			M_EventManager.Instance.PostNotification (EVENT_TYPE.SHAKE_CAMERA, this, 0.05f);
			M_EventManager.Instance.PostNotification (EVENT_TYPE.CREATE_EXPLOSION_HERO, this, trans.position + new Vector3(0, 1.3f, 0));
			gameObject.SetActive (false);
		}
	}
}
