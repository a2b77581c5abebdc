/*
 * Sets up the in-game UI canvas: Awake picks the CanvasScaler matching axis from the screen
 * aspect, and each enable hides GameState's banner and text overlays so none carry over from
 * earlier play.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameScript : MonoBehaviour {

	public GameObject UICanvas;
	public GameObject UIPadding;
	public GameObject coinsText;
	public GameObject windIcon;
	public GameObject windBarLeft, windBarRight;

	void Awake () {

		// Wider than 0.6 matches height; e.g. 1080x1920 gives 0.5625, so width is matched.
		if ((float)Screen.width / Screen.height > 0.6f) {
			UICanvas.GetComponent<CanvasScaler> ().matchWidthOrHeight = 1;
		} else {
			UICanvas.GetComponent<CanvasScaler> ().matchWidthOrHeight = 0;
		}
	}

	void Start () {
	
	}

	void OnEnable(){
		GameState.Instance.cleanShotBg.SetActive (false);
		GameState.Instance.cleanShotText.SetActive (false);
		GameState.Instance.DiamondWrapper.SetActive (false);
		GameState.Instance.FeverBg.SetActive (false);
		GameState.Instance.FeverText.SetActive (false);
		GameState.Instance.LastShotBg.SetActive (false);
		GameState.Instance.LastShotText.SetActive (false);
		GameState.Instance.WindBg.SetActive (false);
		GameState.Instance.WindText.SetActive (false);
		GameState.Instance.WindArrows.SetActive (false);
	}
		

	void Update () {

	

	}
		

	

}
