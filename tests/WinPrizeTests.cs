/*
 * Exercises the win-prize screen: opening prize boxes, paying diamonds, unlocking a random ball or
 * character, and selecting the last prize on Play. OpenWinPrize stores a diamond total before
 * Start and swaps the main menu for the prize screen. Draw taps a box and waits for it to open.
 * The fixed seed makes draws repeatable, which the history test uses to show that a recently won
 * id is rejected on a second identical run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WinPrizeTests : GameTest
{
    private static GameScene OpenWinPrize(int coins)
    {
        // Saved before Start so the game loads this diamond total.
        PlayerPrefs.SetInt("totalCoins", coins);
        GameScene scene = Start();
        scene.mainMenu.gameObject.SetActive(false);
        scene.winPrize.gameObject.SetActive(true);
        return scene;
    }

    /// <summary>Taps a prize box (1: ball, 2: character), waits for it to open and returns the prize's id.</summary>
    private static int Draw(GameScene scene, int prizeType)
    {
        scene.winPrize.PrizeSelected(prizeType);
        // Five seconds covers the box opening, after which the won item and its texts are set.
        scene.Run(5);
        return prizeType == 1 ? scene.winPrize.wonItemBall.id : scene.winPrize.wonItemCharacter.id;
    }

    private static string TextOf(GameObject go) => go.GetComponent<Text>().text;

    [Fact]
    public void PrizeBoxesUnlockABallThenACharacterAndPlaySelectsTheLastWon()
    {
        GameScene scene = OpenWinPrize(250);
        WinPrizeScript prize = scene.winPrize;
        // Each draw costs 100 diamonds: 250 drops to 150 after the ball and to 50 after the
        // character.
        Assert.Equal("250", TextOf(prize.DiamondText));
        int ball = Draw(scene, 1);
        // Ball prizes are expected to fall in ids 2–75.
        Assert.InRange(ball, 2, 75);
        Assert.True(GameState.shopItems[ball].unlocked);
        Assert.Equal("150", TextOf(prize.DiamondText));
        Assert.Equal("Ball " + ball.ToString("D2"), TextOf(prize.PrizeNameText));
        Assert.Equal("New item unlocked!", TextOf(prize.PrizeInfoText));
        Assert.Equal("Sprites/ball" + ball.ToString("D2"), prize.PrizeImage.GetComponent<Image>().sprite.name);
        Assert.Equal(new Vector2(100, 100).ToString(), prize.PrizeImage.GetComponent<RectTransform>().sizeDelta.ToString());
        // The unlock, the new total and the used first free prize are expected in PlayerPrefs
        // already.
        Assert.Equal(1, PlayerPrefs.GetInt("ball" + ball));
        Assert.Equal(150, PlayerPrefs.GetInt("totalCoins"));
        Assert.Equal(0, PlayerPrefs.GetInt("firstWinPrize"));
        // The newest ball prize is recorded in the third history slot.
        Assert.Equal(ball, scene.game.lastWonPrizeIndex3);
        Assert.True(prize.PrizeClaimedButtons.activeSelf && prize.BackButton.activeSelf && scene.game.recordingReady);
        Assert.False(prize.PrizeBoxBall.activeSelf || prize.PrizeBoxCharacter.activeSelf || prize.WinPrizeFlashPanel.activeSelf);
        Assert.Contains(prize.confetti, c => c.activeSelf);
        Assert.Single(Sounds("crowd"));
        // An interstitial ad is requested after the prize, though none is shown in the test.
        Assert.Contains("Ads: INTERSTIAL requested; no ad shown", reports);

        // WinAgain brings back both boxes and hides the previous prize image.
        prize.WinAgain();
        Assert.True(prize.PrizeBoxBall.activeSelf && prize.PrizeBoxCharacter.activeSelf);
        Assert.False(prize.PrizeImage.activeSelf);
        int character = Draw(scene, 2);
        Assert.InRange(character, 3, 10);
        Assert.True(GameState.characterItems[character].unlocked);
        // Winning a character also sets newEnvUnlocked.
        Assert.True(scene.game.newEnvUnlocked);
        Assert.Equal(50, scene.game.totalCoins);
        // 50 diamonds is below the 100 price, so the retry button is disabled and greyed to 0.25.
        Assert.False(prize.WinPrizeAgainButton.GetComponent<Button>().enabled);
        Assert.Equal(new Color(0.25f, 0.25f, 0.25f, 1), prize.WinPrizeAgainButton.GetComponent<Image>().color);

        // Play keeps ball 1 and selects the character just won, along with its sprite and matching
        // environment, then returns to the main menu.
        prize.Play();
        Assert.Equal(character, GameState.currentCharacter);
        Assert.Equal(1, GameState.currentBallId);
        Assert.Equal("Sprites/character" + character.ToString("D2"), scene.player.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("Sprites/environment" + character.ToString("D2"), scene.game.environment.GetComponent<SpriteRenderer>().sprite.name);
        Assert.False(prize.gameObject.activeSelf);
        Assert.True(scene.mainMenu.gameObject.activeSelf);
    }

    [Fact]
    public void PlayAfterABallPrizeSelectsThatBall()
    {
        GameScene scene = OpenWinPrize(100);
        int ball = Draw(scene, 1);
        scene.winPrize.Play();
        Assert.Equal(ball, GameState.currentBallId);
        Assert.Equal("Sprites/ball" + ball.ToString("D2"), scene.player.ball.GetComponent<SpriteRenderer>().sprite.name);
        // Play also rolls a new wind within ±maxWindSpeed.
        Assert.InRange(scene.game.windSpeed, -GameState.maxWindSpeed, GameState.maxWindSpeed);
    }

    [Fact]
    public void RetryButtonIsGreyedWithoutTheHundredDiamondPrice()
    {
        // One diamond short of the price keeps the button greyed even after a second of play.
        GameScene scene = OpenWinPrize(99);
        scene.Run(1);
        Assert.False(scene.winPrize.WinPrizeAgainButton.GetComponent<Button>().enabled);
        Assert.Equal(new Color(0.25f, 0.25f, 0.25f, 1), scene.winPrize.WinPrizeAgainButton.GetComponent<Image>().color);

        // At exactly 100 diamonds the button is enabled.
        scene = OpenWinPrize(100);
        Assert.True(scene.winPrize.WinPrizeAgainButton.GetComponent<Button>().enabled);
    }

    [Theory]
    [InlineData("lastWonPrizeIndex1", 1)]
    [InlineData("lastWonPrizeIndex2", 1)]
    [InlineData("lastWonPrizeIndex3", 1)]
    [InlineData("lastWonPrizeId1Character", 2)]
    public void RecentPrizesAreNeverDrawnAgain(string historyKey, int prizeType)
    {
        // The first draw runs on a fresh save. Clearing PlayerPrefs afterwards leaves only the
        // drawn id, written into one history slot before the identical second run.
        int first = Draw(OpenWinPrize(100), prizeType);
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt(historyKey, first);
        // The same seed and frames draw the same first number, which the history now rejects.
        int drawn = Draw(OpenWinPrize(100), prizeType);
        Assert.NotEqual(first, drawn);
    }

    [Fact]
    public void AfterFourAlreadyUnlockedDrawsALockedItemIsForced()
    {
        GameScene scene = OpenWinPrize(1000);
        // Leaves ball 40 and character 7 as the only locked items.
        foreach (GameState.ShopItem item in GameState.shopItems) item.unlocked = item.id != 40;
        foreach (GameState.CharacterItem item in GameState.characterItems) item.unlocked = item.id != 7;
        // With the counter at 2, the first draw gives an already unlocked ball and no "New item
        // unlocked!" text. The next draw is forced to ball 40 and resets the counter to 0.
        scene.game.lastNewBall = 2;
        Assert.NotEqual(40, Draw(scene, 1));
        Assert.Equal(string.Empty, TextOf(scene.winPrize.PrizeInfoText));
        scene.winPrize.WinAgain();
        Assert.Equal(40, Draw(scene, 1));
        Assert.Equal(0, scene.game.lastNewBall);
        Assert.Equal("New item unlocked!", TextOf(scene.winPrize.PrizeInfoText));

        // With the character counter at 3, the next character draw is forced to 7, the only locked
        // character.
        scene.game.lastNewCharacter = 3;
        scene.winPrize.WinAgain();
        Assert.Equal(7, Draw(scene, 2));
    }

    [Fact]
    public void WithEverythingUnlockedThePickersGiveMinusOneAndTheDrawStands()
    {
        GameScene scene = OpenWinPrize(100);
        foreach (GameState.ShopItem item in GameState.shopItems) item.unlocked = true;
        foreach (GameState.CharacterItem item in GameState.characterItems) item.unlocked = true;
        // When nothing is locked, both pickers return -1.
        Assert.Equal(-1, scene.game.PickRandomLockedBallIndex());
        Assert.Equal(-1, scene.game.PickRandomLockedCharacter());
        // Even with the counter at 3 the draw falls back to an ordinary ball, with no new-item
        // text, no crowd sound and no confetti.
        scene.game.lastNewBall = 3;
        Assert.InRange(Draw(scene, 1), 2, 75);
        Assert.Equal(string.Empty, TextOf(scene.winPrize.PrizeInfoText));
        Assert.Empty(Sounds("crowd"));
        Assert.DoesNotContain(scene.winPrize.confetti, c => c.activeSelf);
    }
}
