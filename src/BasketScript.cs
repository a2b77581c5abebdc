/*
 * Updates the basket's visuals every frame. It mirrors wind direction and strength on three
 * arrows, scales both fever bars, shows fire while fever is active, keeps the floor shadow under
 * the basket and alternates the mouse sprite. Its public transforms give BallScript the dead zones
 * and basket height. Awake deactivates the object, so Start, and with it Init, runs only once
 * something activates the basket.
 */
using UnityEngine;

public class BasketScript : MonoBehaviour
{
    public SpringJoint2D spring1;
    public SpringJoint2D spring2;

    public float shadowOffsetX;

    public GameObject feverBar1;
    public GameObject feverBar2;
    public GameObject windBar;

    public GameObject windContainer;
    public GameObject windArrow1;
    public GameObject windArrow2;
    public GameObject windArrow3;

    public GameObject desk;
    public GameObject mouse;
    private float mouseTimer;
    private int mouseState;

    public Transform ballPos;
    public Transform basketPos;
    public Transform deadzoneRight;
    public Transform deadzoneLeft;
    public Transform deadzoneBottom;
    public Transform shadow;
    public Transform boundary1;
    public Transform boundary2;

    public GameObject scoreBoard;
    public GameObject timerTextDigit1;
    public GameObject timerTextDigit2;

    public GameObject fire;

    private void Awake()
    {
        // Keeps the shadow's starting local x so UpdateShadow can hold the same horizontal offset
        // from the basket.
        shadowOffsetX = shadow.localPosition.x;
        gameObject.SetActive(false);

        mouseTimer = Time.time + Random.Range(0.5f, 3f);
        mouseState = 0;
    }

    void Start()
    {
        Init();
        UpdateShadow();
    }

    /// <summary>
    /// Shows the scoreboard and timer digits only in time trial, and the mouse only for ball id 55.
    /// Mode and ball id are read only when this runs, so a later change needs another call.
    /// </summary>
    public void Init()
    {
        if (GameState.currentGameState == gameState.TimeTrialGame)
        {
            scoreBoard.SetActive(true);
            timerTextDigit1.SetActive(true);
            timerTextDigit2.SetActive(true);
        }
        else
        {
            scoreBoard.SetActive(false);
            timerTextDigit1.SetActive(false);
            timerTextDigit2.SetActive(false);
        }

        mouse.SetActive(GameState.currentBallId == 55);
        // Loads the sliced sheet "mouse01" and shows frame mouseState, which is always 0 or 1.
        mouse.GetComponent<SpriteRenderer>().sprite = Resources.LoadAll<Sprite>(GameState.spritesPath + "mouse01")[mouseState];
    }

    void Update()
    {
        if (GameState.Instance.windSpeed != 0)
        {
            if (!windContainer.activeSelf) windContainer.SetActive(true);

            // Signed share of the maximum wind. The container is flipped for negative wind, and
            // arrows light up above 0, 0.4 and 0.7 of that share. Example: half the maximum wind
            // blowing left mirrors the container and lights arrows 1 and 2.
            float windIntensity = GameState.Instance.windSpeed != 0 ? GameState.Instance.windSpeed / GameState.maxWindSpeed : 0f;
            windContainer.transform.localScale = GameState.Instance.windSpeed > 0 ? Vector3.one : new Vector3(-1, 1, 1);
            windArrow1.GetComponent<SpriteRenderer>().color = Mathf.Abs(windIntensity) > 0f ? Color.white : new Color(1, 1, 1, 0.15f);
            windArrow2.GetComponent<SpriteRenderer>().color = Mathf.Abs(windIntensity) > 0.4f ? Color.white : new Color(1f, 1f, 1f, 0.15f);
            windArrow3.GetComponent<SpriteRenderer>().color = Mathf.Abs(windIntensity) > 0.7f ? Color.white : new Color(1f, 1f, 1f, 0.15f);
        }
        else
        {
            if (windContainer.activeSelf) windContainer.SetActive(false);
        }

        // Bar height is fever / feverMax, so a full fever gives a y scale of 1.
        feverBar1.transform.localScale = new Vector3(feverBar1.transform.localScale.x, GameState.Instance.fever / GameState.feverMax, 1);
        feverBar2.transform.localScale = new Vector3(feverBar2.transform.localScale.x, GameState.Instance.fever / GameState.feverMax, 1);

        UpdateShadow();

        if (GameState.Instance.feverActive)
        {
            if (!fire.activeSelf) fire.SetActive(true);
        }
        else
        {
            if (fire.activeSelf) fire.SetActive(false);
        }

        // Swaps the mouse frame at random 0.5–3 s intervals, even while the mouse is hidden.
        if (Time.time > mouseTimer)
        {
            mouseTimer = Time.time + Random.Range(0.5f, 3f);
            mouseState++;
            if (mouseState > 1) mouseState = 0;
            mouse.GetComponent<SpriteRenderer>().sprite = Resources.LoadAll<Sprite>(GameState.spritesPath + "mouse01")[mouseState];
        }
    }

    /// <summary>
    /// Keeps the shadow on the floor below the basket. Width is 1 - clamp((y + 3) / 6, 0, 0.7), so
    /// it never drops below 0.3. Example: a basket at y = 0 gives 0.5.
    /// </summary>
    public void UpdateShadow()
    {
        shadow.transform.position = new Vector2(transform.position.x + shadowOffsetX, GameState.Instance.floor.position.y);
        shadow.transform.rotation = Quaternion.identity;
        shadow.transform.localScale = new Vector3(1.0f - Mathf.Clamp((transform.position.y + 3) / 6.0f, 0.0f, 0.7f), 1.0f, 1.0f);
    }

    void FixedUpdate()
    {
    }
}
