/*
 * Drives the ball into the backboard, rim and chain links of a built scene and checks the bounce,
 * sound and screenshot each contact produces. Hit is the shared entry point: it freezes gravity,
 * makes sure the ball is in flight, places it, sets its velocity and fires one contact with a
 * chosen normal. Each assertion therefore sees only that contact's effect. Later hits in a test
 * depend on earlier ones, because the scene keeps the last bounce magnitude and the sound timing
 * between them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BasketTests : GameTest
{
    /// <summary>Puts a shot ball, floating without gravity, at position and has it meet other there.</summary>
    private static Rigidbody2D Hit(GameScene scene, GameObject other, Vector2 position, Vector2 velocity, Vector2 normal)
    {
        Rigidbody2D body = scene.ball.GetComponent<Rigidbody2D>();
        // Zero gravity keeps the ball where it is placed while the scene runs between hits.
        body.gravityScale = 0;
        // Shooting only when the ball is inactive brings it into play once, and later hits reuse
        // the ball already in flight.
        if (!scene.ball.gameObject.activeSelf) scene.player.Shoot(Vector2.zero);
        scene.ball.transform.position = position;
        body.velocity = velocity;
        scene.Contact(other, position, normal);
        return body;
    }

    [Fact]
    public void BackboardSoundsBySpeedAndLiftsABallOnTopEachTimeAtMost98PercentOfTheLast()
    {
        GameScene scene = Start();
        Vector2 top = new Vector2(2.7f, 3.26f);
        Rigidbody2D body = Hit(scene, scene.wood.gameObject, top, new Vector2(1, -2.828427f), new Vector2(0, -1));
        Assert.Equal("Audio: Sfx/wood-hit volume 0.600 pitch 1.000", Sounds("wood").Single());
        // The incoming speed is |(1, -2.828427)| = 3, so the lift is 3 × 45 = 135 and the upward
        // velocity is 135 × 0.02 = 2.7.
        float firstLift = 3 * 45;
        Assert.Equal(0.6f, body.velocity.x, 4);
        Assert.Equal(firstLift * 0.02f, body.velocity.y, 3);
        Assert.Equal(firstLift, scene.ball.lastBounceMagnitude, 3);

        scene.Run(0.2f);
        // This hit is faster, giving 5 × 45 = 225, but the lift is capped at 98% of the last one:
        // 0.98 × 135 = 132.3, for an upward velocity of about 2.646. The louder volume follows the
        // higher speed.
        Hit(scene, scene.wood.gameObject, top, new Vector2(0, -5), new Vector2(0, -1));
        Assert.Equal(firstLift * 0.98f, scene.ball.lastBounceMagnitude, 3);
        Assert.Equal(firstLift * 0.98f * 0.02f, body.velocity.y, 3);
        Assert.Equal("Audio: Sfx/wood-hit volume 1.000 pitch 1.000", Sounds("wood").Last());
    }

    [Fact]
    public void BackboardAndRimLiftOnlyABallFromAboveAndOverTheBox()
    {
        GameScene scene = Start();
        // Each hit below misses one condition: a normal pointing up, a point too far right, then a
        // point too low, and after that the same cases for the rim. None of them changes the
        // velocity.
        Rigidbody2D body = Hit(scene, scene.wood.gameObject, new Vector2(2.7f, 3.26f), new Vector2(1, -3), new Vector2(0, 1));
        Assert.Equal(new Vector2(1, -3), body.velocity);
        Hit(scene, scene.wood.gameObject, new Vector2(3.1f, 3.26f), new Vector2(1, -3), new Vector2(0, -1));
        Assert.Equal(new Vector2(1, -3), body.velocity);
        Hit(scene, scene.wood.gameObject, new Vector2(2.7f, 3.05f), new Vector2(1, -3), new Vector2(0, -1));
        Assert.Equal(new Vector2(1, -3), body.velocity);
        Hit(scene, scene.rim.gameObject, new Vector2(1.4f, 1.36f), new Vector2(1, -3), new Vector2(0, 1));
        Assert.Equal(new Vector2(1, -3), body.velocity);
        Hit(scene, scene.rim.gameObject, new Vector2(1.75f, 1.36f), new Vector2(1, -3), new Vector2(0, -1));
        Assert.Equal(new Vector2(1, -3), body.velocity);
        // The bounce magnitude stays at infinity, so none of the five contacts counted as a lift.
        Assert.Equal(float.PositiveInfinity, scene.ball.lastBounceMagnitude);
    }

    [Fact]
    public void RimDampsLiftsAndPushesBackABallOnTopCapturesAScreenshotAndSounds()
    {
        GameScene scene = Start();
        Rigidbody2D body = Hit(scene, scene.rim.gameObject, new Vector2(1.4f, 1.36f), new Vector2(2, -3), new Vector2(0, -1));
        // |(2, -3)| ≈ 3.606, so the lift is about 162.25 and the upward velocity about 3.245. The
        // expected horizontal 1.3 is cut by 35 × 0.02 of itself, down to 0.39.
        float lift = new Vector2(2, -3).magnitude * 45;
        Assert.Equal(1.3f - 1.3f * 35 * 0.02f, body.velocity.x, 4);
        Assert.Equal(lift * 0.02f, body.velocity.y, 3);
        Assert.Equal(lift, scene.ball.lastBounceMagnitude, 3);
        // The clip is one of five rim variants, so only its prefix and volume are matched.
        Assert.Matches(@"^Audio: Sfx/basket-rim-0[1-5] volume 0\.400 ", Sounds("basket-rim").Single());

        Assert.False(scene.game.screenshotReady);
        // The screenshot comes after the hit rather than during it: 0.15 s later a frame is
        // rendered into a 720×1280 target and the main camera goes back to the screen.
        scene.Run(0.15f);
        Assert.True(scene.game.screenshotReady);
        Assert.False(scene.game.slowmoScreenshotReady);
        Assert.Contains("Render: camera Main Camera into 720x1280", reports);
        Assert.Null(Camera.main.targetTexture);

        // The cap carries over the wait, so the same hit now lifts only to 0.98 × 162.25 ≈ 159.0.
        Hit(scene, scene.rim.gameObject, new Vector2(1.4f, 1.36f), new Vector2(2, -3), new Vector2(0, -1));
        Assert.Equal(lift * 0.98f, scene.ball.lastBounceMagnitude, 3);
    }

    [Fact]
    public void ChainLinksTogetherSoundOncePerTenthOfASecond()
    {
        GameScene scene = Start();
        foreach (BasketChainScript link in scene.chain)
        {
            // Every link is hit in the same frame, yet only one chain sound plays.
            Hit(scene, link.gameObject, new Vector2(-2, -3), new Vector2(0, -3), new Vector2(0, -1));
        }
        Assert.Equal("Audio: Sfx/chain-hit volume 0.600 pitch 1.000", Sounds("chain").Single());
        // At 0.05 s another hit stays silent. After a further 0.1 s the gap passes a tenth of a
        // second and a second sound plays.
        scene.Run(0.05f);
        Hit(scene, scene.chain[1].gameObject, new Vector2(-2, -3), new Vector2(0, -3), new Vector2(0, -1));
        Assert.Single(Sounds("chain"));
        scene.Run(0.1f);
        Hit(scene, scene.chain[2].gameObject, new Vector2(-2, -3), new Vector2(0, -3), new Vector2(0, -1));
        Assert.Equal(2, Sounds("chain").Count);
    }

    [Fact]
    public void BasketShowsScoreboardMouseWindFeverFireAndShadow()
    {
        // Both are set before Start because the GameTest constructor resets them to a normal game
        // and ball 1.
        GameState.currentGameState = gameState.TimeTrialGame;
        GameState.currentBallId = 55;
        GameScene scene = Start();
        BasketScript basket = scene.basket;
        Assert.True(basket.gameObject.activeSelf);
        Assert.True(basket.scoreBoard.activeSelf && basket.timerTextDigit1.activeSelf && basket.timerTextDigit2.activeSelf);
        Assert.True(basket.mouse.activeSelf);
        Assert.Equal("Sprites/mouse01", basket.mouse.GetComponent<SpriteRenderer>().sprite.name);
        Assert.False(basket.windContainer.activeSelf);
        Assert.False(basket.fire.activeSelf);
        // Comparing as strings lets Vector3's rounded formatting absorb float noise. The expected
        // shadow width is 1 - 4/6 ≈ 0.333.
        Assert.Equal(new Vector3(2.3f, -7, 0).ToString(), basket.shadow.position.ToString());
        Assert.Equal(1 - 4 / 6f, basket.shadow.localScale.x, 4);

        // Half the maximum wind, blowing left, should flip the arrows (scale x -1), fully light
        // the second arrow and leave the third at alpha 0.15. Full fever should fill the bar and
        // light the fire.
        scene.game.windSpeed = -0.5f * GameState.maxWindSpeed;
        scene.game.SetFever(GameState.feverMax);
        // One frame lets the basket pick up the new wind and fever.
        scene.Run(GameScene.FrameTime);
        Assert.True(basket.windContainer.activeSelf);
        Assert.Equal(-1, basket.windContainer.transform.localScale.x);
        Assert.Equal(Color.white, basket.windArrow2.GetComponent<SpriteRenderer>().color);
        Assert.Equal(0.15f, basket.windArrow3.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(1, basket.feverBar1.transform.localScale.y);
        Assert.True(basket.fire.activeSelf);

        // Half fever shows a half-height bar, and the fire goes out because fever is active only
        // at its maximum.
        scene.game.SetFever(GameState.feverMax / 2);
        scene.Run(GameScene.FrameTime);
        Assert.Equal(0.5f, basket.feverBar2.transform.localScale.y);
        Assert.False(basket.fire.activeSelf);
    }

    [Fact]
    public void BasketHidesTheScoreboardAndMouseInAnOrdinaryGame()
    {
        GameScene scene = Start();
        // The GameTest default is a normal game, where the scoreboard and mouse stay hidden.
        Assert.False(scene.basket.scoreBoard.activeSelf);
        Assert.False(scene.basket.mouse.activeSelf);
    }
}
