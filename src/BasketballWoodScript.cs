/*
 * Plays hitSfx for each ball hit, at most once per 0.1 s per object, with volume rising from 0.2
 * at speed 2 to 1.0 at speed 4. When a ball lands on top, within the box width plus 0.55 ball
 * radii, it zeroes the ball's vertical speed, keeps 60% of its horizontal speed and pushes it
 * straight up. Like BasketRimScript, it adds no sideways push.
 */
using UnityEngine;

public class BasketballWoodScript : MonoBehaviour
{
    private static float soundGap = 0.1f;
    private float lastSoundTime;

    public string hitSfx;
    
    void Start()
    {
        lastSoundTime = 0.0f;
    }
    
    void Update()
    {
        
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ball") && Time.time - lastSoundTime > soundGap)
        {
            float maxVolume = 0.2f + 0.8f * (Mathf.Clamp(collision.relativeVelocity.magnitude, 2, 4) - 2) / 2;
            GameState.Instance.PlayClipAtPoint(Resources.Load(GameState.sfxPath + hitSfx) as AudioClip, transform.position, 1.0f, maxVolume);
            lastSoundTime = Time.time;
        }

        if (collision.gameObject.CompareTag("Ball"))
        {
            float x = transform.position.x;
            float boxWidth = GetComponent<BoxCollider2D>().size.x;
            Vector2 ballP = collision.gameObject.transform.position;
            float circleRad = collision.gameObject.GetComponent<CircleCollider2D>().radius;
            float socketWidth = 0.55f;
            if (collision.contacts[0].normal.y < 0 && ballP.x > x - circleRad * socketWidth - boxWidth && ballP.x < x + circleRad * socketWidth + boxWidth)
            {
                if (ballP.y >= (transform.position.y + GetComponent<BoxCollider2D>().bounds.extents.y + circleRad * 0.5f))
                {
                    collision.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(collision.gameObject.GetComponent<Rigidbody2D>().velocity.x * 0.6f, 0f);
                    // Shares the ball's lastBounceMagnitude with the rim, so landings on the wood
                    // and on the rim both count toward the same shrinking 98% cap.
                    float upForce = Mathf.Clamp(collision.relativeVelocity.magnitude * 45.0f, 0, collision.gameObject.GetComponent<BallScript>().lastBounceMagnitude * 0.98f);
                    collision.gameObject.GetComponent<BallScript>().lastBounceMagnitude = upForce;
                    collision.gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(0f, upForce));
                }
            }
        }
    }
}
