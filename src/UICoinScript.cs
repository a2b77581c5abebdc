/*
 * Runs a physics-driven UI diamond that Init resets and reskins: a hard enough collision plays a
 * clink once, and dropping more than half a screen height below its parent's origin plays the
 * clink if not yet heard, then deactivates it. Clinks are throttled through a shared timestamp on
 * GameState, allowing one per 0.05 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICoinScript : MonoBehaviour {

	float life;

	public bool soundPlayed;
	public float maxLife = 0.8f;
	public float pitch = 1;

	void Awake () {

		Init ();

	}

	void Start () {

	
	}

	public void Init () {

		life = 0;

		soundPlayed = false;

		GetComponent<Rigidbody2D> ().velocity = Vector2.zero;


		// 30% chance of the "-red" variant, and only once the piggy bank is unlocked; otherwise
		// the plain diamond sprite.
		Sprite spr = Resources.Load<Sprite>(GameState.spritesPath + "diamond" + (Random.value > 0.7f ? (GameState.Instance.piggyBankUnlocked ? "-red" : string.Empty) : string.Empty));
		GetComponent<Image> ().sprite = spr;

	}

	void Update () {

		life += Time.deltaTime;
		if (life >= maxLife && !soundPlayed) {
		}
		if (transform.localPosition.y < -Screen.height/2f && !soundPlayed) {

			if(Time.time - GameState.Instance.lastUICoinSoundTime > 0.05f){
				GameState.Instance.PlayClipAtPoint (Resources.Load (GameState.sfxPath + "diamond-03") as AudioClip, transform.position, 1, 1);	
				GameState.Instance.lastUICoinSoundTime = Time.time;
				soundPlayed = true;
			}


			gameObject.SetActive(false);
		}

	}

	void OnCollisionEnter2D(Collision2D collision){

		float volume = Mathf.Clamp(collision.relativeVelocity.magnitude,0,1);

		if (collision.relativeVelocity.magnitude > 3) {

			if (Mathf.Abs (GetComponent<Rigidbody2D> ().velocity.y) > 0.5f && !soundPlayed) {
				if(Time.time - GameState.Instance.lastUICoinSoundTime > 0.05f){
					GameState.Instance.PlayClipAtPoint (Resources.Load (GameState.sfxPath + "diamond-03") as AudioClip, transform.position, 1, volume);	
					GameState.Instance.lastUICoinSoundTime = Time.time;
					soundPlayed = true;
				}
			}

		}
			

	}

}
