/*
 * Plays hitSfx when a Ball-tagged object hits the chain, at most once per 0.1 s for all chains
 * together, since the last play time is kept on GameState. Volume rises linearly from 0.2 at
 * impact speed 2 to 1.0 at speed 4.
 */
using UnityEngine;

public class BasketChainScript : MonoBehaviour
{
    private static float soundGap = 0.1f;
    public string hitSfx;

    void Start()
    {
    }

    void Update()
    {

    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ball") && Time.time - GameState.Instance.lastChainSoundTime > soundGap)
        {
            float maxVolume = 0.2f + 0.8f * (Mathf.Clamp(collision.relativeVelocity.magnitude, 2, 4) - 2) / 2;
            GameState.Instance.PlayClipAtPoint(Resources.Load(GameState.sfxPath + hitSfx) as AudioClip, transform.position, 1.0f, maxVolume);
            GameState.Instance.lastChainSoundTime = Time.time;
        }
    }
}
