/*
 * Animates one bird. It switches between two frames every flapSpeed seconds, using frames type*2
 * and type*2+1 of the "bird-01" sheet, moves along direction at speed, and deactivates itself once
 * past canvasWidth on the right.
 */
using UnityEngine;

public class BirdScript : MonoBehaviour
{
    private SpriteRenderer sr;
    private Sprite[] sprites;

    private float life;

    public float flapSpeed = 0.3f;
    public Vector3 direction = Vector3.zero;
    public float speed = 2.0f;
    public float offset;

    public int type;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        sprites = Resources.LoadAll<Sprite>(GameState.spritesPath + "bird-01");
        sr.sprite = sprites[0];
        life = 0.0f;
        offset = 0;
    }

    void OnEnable()
    {
        life = 0.0f;
        offset = 0;
    }

    void Update()
    {
        // With zero frame time, for example while time scale is 0, the bird neither animates nor
        // moves.
        if(Time.deltaTime == 0)
        {
            return;
        }
        life += Time.deltaTime;
        int spriteIndex = Mathf.FloorToInt(life / flapSpeed) % 2;
        sr.sprite = sprites[spriteIndex + type*2];
        // The wings-down frame sits 0.01 higher; offset holds the raise now applied, so the bird bobs.
        transform.position = transform.position + direction * speed * Time.deltaTime + new Vector3(0, 1, 0) * (spriteIndex * 0.01f - offset);
        offset = spriteIndex * 0.01f;

        if (transform.position.x > GameState.canvasWidth)
        {
            gameObject.SetActive(false);
        }
    }
}
