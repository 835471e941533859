/*
 * Empty behaviour with no-op Start and Update; it does nothing.
 */
using UnityEngine;

public class O_BossFireChild : MonoBehaviour {
    void Start() {

    }

    void Update() {

    }
}
