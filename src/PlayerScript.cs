using UnityEngine;

public class PlayerScript : MonoBehaviour
{
    public GameObject basket;
    public GameObject ball;

    public bool aiming;
    public bool levelEnded;
    public bool isLastShot;

    /// <summary>
    /// Throws the ball from the basket's ballPos. The ball is enabled afresh, so its OnEnable
    /// resets it, and it counts as one more ball in play and one more undecided ball.
    /// </summary>
    public void Shoot(Vector2 velocity)
    {
        ball.SetActive(false);
        ball.transform.position = basket.GetComponent<BasketScript>().ballPos.position;
        ball.SetActive(true);
        ball.GetComponent<Rigidbody2D>().velocity = velocity;
        aiming = false;
        GameState.Instance.currentBallCount++;
        GameState.Instance.undecidedBallCount++;
    }
}
