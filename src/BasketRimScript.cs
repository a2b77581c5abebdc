/*
 * Handles a ball landing on top of the rim. It removes the ball's vertical speed, keeps 65% of its
 * horizontal speed and pushes it up with a force capped just under the ball's previous cap, so
 * repeated rim bounces die out. The same landing may also start a screenshot capture. Every ball
 * hit also plays a rim sound, limited on each rim to once per 0.1 s.
 */
using UnityEngine;

public class BasketRimScript : MonoBehaviour
{
    private static float soundGap = 0.1f;
    private float lastSoundTime;

    void Start()
    {
        lastSoundTime = 0.0f;
    }

    void Update()
    {
        
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ball"))
        {
            float x = transform.position.x;
            float boxWidth = GetComponent<BoxCollider2D>().size.x;
            Vector2 ballP = collision.gameObject.transform.position;
            float circleRad = collision.gameObject.GetComponent<CircleCollider2D>().radius;
            float socketWidth = 0.40f;
            // Counts as a landing on top only if the contact normal's y is negative and the ball's
            // centre lies within the box width plus 0.4 ball radii of the rim's x.
            if (collision.contacts[0].normal.y < 0 && ballP.x > x - circleRad * socketWidth - boxWidth && ballP.x < x + circleRad * socketWidth + boxWidth)
            {
                // The ball's centre must also be at least half a radius above the top of the box.
                if (ballP.y >= (transform.position.y + GetComponent<BoxCollider2D>().bounds.extents.y + circleRad * 0.5f))
                {
                    collision.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(collision.gameObject.GetComponent<Rigidbody2D>().velocity.x * 0.65f, 0f);
                    // Force is impact speed × 45, capped at 98% of the ball's last value. Example:
                    // speed 3 gives 135, so the next landing can push at most 132.3.
                    float upForce = Mathf.Clamp(collision.relativeVelocity.magnitude * 45.0f, 0, collision.gameObject.GetComponent<BallScript>().lastBounceMagnitude * 0.98f);
                    collision.gameObject.GetComponent<BallScript>().lastBounceMagnitude = upForce;

                    // The horizontal part pushes against the ball's remaining x velocity.
                    collision.gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(-collision.gameObject.GetComponent<Rigidbody2D>().velocity.x * 35.0f, upForce));

                    if (!GameState.Instance.screenshotReady || (!GameState.Instance.slowmoScreenshotReady && GameState.Instance.followBall))
                    {
                        StartCoroutine(GameState.Instance.CaptureScreenshotToRenderTexture(0.1f, GameState.Instance.mainCamera.GetComponent<Camera>(), true, true));
                    }
                }
            }

            // Volume goes from 0.1 at speed 2 or less to 1.0 at speed 4 or more. A first bounce or
            // a speed over 4 adds 0.5, capped at 1, and the played volume is 40% of that. Example:
            // speed 3 on the first bounce gives 0.55, then 1.0, and plays at 0.4.
            float maxVolume = 0.1f + 0.9f * (Mathf.Clamp(collision.relativeVelocity.magnitude, 2, 4) - 2) / 2;

            if (collision.gameObject.GetComponent<BallScript>().bounces == 0 || collision.relativeVelocity.magnitude > 4)
            {
                maxVolume = Mathf.Clamp(maxVolume + 0.5f, 0, 1);
            }

            if (Time.time - lastSoundTime > soundGap)
            {
                lastSoundTime = Time.time;
                maxVolume = maxVolume * 0.4f;
                // The integer Random.Range excludes 6, so one of clips 01 to 05 is chosen.
                GameState.Instance.PlayClipAtPoint(Resources.Load(GameState.sfxPath + "basket-rim-0" + UnityEngine.Random.Range(1, 6)) as AudioClip, transform.position, 1.0f, maxVolume);
            }
        }
    }
}
