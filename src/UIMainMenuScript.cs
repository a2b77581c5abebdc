/*
 * Keeps the main menu's diamond count and total play time label current every frame, and flashes
 * the shop and album buttons between white and dark pink while their GameState flags ask for
 * attention.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMainMenuScript : MonoBehaviour {

	public GameObject coinsText;
	public GameObject playTimeText;
	public GameObject albumButton;
	public GameObject shopButton;
	public GameObject leaderboardsButton;
	void Awake () {
	
	}


	void Start () {

		coinsText.GetComponent<Text> ().text = GameState.Instance.totalCoins.ToString ();
		// Cleared here; Update fills it in from the first frame.
		playTimeText.GetComponent<Text> ().text = string.Empty;

		leaderboardsButton.SetActive (true);

	}

	void OnEnable () {

		coinsText.GetComponent<Text> ().text = GameState.Instance.totalCoins.ToString ();
		// Resets both button colours, since Update may have left them on the pink phase of a
		// flash.
		shopButton.GetComponent<Image> ().color = Color.white;
		albumButton.GetComponent<Image> ().color = Color.white;

	}

	void Update () {

		float playTime = GameState.Instance.totalPlayTime;
		coinsText.GetComponent<Text> ().text = GameState.Instance.totalCoins.ToString ();
		// Hours:minutes:seconds from total seconds, e.g. 3725 gives 01:02:05; each part is
		// floored.
		playTimeText.GetComponent<Text> ().text = string.Format(GameState.GetLocalisedString(6)+" {0:00}:{1:00}:{2:00}", Mathf.Floor(playTime / 3600),  Mathf.Floor((playTime - Mathf.Floor(playTime / 3600) * 3600) /60),  Mathf.Floor(playTime % 60));

		if (!GameState.Instance.firstWinPrize && GameState.Instance.firstShop) {
			// Flooring Time.time*1.5 toggles parity every 2/3 second; e.g. at 1.0 s the floor is
			// 1, odd, so pink is shown.
			bool flash = (Mathf.FloorToInt (Time.time * 1.5f)) % 2 == 0;
			shopButton.GetComponent<Image> ().color = flash ? Color.white : GameState.buttonPinkDarkColor;
		}
		if (!GameState.Instance.firstWinPrize && GameState.Instance.newEnvUnlocked) {
			bool flash = (Mathf.FloorToInt (Time.time * 1.5f)) % 2 == 0;
			albumButton.GetComponent<Image> ().color = flash ? Color.white : GameState.buttonPinkDarkColor;
		}


	}

}
