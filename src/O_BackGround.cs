using UnityEngine;
using ZennoVia.EnumList;

/// <summary>
/// The play field's background: its sprite follows CHANGE_BACK_GROUND, one sprite per
/// BackGroundType in enum order.
/// </summary>
public class O_BackGround : MonoBehaviour {
	public Sprite[] backGroundSprite;

	SpriteRenderer backRenderer;

	void Awake() {
		backRenderer = GetComponent<SpriteRenderer> ();
	}

	void Start() {
		InitEventListener ();
	}

	void InitEventListener()
	{
		M_EventManager.Instance.AddListener (EVENT_TYPE.CHANGE_BACK_GROUND, OnEvent);
	}

	public void OnEvent (EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType) 
		{
		case EVENT_TYPE.CHANGE_BACK_GROUND:
			backRenderer.sprite = backGroundSprite [(int)(BackGroundType)param];
			break;
		}
	}
}
