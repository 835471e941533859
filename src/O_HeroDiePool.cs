/*
 * Listens for DIE_HERO and, for each event, takes an object from the die pool at the sender's
 * position and starts its death effect with that hero's sprite.
 */
using UnityEngine;
using ZennoVia.EventManager;
using ZennoVia.EnumList;
using EZObjectPools;

public class O_HeroDiePool : MonoBehaviour {
	public Sprite[] heroSprite;
	public EZObjectPool heroDiePool;
	GameObject nowObject;

	void InitEventListener()
	{
		M_EventManager.Instance.AddListener (EVENT_TYPE.DIE_HERO, OnEvent);
	}

	public void OnEvent (EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType) 
		{
		case EVENT_TYPE.DIE_HERO:
			OnDieHero ((int)param, (IHuman)sender);
			break;
		}
	}

	void Start() {
		InitEventListener ();
	}

	void OnDieHero(int tmpHeroIndex, IHuman sender) {
        heroDiePool.TryGetNextObject(sender.trans.position, Quaternion.identity, out nowObject);
        // Hero indices start at 1, so index 1 uses heroSprite[0].
        nowObject.GetComponent<O_HeroDieObject>().Init(heroSprite[tmpHeroIndex - 1]);
    }
}
