using UnityEngine;
using DG.Tweening;
using ZennoVia;

public class O_Bullet : MonoBehaviour {
    float power;
    public void SetPower(float param) {
        power = param;
    }
    /// <summary>
    /// Only colliders tagged Egg produce a hit; the payload is an int.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col) {
        if (col.tag.Equals("Egg")) {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.HIT_EGG, this, (int)power);
        }
    }
}
