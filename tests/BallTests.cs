/*
 * Checks the ball's judgement and life cycle: when the side and bottom deadzones make it missed,
 * how its shadow, highest point and ten-second retirement follow its flight, what Missed, Scored
 * and Decided do in each game mode, and how bounces choose sounds, sprites and pooled float
 * particles. Tests build a scene with Start, advance the clock with scene.Run and deliver contacts
 * with scene.Contact, since the stub physics never detects collisions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BallTests : GameTest
{
    private static Rigidbody2D Body(GameScene scene) => scene.ball.GetComponent<Rigidbody2D>();

    /// <summary>Shoots a ball that floats without gravity, then puts it at position with velocity.</summary>
    private static GameScene Floating(Vector2 position, Vector2 velocity)
    {
        GameScene scene = Start();
        // With gravityScale 0 the stub's Step leaves the velocity as it is, so the ball moves by
        // velocity times dt each frame and its position can be predicted.
        Body(scene).gravityScale = 0;
        scene.player.Shoot(velocity);
        scene.ball.transform.position = position;
        return scene;
    }

    [Fact]
    public void ShotPastTheSideDeadzoneIsJudgedMissed()
    {
        GameScene scene = Start();
        scene.Run(2);
        scene.game.SetFever(5);
        scene.player.Shoot(new Vector2(12, 5));
        // Still undecided at 0.6 s and missed by 0.8 s: these two runs pin when the shot crosses
        // the side deadzone, and the miss clears the fever of 5 without ending the level.
        scene.Run(0.6f);
        Assert.False(scene.ball.missed);
        Assert.Equal(1, scene.game.undecidedBallCount);

        scene.Run(0.2f);
        Assert.True(scene.ball.missed);
        Assert.Equal(Layer("DecidedBall"), scene.ball.gameObject.layer);
        Assert.Equal(0, scene.game.undecidedBallCount);
        Assert.Equal(0, scene.game.fever);
        Assert.False(scene.player.levelEnded);
    }

    [Fact]
    public void BallInFlightCastsItsShadowKeepsItsHighestPointAndRetiresAfterTenSeconds()
    {
        // With gravity off and the shot's (0.5, 1) kept, 3 s carry the ball from (-2, -4) to about
        // (-0.5, -1), still rising, so its highest point is where it stops.
        GameScene scene = Floating(new Vector2(-2, -4), new Vector2(0.5f, 1));
        Assert.Equal(1, scene.game.currentBallCount);
        scene.Run(3);
        Body(scene).velocity = Vector2.zero;
        // One more frame with the ball held still lets the shadow and the highest point catch up
        // with its final position.
        scene.Run(GameScene.FrameTime);
        Vector3 p = scene.ball.transform.position;
        Assert.Equal(p.x, scene.ball.shadow.transform.position.x);
        Assert.Equal(-7, scene.ball.shadow.transform.position.y);
        // The shadow shrinks as the ball rises: at y = -1 its scale is 1 - 2/6, about 0.667.
        Assert.Equal(1 - (p.y + 3) / 6, scene.ball.shadow.transform.localScale.x, 4);
        Assert.Equal(p.y, scene.ball.highestPoint);
        Assert.True(scene.ball.gameObject.activeSelf);

        // Seven more seconds make ten since the shot, so the ball and its shadow are put away and
        // the ball counts as missed.
        scene.Run(7);
        Assert.False(scene.ball.gameObject.activeSelf);
        Assert.False(scene.ball.shadow.activeSelf);
        Assert.True(scene.ball.missed);
        Assert.Equal(0, scene.game.currentBallCount);
        Assert.Equal(0, scene.game.undecidedBallCount);
    }

    [Fact]
    public void SideDeadzoneMissesOnlyABallMovingOutward()
    {
        GameScene scene = Floating(new Vector2(7, -2), new Vector2(-1, 0));
        // Moving inward from x = 7 the ball is left alone; at about the same spot, moving outward,
        // it is missed within 0.1 s.
        scene.Run(0.2f);
        Assert.False(scene.ball.decided);
        Body(scene).velocity = new Vector2(1, 0);
        scene.Run(0.1f);
        Assert.True(scene.ball.missed);
    }

    [Fact]
    public void BottomDeadzoneMissesOnlyAFallingBallWhoseReboundStaysUnderTheBasket()
    {
        GameScene scene = Floating(new Vector2(-2, -6), new Vector2(0, 0.01f));
        scene.Run(0.2f);
        Assert.False(scene.ball.decided);
        // The position is put back before each frame so only the falling speed differs: a fast
        // fall at -30 is not judged, a slow one at -1 is missed.
        Body(scene).velocity = new Vector2(0, -30);
        scene.ball.transform.position = new Vector2(-2, -6);
        scene.Run(GameScene.FrameTime);
        Assert.False(scene.ball.decided);
        Body(scene).velocity = new Vector2(0, -1);
        scene.ball.transform.position = new Vector2(-2, -6);
        scene.Run(GameScene.FrameTime);
        Assert.True(scene.ball.missed);
    }

    [Fact]
    public void MissedInAChallengeEndsTheRound()
    {
        // Set before Start so the scene is built in challenge mode.
        GameState.currentGameState = gameState.ChallengeGame;
        GameScene scene = Start();
        scene.player.Shoot(new Vector2(0, 1));
        scene.game.totalCoins = 42;
        scene.ball.Missed();
        Assert.True(scene.player.levelEnded);
        Assert.Equal(42, PlayerPrefs.GetInt("totalCoins"));
    }

    [Fact]
    public void MissedInATimeTrialCostsAPointAndTheFeverEvenForADecidedBall()
    {
        GameState.currentGameState = gameState.TimeTrialGame;
        GameScene scene = Start();
        scene.player.Shoot(new Vector2(0, 1));
        scene.game.SetFever(5);
        scene.ball.Missed();
        Assert.Equal(-1, scene.game.currentPoints);
        Assert.Equal(0, scene.game.fever);
        Assert.Equal("-1", scene.game.scoreText.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(scene.ball.transform.position, scene.game.scoreText.transform.position);

        scene.game.SetFever(5);
        scene.ball.Missed();
        Assert.Equal(-2, scene.game.currentPoints);
        Assert.Equal(0, scene.game.fever);
        Assert.False(scene.player.levelEnded);
    }

    [Fact]
    public void MissedInAnOrdinaryGameEndsOnlyOnTheLastUndecidedBallOfTheLastShot()
    {
        GameScene scene = Start();
        scene.player.Shoot(new Vector2(0, 1));
        scene.ball.Missed();
        Assert.False(scene.player.levelEnded);

        // Each block adds one condition: on the last shot nothing ends while the player is aiming,
        // nor while another ball is still undecided; only with one undecided ball left does the
        // level end.
        scene.player.isLastShot = true;
        scene.player.Shoot(new Vector2(0, 1));
        scene.player.aiming = true;
        scene.ball.Missed();
        Assert.False(scene.player.levelEnded);

        scene.player.Shoot(new Vector2(0, 1));
        scene.game.undecidedBallCount = 2;
        scene.ball.Missed();
        Assert.False(scene.player.levelEnded);

        scene.player.Shoot(new Vector2(0, 1));
        scene.game.undecidedBallCount = 1;
        scene.game.SetFever(5);
        scene.ball.Missed();
        Assert.True(scene.player.levelEnded);
        Assert.Equal(0, scene.game.fever);
    }

    [Fact]
    public void ScoredBallIsDecidedOnceLivesThreeSecondsAndChangesLayerAfterHalfASecond()
    {
        GameScene scene = Floating(new Vector2(0, 0), Vector2.zero);
        scene.ball.Scored();
        // The second Scored changes nothing: one shot gave one undecided ball, and the count stops
        // at 0.
        scene.ball.Scored();
        Assert.Equal(0, scene.game.undecidedBallCount);
        Assert.Equal(Layer("UndecidedBall"), scene.ball.gameObject.layer);
        // The layer switch falls between 0.45 s and 0.55 s, and the ball is put away between 2.95
        // s and 3.05 s.
        scene.Run(0.45f);
        Assert.Equal(Layer("UndecidedBall"), scene.ball.gameObject.layer);
        scene.Run(0.1f);
        Assert.Equal(Layer("DecidedBall"), scene.ball.gameObject.layer);
        scene.Run(2.4f);
        Assert.True(scene.ball.gameObject.activeSelf);
        scene.Run(0.1f);
        Assert.False(scene.ball.gameObject.activeSelf);
        Assert.Equal(0, scene.game.currentBallCount);
        Assert.Equal(0, scene.game.undecidedBallCount);
    }

    [Fact]
    public void DecidedLowersTheUndecidedCountOnce()
    {
        GameScene scene = Floating(new Vector2(0, 0), Vector2.zero);
        // Unlike Scored, Decided moves the ball to the decided layer at once; calling it twice
        // still lowers the count only once and marks no miss.
        scene.ball.Decided();
        scene.ball.Decided();
        Assert.Equal(0, scene.game.undecidedBallCount);
        Assert.Equal(Layer("DecidedBall"), scene.ball.gameObject.layer);
        Assert.False(scene.ball.missed);
    }

    /// <summary>Delivers a contact at the given speed; the ball then floats still, away from the scene's solids.</summary>
    private static void Bounce(GameScene scene, GameObject other, float speed)
    {
        Body(scene).velocity = new Vector2(0, -speed);
        scene.Contact(other, scene.ball.transform.position, new Vector2(0, -1));
        Body(scene).velocity = Vector2.zero;
    }

    [Fact]
    public void BounceVolumeFallsWithBouncesAndSpeedAndSkipsChainsAndQuickRepeats()
    {
        GameScene scene = Floating(new Vector2(-2, -3), Vector2.zero);
        Bounce(scene, scene.floor, 15);
        Assert.Matches(@"^Audio: Sfx/ball01-[12] volume 1\.000 ", Sounds("ball").Single());

        Bounce(scene, scene.floor, 15);
        Bounce(scene, scene.chain[0].gameObject, 15);
        Assert.Equal(1, scene.ball.bounces);

        scene.Run(0.2f);
        // After 0.2 s the chain is still ignored, while the floor at half the first speed, as the
        // second bounce, plays at volume 0.4.
        Bounce(scene, scene.chain[0].gameObject, 15);
        Assert.Equal(1, scene.ball.bounces);
        Bounce(scene, scene.floor, 7.5f);
        Assert.Contains("volume 0.400 ", Sounds("ball").Last());

        scene.Run(0.2f);
        Bounce(scene, scene.floor, 2);
        Assert.Equal(2, Sounds("ball").Count);
        Assert.Equal(3, scene.ball.bounces);
    }

    [Fact]
    public void SpecialBallsStickChangeSpriteAndSound()
    {
        GameScene scene = Floating(new Vector2(-5, -5.6f), new Vector2(0, -5));
        // The id is set after the shot and before the contact, so it is the contact that reads it.
        GameState.currentBallId = 54;
        scene.Contact(scene.car.gameObject, new Vector2(-5, -5.9f), new Vector2(0, -1));
        // The car contact holds the ball: it turns kinematic, stops, loses its collider and is
        // parented to scene.car.car.
        Assert.True(Body(scene).isKinematic);
        Assert.Equal(Vector2.zero, Body(scene).velocity);
        Assert.False(scene.ball.GetComponent<CircleCollider2D>().enabled);
        Assert.Same(scene.car.car.transform, scene.ball.transform.parent);
        Assert.Equal(-5.475f, scene.ball.transform.position.y, 4);
        Assert.Equal("Sprites/ball54-2", scene.ball.GetComponent<SpriteRenderer>().sprite.name);

        GameState.currentBallId = 28;
        // Each 0.2 s run gets past the quick-repeat rule, so the next contact counts as a bounce.
        scene.Run(0.2f);
        Bounce(scene, scene.floor, 5);
        Assert.Equal("Sprites/ball28-1", scene.ball.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Single(Sounds("ball28-3"));

        GameState.currentBallId = 56;
        scene.Run(0.2f);
        Bounce(scene, scene.rim.gameObject, 5);
        // The car contact, the floor and this rim contact make three bounces.
        Assert.Equal(3, scene.ball.bounces);
        Assert.Equal("Sprites/ball56-1", scene.ball.GetComponent<SpriteRenderer>().sprite.name);
        scene.Run(0.2f);
        Bounce(scene, scene.rim.gameObject, 5);
        Assert.Equal("Sprites/ball56", scene.ball.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void FloatParticlesComeFromThePoolAndFreeTheirSlots()
    {
        GameScene scene = Start();
        Body(scene).gravityScale = 0;
        scene.ball.particlesOn = true;
        scene.ball.gravityOn = true;
        scene.ball.particleBounciness = 0.5f;
        scene.player.Shoot(new Vector2(0, 1));
        scene.Run(0.25f);
        BallFloatParticleScript particle = scene.game.ballFloatParticles.Single(p => p.gameObject.activeSelf);
        Assert.InRange(particle.maxLife, 1.3f, 1.7f);
        Assert.True(particle.gravityOn);
        Assert.Equal(0.5f, particle.particleBounciness);
        Assert.InRange(particle.transform.position.y, scene.ball.transform.position.y, scene.ball.transform.position.y + 0.6f);

        scene.Run(0.5f);
        Assert.InRange(scene.game.ballFloatParticles.Count(p => p.gameObject.activeSelf), 2, 4);
        scene.ball.particlesOn = false;
        // With particles turned off, 1.8 s outlasts the longest life of 1.7 s, so every pooled
        // particle is free again.
        scene.Run(1.8f);
        Assert.DoesNotContain(scene.game.ballFloatParticles, p => p.gameObject.activeSelf);
    }
}
