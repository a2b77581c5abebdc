/*
 * A pooled particle that restarts on each enable with life 0, full scale and a speed of 1, either
 * straight up or in a random direction. Each frame it ages, optionally falls under
 * Physics2D.gravity, moves, bounces off the floor's height, optionally spins and shrinks, and
 * switches itself off once its life exceeds maxLife.
 */
using UnityEngine;

public enum velocityType
{
    Up,
    RandomDirection
}

public class BallFloatParticleScript : MonoBehaviour
{
    public float maxLife;
    public bool gravityOn;
    public bool rotateOn;
    public bool scalingOn;
    public velocityType velocityType;
    public float particleBounciness;

    private float life;
    private Vector2 velocity;
    private float speed = 1.0f;
    private float rotationSpeed = 180.0f;

    void OnEnable()
    {
        life = 0;
        transform.localScale = Vector3.one;
        if (velocityType == velocityType.Up)
        {
            velocity = new Vector2(0, speed);
        }
        else
        {
            float angle = Random.Range(0.0f, 2.0f * Mathf.PI);
            velocity = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * speed;
        }
    }

    void Update()
    {
        life += Time.deltaTime;
        // Deactivating frees the slot in GameState's pool.
        if (life > maxLife)
        {
            gameObject.SetActive(false);
            return;
        }

        if (gravityOn)
        {
            velocity += Physics2D.gravity * Time.deltaTime;
        }
        transform.position += (Vector3)(velocity * Time.deltaTime);

        float floorY = GameState.Instance.floor.position.y;
        if (transform.position.y < floorY && velocity.y < 0)
        {
            transform.position = new Vector3(transform.position.x, floorY, transform.position.z);
            // The bounce reverses the fall and scales it: a bounciness of 0.5 turns a downward
            // speed of 4 into 2 upward.
            velocity = new Vector2(velocity.x, -velocity.y * particleBounciness);
        }

        if (rotateOn)
        {
            transform.Rotate(Vector3.forward * rotationSpeed * Time.deltaTime);
        }
        if (scalingOn)
        {
            // Shrinks linearly, so halfway through maxLife the scale is 0.5.
            float scale = 1.0f - life / maxLife;
            transform.localScale = new Vector3(scale, scale, 1);
        }
    }
}
