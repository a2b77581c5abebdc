/*
 * Follows one shot ball from the moment it is enabled until it switches itself off. Each frame it
 * adds to its lifetime, decides early whether the shot can no longer score, keeps its floor shadow
 * under it and releases float particles from GameState's shared pool; each collision plays a
 * bounce sound or changes the sprite. Missed, Decided and Scored mark the ball as decided and
 * lower GameState's undecided-ball count; Missed and Decided also move it to the DecidedBall layer
 * at once, and Scored does so after a delay. All three set life so the ball stays visible
 * decidedLife more seconds. OnEnable resets the per-shot state and reads the basket's dead zones,
 * so the basket must already be on GameState's player when a ball is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallScript : MonoBehaviour
{
    /// <summary>
    /// Found in Awake by the "Player" tag. Missed reads its aiming, levelEnded and isLastShot flags
    /// to decide whether the game ends.
    /// </summary>
    private PlayerScript player;

    public GameObject shadow;
    public GameObject fire;

    /// <summary>
    /// Seconds since enable. Once the ball is decided it is set to maxLife - decidedLife (10 - 3 =
    /// 7), so the ball is switched off 3 seconds later.
    /// </summary>
    public float life;
    /// <summary>
    /// Starts at the floor's y in OnEnable and only ever rises, to the largest y seen in Update.
    /// </summary>
    public float highestPoint;
    public int bounces;

    private Vector2 thisPos;
    public Vector2 prevPos;

    public bool scored;
    public bool missed;
    public bool decided;

    /// <summary>
    /// Taken from the collider's shared physics material and used to predict the next floor bounce
    /// in Update.
    /// </summary>
    public float bounciness;

    public bool legit;

    private float maxLife = 10.0f;
    private float decidedLife = 3.0f;

    /// <summary>
    /// Copied from the basket's transforms in OnEnable, so a basket that moves after that is not
    /// seen until the next enable.
    /// </summary>
    private float deadRight;
    private float deadLeft;
    private float deadBottom;

    private float basketPosY;

    /// <summary>
    /// Starts at infinity, so the first rim or wood bounce has no upper cap. Those scripts then cap
    /// each later upward force at 98% of this value.
    /// </summary>
    public float lastBounceMagnitude;

    /// <summary>
    /// Compared with soundGap (0.1 s) so that a burst of contacts plays at most one bounce sound.
    /// </summary>
    private float lastSoundTime;

    private float nextParticleTime;
    /// <summary>
    /// These settings are copied onto every particle this ball activates.
    /// </summary>
    public bool particlesOn;
    public bool gravityOn;
    public bool rotateOn;
    public bool scalingOn;
    public velocityType velocityType;
    public float particleBounciness;

    private void Awake()
    {
        // Requires a GameObject tagged "Player" that has a PlayerScript.
        player = GameObject.FindWithTag("Player").GetComponent<PlayerScript>();
        bounciness = GetComponent<CircleCollider2D>().sharedMaterial.bounciness;
        // A new ball starts undecided; Missed, Decided and ScoredLayer move it to DecidedBall.
        gameObject.layer = LayerMask.NameToLayer("UndecidedBall");

        nextParticleTime = Time.time;
    }

    private static float soundGap = 0.1f; 

    void Start()
    {
        lastSoundTime = 0.0f;
    }

    void OnEnable()
    {
        deadRight = GameState.Instance.player.basket.GetComponent<BasketScript>().deadzoneRight.position.x;
        deadLeft = GameState.Instance.player.basket.GetComponent<BasketScript>().deadzoneLeft.position.x;
        deadBottom = GameState.Instance.player.basket.GetComponent<BasketScript>().deadzoneBottom.position.y;
        
        basketPosY = player.basket.GetComponent<BasketScript>().basketPos.position.y;

        highestPoint = GameState.Instance.floor.position.y;
        life = 0;
        bounces = 0;
        thisPos = transform.position;
        prevPos = thisPos;
        scored = false;
        missed = false;
        decided = false;
        legit = false;

        lastBounceMagnitude = float.PositiveInfinity;

        shadow.SetActive(true);
        shadow.transform.position = new Vector2(transform.position.x, GameState.Instance.floor.position.y);
        shadow.transform.rotation = Quaternion.identity;
        // Width shrinks with height: y = -3 gives 1, y = 0 gives 0.5 and y >= 3 gives 0. The y
        // scale is the inverse of the ball's own y scale.
        shadow.transform.localScale = new Vector3(1.0f - Mathf.Clamp((transform.position.y + 3) / 6.0f, 0.0f, 1.0f), 1.0f / transform.localScale.y, 1.0f);

        // Fire is shown only if fever is active at the moment of enable. Update keeps it rotated
        // but never toggles it.
        fire.SetActive(GameState.Instance.feverActive);

        // The first particle comes 0.2 s after enable. Ball id 58 adds a random 0 to 1 s on top.
        nextParticleTime = Time.time + (GameState.currentBallId == 58 ? 0.2f + UnityEngine.Random.value : 0.2f);
    }

    void OnDisable()
    {
        shadow.SetActive(false);
    }

    /// <summary>
    /// If the ball is still undecided, reports the miss first. Challenge games end at once. Other
    /// games start the missed-shot coroutine and also end if this is the last shot, the player is
    /// not aiming and at most one undecided ball remains; the count is not yet lowered here, so
    /// that one ball is this one.
    /// </summary>
    public void Missed()
    {
        if (!decided)
        {
            if (GameState.currentGameState == gameState.ChallengeGame)
            {
                GameState.Instance.EndGame();
            }
            else if (!player.aiming && !player.levelEnded && GameState.Instance.undecidedBallCount <= 1 && player.isLastShot)
            {
                GameState.Instance.StartMissedShotCoroutine();
                GameState.Instance.EndGame();
            }
            else
            {
                GameState.Instance.StartMissedShotCoroutine();
            }
        }
        missed = true;
        decided = true;
        gameObject.layer = LayerMask.NameToLayer("DecidedBall");
        // Leaves 3 s of life before Update switches the ball off.
        life = maxLife - decidedLife;
        // Uses Unity's object truth test, so the count and scoring steps are skipped when no
        // GameState instance exists.
        if (GameState.Instance)
        {
            GameState.Instance.undecidedBallCount--;

            // In time trial a miss costs one point, resets fever to 0 and shows "-1" through
            // MissedScore.
            if (GameState.currentGameState == gameState.TimeTrialGame)
            {
                GameState.Instance.IncreaseCurrentPoints(-1);
                GameState.Instance.SetFever(0.0f);
            }

            MissedScore();
        }
    }

    /// <summary>
    /// Marks the ball decided without scoring or missing it. Only the first call lowers the
    /// undecided count, but every call resets life to 7, which restarts the 3-second delay.
    /// </summary>
    public void Decided()
    {
        if (!decided && GameState.Instance)
        {
            GameState.Instance.undecidedBallCount--;
            decided = true;
            gameObject.layer = LayerMask.NameToLayer("DecidedBall");
        }
        life = maxLife - decidedLife;
    }

    void Update()
    {
        life += Time.deltaTime;
        // After 10 s the ball is switched off. A ball that is neither decided nor scored is first
        // reported as missed.
        if (life > maxLife)
        {
            if (!decided && !scored)
            {
                Missed();
            }
            if (!decided && GameState.Instance)
            {
                GameState.Instance.undecidedBallCount--;
            }
            if (GameState.Instance)
            {
                // Lowered once per ball, because deactivation stops further Update calls.
                GameState.Instance.currentBallCount--;
            }

            gameObject.SetActive(false);
        }
        else
        {
            // The dead-zone checks run only while the ball is undecided.
            if (!decided)
            {
                // Moving outward past either side dead zone is a miss; a ball past the zone but
                // moving back toward the basket is left alone.
                if ((transform.position.x > deadRight && GetComponent<Rigidbody2D>().velocity.x > 0) ||
                    (transform.position.x < deadLeft && GetComponent<Rigidbody2D>().velocity.x < 0))
                {
                    Missed();
                }
                else if (transform.position.y < deadBottom)
                {
                    // While falling below the bottom dead zone, predicts the peak of the next
                    // floor bounce using vertical motion and gravity only. It turns the current
                    // speed into the extra drop height v²/2g, takes the impact speed sqrt(2gh)
                    // times bounciness as the rebound speed u, and gets the peak as u²/2g above
                    // the floor. Example with g = 9.81, v = -4, 1 unit above the floor and
                    // bounciness 0.5: h = 1.815, u = 2.98, peak = 0.45 above the floor. It is a
                    // miss if that peak is below basketPosY.
                    if(GetComponent<Rigidbody2D>().velocity.y < 0)
                    {
                        float heightDiff = transform.position.y - GameState.Instance.floor.position.y;
                        float yUpHeight = GetComponent<Rigidbody2D>().velocity.y * GetComponent<Rigidbody2D>().velocity.y / (2.0f * Mathf.Abs(Physics2D.gravity.y));
                        float h = yUpHeight + heightDiff;
                        float initSpeed = Mathf.Sqrt(2 * Mathf.Abs(Physics2D.gravity.y) * h) * bounciness;
                        float tHalf = initSpeed / Mathf.Abs(Physics2D.gravity.y);
                        float expectedY = (tHalf * initSpeed / 2.0f) + GameState.Instance.floor.position.y;
                        if (expectedY < basketPosY)
                        {
                            Missed();
                        }
                    }
                }
            }
            // Updated after the miss checks, so prevPos is the position from the previous frame.
            prevPos = thisPos;
            thisPos = transform.position;
            shadow.transform.position = new Vector2(transform.position.x, GameState.Instance.floor.position.y);
            shadow.transform.rotation = Quaternion.identity;
            shadow.transform.localScale = new Vector3(1.0f - Mathf.Clamp((transform.position.y + 3) / 6.0f, 0.0f, 1.0f), 1.0f / transform.localScale.y, 1.0f);
            if (thisPos.y > highestPoint) 
            {
                highestPoint = thisPos.y;
            }

            // When due, takes the first inactive particle in the pool, places it 0.5 above the
            // ball (0.5 below for ball id 58), gives it 1.3–1.7 s of life plus a per-id offset and
            // this ball's settings, then activates it. Only one particle is started per frame. If
            // all are busy, nextParticleTime stays unchanged and the check repeats next frame.
            if (particlesOn)
            {
                if (Time.time > nextParticleTime)
                {
                    for (int i = 0; i < GameState.ballFloatParticlesCount; i++)
                    {
                        if (!GameState.Instance.ballFloatParticles[i].gameObject.activeSelf)
                        {
                            float particleOffset = (GameState.currentBallId == 58) ? -0.5f : 0.5f;
                            GameState.Instance.ballFloatParticles[i].gameObject.transform.position = transform.position + new Vector3(0.0f, particleOffset, 0.0f);
                            float maxLifeOffset = 0;
                            // Example: ball id 11 gets a particle lifetime of 2.3–2.7 s; ids 8, 18
                            // and 43 get 0.6–1.0 s.
                            if (GameState.currentBallId == 8 || GameState.currentBallId == 18 || GameState.currentBallId == 43) maxLifeOffset = -0.7f;
                            if (GameState.currentBallId == 11) maxLifeOffset = 1;
                            if (GameState.currentBallId == 59) maxLifeOffset = 0.5f;
                            if (GameState.currentBallId == 62 || GameState.currentBallId == 64) maxLifeOffset = 1;

                            GameState.Instance.ballFloatParticles[i].maxLife = UnityEngine.Random.Range(1.3f, 1.7f) + maxLifeOffset;
                            GameState.Instance.ballFloatParticles[i].gravityOn = this.gravityOn;
                            GameState.Instance.ballFloatParticles[i].rotateOn = this.rotateOn;
                            GameState.Instance.ballFloatParticles[i].scalingOn = this.scalingOn;
                            GameState.Instance.ballFloatParticles[i].velocityType = this.velocityType;
                            GameState.Instance.ballFloatParticles[i].particleBounciness = this.particleBounciness;
                            GameState.Instance.ballFloatParticles[i].gameObject.SetActive(true);

                            // The gap until the next particle depends on the ball id. The default
                            // is 0.2–0.3 s.
                            if (GameState.currentBallId == 8)
                            {
                                nextParticleTime = Time.time + UnityEngine.Random.Range(0.2f, 0.9f);
                            }
                            else if (GameState.currentBallId == 11)
                            {
                                nextParticleTime = Time.time + UnityEngine.Random.Range(0.4f, 1.0f);
                            }
                            else if (GameState.currentBallId == 2 || GameState.currentBallId == 14)
                            {
                                nextParticleTime = Time.time + UnityEngine.Random.Range(0.3f, 0.8f);
                            }
                            else if (GameState.currentBallId == 18)
                            {
                                nextParticleTime = Time.time + UnityEngine.Random.Range(0.05f, 0.1f);
                            }
                            else if (GameState.currentBallId == 33)
                            {
                                nextParticleTime = Time.time + UnityEngine.Random.Range(0.4f, 1.0f);
                            }
                            else if (GameState.currentBallId == 58)
                            {
                                nextParticleTime = Time.time + UnityEngine.Random.Range(1.8f, 3f);
                            }
                            else
                            {
                                nextParticleTime = Time.time + UnityEngine.Random.Range(0.2f, 0.3f);
                            }
                            break;
                        }
                    }
                }
            }
        }

        // Mirrors the ball's z rotation onto the fire. This runs every frame, including the frame
        // the ball expires.
        fire.transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, -transform.rotation.eulerAngles.z));
    }

    /// <summary>
    /// Sets scored at once but delays the layer change by 0.5 s through ScoredLayer. The undecided
    /// count drops only if the ball was not yet decided.
    /// </summary>
    public void Scored()
    {
        scored = true;
        StartCoroutine(ScoredLayer());
        if (!decided)
        {
            GameState.Instance.undecidedBallCount--;
            decided = true;
        }
        life = maxLife - decidedLife;
    }

    /// <summary>
    /// Switches the layer after 0.5 s of scaled time, and only if scored is still set then. Unity
    /// stops the coroutine if the ball is deactivated first.
    /// </summary>
    public IEnumerator ScoredLayer()
    {
        yield return new WaitForSeconds(0.5f);
        if (scored)
        {
            gameObject.layer = LayerMask.NameToLayer("DecidedBall");
        }
    }

    /// <summary>
    /// Contacts with "Chain" objects are ignored entirely. A sound, and a counted bounce, happen at
    /// most once every 0.1 s.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (!collision.gameObject.CompareTag("Chain"))
        {
            if (Time.time - lastSoundTime > soundGap)
            {
                // Volume starts at 1 and falls by 0.2 per earlier bounce down to 0.2, then is
                // scaled by impact speed / 15, clamped to 0.2–1. Example: 2 bounces at speed 9
                // gives 0.6 × 0.6 = 0.36. Speeds under 3 are silent.
                float maxSoundLevel = Mathf.Clamp(1f - bounces * 0.2f, 0.2f, 1f);
                maxSoundLevel = maxSoundLevel * Mathf.Clamp(collision.relativeVelocity.magnitude / 15.0f, 0.2f, 1.0f);

                if (collision.relativeVelocity.magnitude < 3)
                {
                    maxSoundLevel = 0;
                }

                bounces++;

                lastSoundTime = Time.time;

                if (maxSoundLevel > 0)
                {

                    // The clip name is the two-digit ball id plus "-1" or "-2", since the integer
                    // Random.Range excludes 3. Ball 28 hitting Environment uses "-3" instead.
                    if (GameState.currentBallId >= 1 && GameState.currentBallId <= 76)
                    {
                        if (GameState.currentBallId == 28 && collision.gameObject.CompareTag("Environment"))
                        {
                            GameState.Instance.PlayClipAtPoint(Resources.Load(GameState.sfxPath + "ball" + GameState.currentBallId.ToString("D2") + "-" + "3") as AudioClip, transform.position, 1.0f, maxSoundLevel);
                        }
                        else
                        {
                            GameState.Instance.PlayClipAtPoint(Resources.Load(GameState.sfxPath + "ball" + GameState.currentBallId.ToString("D2") + "-" + UnityEngine.Random.Range(1, 3)) as AudioClip, transform.position, 1.0f, maxSoundLevel);
                        }
                    }
                }
            }

            // Ball 54 sticks on an Environment hit. It switches to sprite variant 2, becomes
            // kinematic with its motion zeroed and its collider off, sits 0.425 above the first
            // contact point, and is parented to the car if the object hit has a CarScript. Any
            // other non-chain hit shows variant 1.
            if (GameState.currentBallId == 54)
            {
                if (collision.gameObject.CompareTag("Environment"))
                {
                    gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(GameState.spritesPath + "ball" + GameState.currentBallId.ToString("D2") + "-" + "2");
                    gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
                    gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    gameObject.GetComponent<Rigidbody2D>().angularVelocity = 0;
                    gameObject.GetComponent<CircleCollider2D>().enabled = false;
                    gameObject.transform.localRotation = Quaternion.identity;
                    transform.position = new Vector3(collision.contacts[0].point.x, collision.contacts[0].point.y+0.425f, transform.position.z);
                    if(collision.gameObject.GetComponent<CarScript>() != null)
                    {
                        transform.parent = collision.gameObject.GetComponent<CarScript>().car.transform;
                    }
                }
                else
                {
                    gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(GameState.spritesPath + "ball" + GameState.currentBallId.ToString("D2") + "-" + "1");
                }
            }

            if (GameState.currentBallId == 56)
            {
                // Alternates between the base sprite and variant "-1" as the counted bounces go
                // even and odd.
                gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(GameState.spritesPath + "ball" + GameState.currentBallId.ToString("D2") + ((bounces%2) == 0 ? "" : "-" + "1"));
            }

            // Ball 28 sticks on Environment hits the same way ball 54 does, but with sprite
            // variant 1.
            if (GameState.currentBallId == 28 && collision.gameObject.CompareTag("Environment"))
            {
                gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(GameState.spritesPath + "ball" + GameState.currentBallId.ToString("D2") + "-" + "1");
                gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
                gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                gameObject.GetComponent<Rigidbody2D>().angularVelocity = 0;
                gameObject.GetComponent<CircleCollider2D>().enabled = false;
                gameObject.transform.localRotation = Quaternion.identity;
                transform.position = new Vector3(collision.contacts[0].point.x, collision.contacts[0].point.y + 0.425f, transform.position.z);
                if (collision.gameObject.GetComponent<CarScript>() != null)
                {
                    transform.parent = collision.gameObject.GetComponent<CarScript>().car.transform;
                }
            }
        }
    }

    /// <summary>
    /// Only time trial shows a penalty, as "-1" at the ball's position.
    /// </summary>
    public void MissedScore()
    {
        if (GameState.currentGameState == gameState.TimeTrialGame)
        {
            GameState.Instance.ShowScore(-1, "-1", transform.position);
        }
    }

}
