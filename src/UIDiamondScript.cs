/*
 * Moves a UI sprite straight down at speed while spinning it, and deactivates it once it falls 1.1
 * screen heights below its parent's origin, optionally playing a clink throttled by GameState's
 * shared timestamp.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDiamondScript : MonoBehaviour {

	public float speed;
	public float rotationSpeed;
	public bool playSound;

	void Start () {
	
	}

	void Update () {

		transform.position = new Vector2 (transform.position.x, transform.position.y - Time.deltaTime * speed);

		transform.Rotate (Vector3.forward * Time.deltaTime * rotationSpeed);

		if (transform.localPosition.y < -Screen.height * 1.1f) {

			if (playSound && Time.time - GameState.Instance.lastUICoinSoundTime > 0.05f) {
				GameState.Instance.PlayClipAtPoint (Resources.Load (GameState.sfxPath + "diamond-03") as AudioClip, transform.position, 1, 1);	
				GameState.Instance.lastUICoinSoundTime = Time.time;
			}
			gameObject.SetActive (false);
		}

	}

}
