using UnityEngine;

/// <summary>
/// Dragon head. Making it look like it has a head.
/// </summary>
public class O_DragonHead : MonoBehaviour {
	
	// Private
	private O_DragonTmp dragon;

	// Use this for initialization
	void Awake () {
		// Expects the dragon component on the direct parent.
		dragon = transform.parent.GetComponent<O_DragonTmp>();
	}

	void OnTriggerEnter2D(Collider2D col){
		if(col.tag.Equals("Horse")){
			M_SoundManager.Instance.hero_ride.Play();
			O_Horse horse = col.GetComponent<O_Horse>();
			// Child index 1 of the horse is used as the riding point, so the horse's child order
			// must keep it second.
			dragon.RideHero((int)horse.type,col.transform.GetChild(1).position,horse);
		}
	}
}
