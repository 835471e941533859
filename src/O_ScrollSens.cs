/*
 * Sets the event system's drag threshold from a physical distance in centimetres, using the screen
 * DPI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class O_ScrollSens : MonoBehaviour
{
    const float inchToCm = 2.54f;

    [SerializeField]
    EventSystem eventSystem;

    [SerializeField]
    float dragThresholdCM = 0.5f;

    void SetDragThreshold()
    {
        if (eventSystem != null)
        {
            // For example, 0.5 cm at 320 dpi gives 0.5 × 320 / 2.54 ≈ 62.99, truncated to 62 px.
            eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
        }
    }

    void Awake() {
        SetDragThreshold ();
    }
}
