using UnityEngine;

/// <summary>
/// Magician 1 magic ball
/// </summary>
public class O_MagicBall : MonoBehaviour {
    void OnTriggerEnter2D(Collider2D col) {
		if (col.tag.Equals ("Enemy")) {
			// Hits every enemy it touches and is not consumed, unlike the mine.
			col.GetComponent<IEnemy>().HitEnemy(HumanType.MAGICIAN_0);
		}
	}
}
