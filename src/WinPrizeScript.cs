/*
 * Runs the prize screen where 100 diamonds buy a random ball or character. Init resets two closed
 * boxes; tapping one calls PrizeSelected, whose OpenPrize coroutine picks and unlocks the item,
 * charges the diamonds, slides the other box off, shakes and rips the chosen box, saves GameState,
 * and reveals the prize with a flash and, for a new item, confetti, then shows the follow-up
 * buttons and an ad. Repeat picks are damped by recent-index history and a counter that forces a
 * locked item after repeated duplicates. Play equips the won item and closes the screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class WinPrizeScript : MonoBehaviour {

	public GameObject PrizeBoxBall;
	public GameObject PrizeBoxCharacter;
	public GameObject WinPrizeFlashPanel;
	public GameObject PrizeImage;
	public GameObject PrizeNameText;
	public GameObject PrizeInfoText;
	public GameObject PrizeClaimedButtons;
	public GameObject WinPrizeAgainButton;
	public GameObject DiamondWrapper;
	public GameObject DiamondText;
	public GameObject BackButton;
	public GameObject ShareImageWide;
	public GameObject ShareImage;
	public GameObject ShareReplay;


	/// <summary>
	/// Set by OpenPrize for the chosen category and left null otherwise; Play equips whichever is
	/// non-null.
	/// </summary>
	public GameState.ShopItem wonItemBall;
	public GameState.CharacterItem wonItemCharacter;


	/// <summary>
	/// -1 until a prize is picked; then the index into GameState's item list.
	/// </summary>
	private int wonPrizeIndex;



	public GameObject confettiHolder;
	private bool confettiInited = false;
	/// <summary>
	/// Size of the confetti pool, read when the pool is first built.
	/// </summary>
	public static int confettiCount = 40;
	public GameObject [] confetti;
	private float lastConfettiTime;
	/// <summary>
	/// 90% of the screen in pixels; bounds the confetti spawn area.
	/// </summary>
	private Vector2 screenSize;

	private float canvasWidth;

	/// <summary>
	/// Boxes rest at 1.2 and the chosen one zooms to 1.6 while moving to the centre.
	/// </summary>
	private float baseBoxScale = 1.2f;
	private float zoomBoxScale = 1.6f;


	void Awake () {

		confettiInited = false;

	}


	void Start () {

		Init ();
	
	}
		


	/// <summary>
	/// Init runs here and in Start, so the first show resets twice; later shows rely on this call
	/// alone.
	/// </summary>
	void OnEnable () {

		Init ();

	}

	void Init () {
		
		canvasWidth = Screen.width;

		WinPrizeFlashPanel.SetActive (false);
		BackButton.SetActive(true);

		PrizeBoxBall.GetComponent<Button>().enabled = true;
		PrizeBoxBall.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0,200);
		PrizeBoxBall.GetComponent<RectTransform> ().localScale = new Vector3 (baseBoxScale, baseBoxScale, 1);
		PrizeBoxBall.SetActive (true);

		PrizeBoxCharacter.GetComponent<Button>().enabled = true;
		PrizeBoxCharacter.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0,-300);
		PrizeBoxCharacter.GetComponent<RectTransform> ().localScale = new Vector3 (baseBoxScale, baseBoxScale, 1);
		PrizeBoxCharacter.SetActive (true);

		PrizeImage.SetActive (false);
		PrizeNameText.SetActive (false);
		PrizeInfoText.SetActive (false);
		PrizeClaimedButtons.SetActive (false);
		// Buying needs at least 100 diamonds; below that the button is disabled and greyed.
		WinPrizeAgainButton.GetComponent<Button> ().enabled = GameState.Instance.totalCoins >= 100;
		WinPrizeAgainButton.GetComponent<Image> ().color = GameState.Instance.totalCoins >= 100 ? Color.white : new Color(0.25f,0.25f,0.25f,1);
		DiamondText.GetComponent<Text> ().text = GameState.Instance.totalCoins.ToString();
		DiamondWrapper.SetActive (true);

		wonItemBall = null;
		wonItemCharacter = null;
		wonPrizeIndex = -1;


	}


	void Update () {
	
		if (ShareReplay.activeSelf) {
			bool flash = (Mathf.FloorToInt (Time.time * 1.5f)) % 2 == 0;
			ShareReplay.GetComponent<Image>().color = flash ? Color.white : GameState.buttonPinkDarkColor ; 
		}


		// Only while affordable does the flash override the grey set in Init.
		if (GameState.Instance.totalCoins >= 100) {
			bool flash = (Mathf.FloorToInt (Time.time * 1.5f)) % 2 == 0;
			WinPrizeAgainButton.GetComponent<Image>().color = flash ? Color.white : GameState.buttonPinkDarkColor ; 
		}

	}
		

	/// <summary>
	/// _prizeType 1 opens the ball box; any other value opens the character box.
	/// </summary>
	public void PrizeSelected(int _prizeType){
		StartCoroutine (OpenPrize (_prizeType));
	}

	IEnumerator OpenPrize(int _prizeType){

		// disable return button
		BackButton.SetActive(false);


		// Both boxes stop taking taps so a second tap cannot start another OpenPrize while this
		// one runs.
		PrizeBoxBall.GetComponent<Button>().enabled = false;
		PrizeBoxCharacter.GetComponent<Button> ().enabled = false;

		GameState.Instance.recordingReady = false;

		yield return new WaitForSeconds(0.1f);

		bool wasUnlockedAlready = true;

		if (_prizeType == 1) {
			
			// pick random ball
			wonPrizeIndex = UnityEngine.Random.Range(2,76);
			while (wonPrizeIndex == GameState.Instance.lastWonPrizeIndex1 || wonPrizeIndex == GameState.Instance.lastWonPrizeIndex2 || wonPrizeIndex == GameState.Instance.lastWonPrizeIndex3) {
				wonPrizeIndex = UnityEngine.Random.Range(2,76);
			}

			wonItemBall = GameState.shopItems [wonPrizeIndex];
			wasUnlockedAlready = wonItemBall.unlocked;

			// HARD LIMIT OF NEW BALLS
			if (wasUnlockedAlready) {
				GameState.Instance.lastNewBall++; 
				if (GameState.Instance.lastNewBall > 3) {
					GameState.Instance.lastNewBall = 0;
					int _lockedBallIndex = GameState.Instance.PickRandomLockedBallIndex ();
					if (_lockedBallIndex > -1) {
						wonPrizeIndex = _lockedBallIndex;
						wonItemBall = GameState.shopItems [wonPrizeIndex];
						wasUnlockedAlready = wonItemBall.unlocked;
					}
				}
			} else {
				// A new ball restarts the duplicate streak.
				GameState.Instance.lastNewBall = 0;
			}

			// Shift the three-entry history so the oldest index drops out.
			GameState.Instance.lastWonPrizeIndex1 = GameState.Instance.lastWonPrizeIndex2;
			GameState.Instance.lastWonPrizeIndex2 = GameState.Instance.lastWonPrizeIndex3;
			GameState.Instance.lastWonPrizeIndex3 = wonPrizeIndex;

			GameState.shopItems[wonPrizeIndex].unlocked = true;

			// remove coins
			GameState.Instance.totalCoins = GameState.Instance.totalCoins - 100;
			DiamondText.GetComponent<Text> ().text = GameState.Instance.totalCoins.ToString ();

			// Cleared after any prize; the main menu flashes its shop and album buttons only while
			// this is false.
			GameState.Instance.firstWinPrize = false;

		} else {
			
			// pick random character
			wonPrizeIndex = UnityEngine.Random.Range(3,11);
			while (wonPrizeIndex == GameState.Instance.lastWonPrizeId1Character) {
				wonPrizeIndex = UnityEngine.Random.Range(3,11);
			}

			wonItemCharacter = GameState.characterItems [wonPrizeIndex];
			wasUnlockedAlready = wonItemCharacter.unlocked;


			// HARD LIMIT OF NEW CHARACTERS
			if (wasUnlockedAlready) {
				GameState.Instance.lastNewCharacter++; 
				if (GameState.Instance.lastNewCharacter > 3) {
					GameState.Instance.lastNewCharacter = 0;
					int _lockedCharacterIndex = GameState.Instance.PickRandomLockedCharacter ();
					if (_lockedCharacterIndex > -1) {
						wonPrizeIndex = _lockedCharacterIndex;
						wonItemCharacter = GameState.characterItems [wonPrizeIndex];
						wasUnlockedAlready = wonItemCharacter.unlocked;
					}
				}
			} else {
				GameState.Instance.lastNewCharacter = 0;
			}

			GameState.Instance.lastWonPrizeId1Character = wonPrizeIndex;


			GameState.characterItems[wonPrizeIndex].unlocked = true;

			// remove coins
			GameState.Instance.totalCoins = GameState.Instance.totalCoins - 100;
			DiamondText.GetComponent<Text> ().text = GameState.Instance.totalCoins.ToString ();
						
			GameState.Instance.firstWinPrize = false;
		}


		// slide away other prize and alert box
		float animStartTime = Time.time;
		float animDuration = 0.3f;


		if (_prizeType == 1) {
		
			Vector2 startPos = PrizeBoxCharacter.GetComponent<RectTransform> ().anchoredPosition;
			Vector2 _finalPos = new Vector2(PrizeBoxCharacter.GetComponent<RectTransform> ().anchoredPosition.x + canvasWidth, PrizeBoxCharacter.GetComponent<RectTransform> ().anchoredPosition.y);

			// The loop exits on the first frame past the duration, so t may stop short of 1; the
			// box hidden afterwards does not need to land exactly.
			while (Time.time - animStartTime <= animDuration) {
				float t = GameState.QuadEaseOut (Time.time - animStartTime, 0, 1, animDuration);
				PrizeBoxCharacter.GetComponent<RectTransform> ().anchoredPosition = Vector2.Lerp (startPos, _finalPos, t);
				yield return null;
			}

			PrizeBoxCharacter.SetActive(false);
		

			yield return new WaitForSeconds(0.1f);

			// slide box
			animStartTime = Time.time;
			startPos = PrizeBoxBall.GetComponent<RectTransform> ().anchoredPosition;
			_finalPos = new Vector2(0,-50);
			while (Time.time - animStartTime <= animDuration) {
				float t = GameState.QuadEaseOut (Time.time - animStartTime, 0, 1, animDuration);
				PrizeBoxBall.GetComponent<RectTransform> ().anchoredPosition = Vector2.Lerp (startPos, _finalPos, t);
				PrizeBoxBall.GetComponent<RectTransform> ().localScale = Vector3.Lerp (new Vector3 (baseBoxScale, baseBoxScale, 1), new Vector3 (zoomBoxScale, zoomBoxScale, 1), t);
				yield return null;
			}
			// Snap to the exact end pose, since the last eased frame may fall short.
			PrizeBoxBall.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0,-50);
			PrizeBoxBall.GetComponent<RectTransform> ().localScale = new Vector3 (zoomBoxScale, zoomBoxScale, 1);
		
		} else {

			Vector2 startPos = PrizeBoxBall.GetComponent<RectTransform> ().anchoredPosition;
			Vector2 _finalPos = new Vector2(PrizeBoxBall.GetComponent<RectTransform> ().anchoredPosition.x + canvasWidth, PrizeBoxBall.GetComponent<RectTransform> ().anchoredPosition.y);

			while (Time.time - animStartTime <= animDuration) {
				float t = GameState.QuadEaseOut (Time.time - animStartTime, 0, 1, animDuration);
				PrizeBoxBall.GetComponent<RectTransform> ().anchoredPosition = Vector2.Lerp (startPos, _finalPos, t);
				yield return null;
			}

			PrizeBoxBall.SetActive(false);


			yield return new WaitForSeconds(0.1f);

			// slide box
			animStartTime = Time.time;
			startPos = PrizeBoxCharacter.GetComponent<RectTransform> ().anchoredPosition;
			_finalPos = new Vector2(0,-50);
			while (Time.time - animStartTime <= animDuration) {
				float t = GameState.QuadEaseOut (Time.time - animStartTime, 0, 1, animDuration);
				PrizeBoxCharacter.GetComponent<RectTransform> ().anchoredPosition = Vector2.Lerp (startPos, _finalPos, t);
				PrizeBoxCharacter.GetComponent<RectTransform> ().localScale = Vector3.Lerp (new Vector3 (baseBoxScale, baseBoxScale, 1), new Vector3 (zoomBoxScale, zoomBoxScale, 1), t);
				yield return null;
			}
			PrizeBoxCharacter.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0,-50);
			PrizeBoxCharacter.GetComponent<RectTransform> ().localScale = new Vector3 (zoomBoxScale, zoomBoxScale, 1);
		}



		yield return new WaitForSeconds(0.3f);
		GameState.Instance.PlayClipAtPoint (Resources.Load (GameState.sfxPath + "box-shake") as AudioClip, transform.position, 1, 1);

		float giftStartTime = Time.time;
		float giftFlashTime = 0.3f;
		// Captured before the shake and restored after the box is hidden.
		Vector2 giftScale = _prizeType == 1 ? PrizeBoxBall.transform.localScale : PrizeBoxCharacter.transform.localScale;



		// shake
		float shakeDuration = 2;
		float shakeFrequency = 15f;
		float shakeBounds = 25;

		Vector2 shakeStartDir = new Vector2 (1, 1);
		float shakeStartTime = Time.time;


		while (Time.time - shakeStartTime <= shakeDuration) {

			float shakeTimer = Time.time - shakeStartTime;
			float t = shakeTimer / shakeDuration;
			float freq = Mathf.Lerp (shakeFrequency, 4 * shakeFrequency, t);
			Vector2 offset = new Vector2 (Mathf.Lerp(shakeBounds, 0, t) * Mathf.Sin (shakeTimer * freq), Mathf.Lerp(shakeBounds, 0, t) * Mathf.Sin (shakeTimer * freq *2));
			// -50 keeps the shake centred on the box's resting position from the slide.
			Vector2 shakeOffset = new Vector2 (offset.x * shakeStartDir.x, -50 + offset.y * shakeStartDir.y);
			if (_prizeType == 1) {
				PrizeBoxBall.transform.localPosition = shakeOffset;
			} else {
				PrizeBoxCharacter.transform.localPosition = shakeOffset;
			}
			yield return null;
		}


		// RIP
		GameState.Instance.PlayClipAtPoint (Resources.Load (GameState.sfxPath + "box-rip-short") as AudioClip, transform.position, 1, 1);
		WinPrizeFlashPanel.SetActive (true);
		if (_prizeType == 1) {
			PrizeBoxBall.SetActive (false);
			PrizeBoxBall.transform.localScale = giftScale;
		} else {
			PrizeBoxCharacter.SetActive (false);
			PrizeBoxCharacter.transform.localScale = giftScale;
		}



		// save all changes
		GameState.Instance.CountUnlockedShopItems();
		GameState.Instance.CountUnlockedCharacterItems ();
		GameState.Instance.UnlockEnvironments();
		GameState.Instance.SaveBase();

		// The confetti pool is built once, on the first reveal.
		if (!confettiInited) {
			InitConfetti ();
		}

		// Sprite names pad the id to two digits, e.g. ball id 7 loads ball07.
		string prizeFile = _prizeType == 1 ? "ball" + wonItemBall.id.ToString("D2") : "character" + wonItemCharacter.id.ToString ("D2");
		Sprite prizeImage = Resources.Load<Sprite> (GameState.spritesPath + prizeFile);
		// Width fixed at 100 with height from the sprite's aspect; e.g. 200x300 bounds give
		// 100x150.
		PrizeImage.GetComponent<RectTransform> ().sizeDelta = new Vector2 (100, 100 * (prizeImage.bounds.size.y / prizeImage.bounds.size.x));
		PrizeImage.GetComponent<Image> ().sprite = prizeImage;
		PrizeImage.GetComponent<Image>().material = _prizeType == 1 ? GameState.Instance.normalSprite : GameState.Instance.normalSkinSprite;
		PrizeImage.SetActive (true);

		string prizeDescription = _prizeType == 1 ? wonItemBall.description : wonItemCharacter.description;
		PrizeNameText.GetComponent<Text> ().text = prizeDescription;
		PrizeNameText.SetActive (true);

		// The info line is filled only for a newly unlocked item.
		PrizeInfoText.GetComponent<Text> ().text = wasUnlockedAlready ? string.Empty : GameState.GetLocalisedString(17);
		PrizeInfoText.SetActive (true);

		if (!wasUnlockedAlready) {
		
			// play sfx
			GameState.Instance.PlayClipAtPoint (Resources.Load (GameState.sfxPath + "crowd-0" + UnityEngine.Random.Range(1,8).ToString ()) as AudioClip, transform.position, 1, 1);
			GameState.Instance.PlayClipAtPoint (Resources.Load (GameState.sfxPath + "clap-0" + UnityEngine.Random.Range(1,6).ToString()) as AudioClip, transform.position, 1, 1);

		}

		// Re-checked after the charge; e.g. 150 diamonds become 50, disabling and greying the
		// button.
		WinPrizeAgainButton.GetComponent<Button> ().enabled = GameState.Instance.totalCoins >= 100;
		WinPrizeAgainButton.GetComponent<Image> ().color = GameState.Instance.totalCoins >= 100 ? Color.white : new Color(0.25f,0.25f,0.25f,1);

		// enable sharing buttons
		ShareImageWide.SetActive (true);
		ShareImage.SetActive (false);
		ShareReplay.SetActive (false);


		// The white flash panel fades from alpha 1 to 0 over 0.3 s with an ease-in curve, feeding
		// confetti each frame for a new item.
		giftStartTime = Time.time;
		while (Time.time - giftStartTime <= giftFlashTime) {
			float alpha = 1 - GameState.QuadEaseIn (Time.time - giftStartTime, 0, 1, giftFlashTime);
			WinPrizeFlashPanel.GetComponent<Image> ().color = new Color (1, 1, 1, alpha);

			if (!wasUnlockedAlready) {
				UpdateConfetti ();
			}

			yield return null;
		}
		WinPrizeFlashPanel.SetActive (false);
		// Recording stops once the flash ends; recordingReady was cleared when the box was opened.
		GameState.Instance.StopRecordingCoroutine ();
		// show prize

		giftStartTime = Time.time;
		// One more second of confetti before the claim buttons appear.
		giftFlashTime = 1;
		while (Time.time - giftStartTime <= giftFlashTime) {
			if (!wasUnlockedAlready) {
				UpdateConfetti ();
			}
			yield return null;
		}


		PrizeClaimedButtons.SetActive (true);

		// enable return buttons
		BackButton.SetActive (true);


		InjectAds ();


	}


	/// <summary>
	/// Returns to two closed boxes; the price is charged when the next box is opened.
	/// </summary>
	public void WinAgain(){
		Init ();
	}
		
		

	/// <summary>
	/// A won ball takes precedence over a character; with neither set, the screen just closes.
	/// </summary>
	public void Play(){

		if (wonItemBall != null) {
			GameState.randomBall = false;
			GameState.currentBallId = wonItemBall.id;
			GameState.Instance.UpdateCurrentBallImage ();
			GameState.Instance.UpdateCurrentWeather ();
		} else if (wonItemCharacter != null) {
			GameState.randomCharacter = false;
			GameState.currentCharacter = wonItemCharacter.id;
			GameState.Instance.UpdateCurrentCharacterAndEnvironment();
			GameState.Instance.UpdateCurrentWeather ();
		}
	
		GameState.Instance.WinPrizeClose (); 
	}

	/// <summary>
	/// Builds the pool of inactive confetti under confettiHolder, each with a random confetti01 to
	/// confetti05 sprite at height 100 and aspect-matched width, and silenced so falling off screen
	/// plays nothing.
	/// </summary>
	private void InitConfetti () {

		confetti = new GameObject[confettiCount];

		for (int i = 0; i < confettiCount; i++) {


			Sprite spr = Resources.Load<Sprite> (GameState.spritesPath + "confetti0" + Random.Range(1,6).ToString());

			confetti [i] = Instantiate (Resources.Load (GameState.prefabsPath + "UIConfetti"), Vector3.zero, Quaternion.identity) as GameObject;
			confetti [i].SetActive (false);
			confetti [i].GetComponent<UIDiamondScript> ().playSound = false;
			confetti [i].transform.SetParent (confettiHolder.transform, false);


			confetti [i].GetComponent<RectTransform> ().sizeDelta = new Vector2 (100 * (spr.bounds.size.x/spr.bounds.size.y), 100);
			confetti [i].GetComponent<Image> ().sprite = spr;
		}

		lastConfettiTime = Time.time;
		screenSize = new Vector2 (Screen.width, Screen.height) * 0.9f;

		confettiInited = true;

	}

	/// <summary>
	/// Spawns at most one piece per call, once more than 0.03 s have passed, reusing the first
	/// inactive slot; when all are active the timer still resets. UIDiamondScript deactivates
	/// pieces that fall off screen, freeing slots.
	/// </summary>
	private void UpdateConfetti () {

		if (Time.time - lastConfettiTime > 0.03f) {
			for (int i = 0; i < confettiCount; i++) {
				if (!confetti [i].activeSelf) {
					// Above the top edge; e.g. 1080x1920 gives screenSize 972x1728, so x within
					// ±441.8 and y from 1016.5 to 1329.2.
					confetti [i].GetComponent<RectTransform> ().localPosition = new Vector2 (Random.Range (-screenSize.x / 2.2f, screenSize.x / 2.2f), Random.Range (screenSize.y / 1.7f, screenSize.y / 1.3f));
					confetti [i].GetComponent<RectTransform> ().localRotation = Quaternion.Euler (0, 0, Random.Range (-50f, 50f));
					confetti [i].GetComponent<UIDiamondScript> ().speed = Random.Range (10f, 20);
					confetti [i].GetComponent<UIDiamondScript> ().rotationSpeed = Random.Range (-500f, 500f);
					float scl = Random.Range (0.3f, 0.8f);
					confetti [i].GetComponent<UIDiamondScript> ().transform.localScale = new Vector2 (scl, scl);
					confetti [i].SetActive (true);
					break;
				}
			}
			lastConfettiTime = Time.time;
		}

	}

	// -------------------------------------------

	// INJECTION //

	public void InjectAds() {
		// Shows an interstitial ad through MyAdsManager at the end of the reveal.
		MyAdsManager.Instance.ShowAds(eMyAdsTypes.INTERSTIAL);
	}

	// -------------------------------------------


}
