/*
 * Checks GameState's saving and reloading of the player's progress, the clamping of fever, and the
 * two quadratic easing helpers. The save test relies on Start leaving PlayerPrefs alone, so a
 * second Start reads back what SaveBase wrote.
 */
using UnityEngine;
using Xunit;

public class GameStateTests : GameTest
{
    [Fact]
    public void SavedBaseIsReadBackByTheNextGame()
    {
        GameState game = Start().game;
        game.totalCoins = 321;
        game.totalPlayTime = 12.5f;
        game.piggyBankUnlocked = true;
        game.firstWinPrize = false;
        game.firstShop = false;
        game.newEnvUnlocked = true;
        game.lastWonPrizeIndex1 = 4;
        game.lastWonPrizeIndex2 = 5;
        game.lastWonPrizeIndex3 = 6;
        game.lastNewBall = 2;
        game.lastWonPrizeId1Character = 8;
        game.lastNewCharacter = 3;
        // Unlock flags live in static lists, and SaveBase is expected to save them along with the
        // instance fields.
        GameState.shopItems[30].unlocked = true;
        GameState.characterItems[9].unlocked = true;
        game.SaveBase();

        GameState next = Start().game;
        Assert.NotSame(game, next);
        Assert.Equal(321, next.totalCoins);
        // The second Start runs one more second of play, so the saved 12.5 s comes back as 13.5 s.
        Assert.Equal(12.5f + 1, next.totalPlayTime, 1);
        Assert.True(next.piggyBankUnlocked && next.newEnvUnlocked);
        Assert.False(next.firstWinPrize || next.firstShop);
        Assert.Equal(new[] { 4, 5, 6, 2, 8, 3 }, new[] { next.lastWonPrizeIndex1, next.lastWonPrizeIndex2, next.lastWonPrizeIndex3, next.lastNewBall, next.lastWonPrizeId1Character, next.lastNewCharacter });
        // Ball 1 is expected to be unlocked without being saved, while item 31 and character 3
        // stay locked.
        Assert.True(GameState.shopItems[30].unlocked && GameState.shopItems[1].unlocked && GameState.characterItems[9].unlocked);
        Assert.False(GameState.shopItems[31].unlocked || GameState.characterItems[3].unlocked);
    }

    [Fact]
    public void FeverIsClampedAndActiveOnlyAtItsMaximum()
    {
        GameState game = Start().game;
        // Values above the maximum are cut down to it and turn fever on. Anything just below the
        // maximum turns fever off, and negative values become 0.
        game.SetFever(GameState.feverMax + 5);
        Assert.Equal(GameState.feverMax, game.fever);
        Assert.True(game.feverActive);
        game.SetFever(GameState.feverMax - 0.1f);
        Assert.False(game.feverActive);
        game.SetFever(-1);
        Assert.Equal(0, game.fever);
    }

    [Fact]
    public void QuadraticEasingRunsFromStartToEnd()
    {
        // The arguments are elapsed time, start, change and duration. Time 0 yields the start and
        // the full duration yields start + change. Halfway through a 0-to-1 ease, ease-in gives
        // 0.25 and ease-out gives 0.75.
        Assert.Equal(2, GameState.QuadEaseIn(0, 2, 3, 0.5f));
        Assert.Equal(5, GameState.QuadEaseIn(0.5f, 2, 3, 0.5f));
        Assert.Equal(0.25f, GameState.QuadEaseIn(0.5f, 0, 1, 1));
        Assert.Equal(2, GameState.QuadEaseOut(0, 2, 3, 0.5f));
        Assert.Equal(5, GameState.QuadEaseOut(0.5f, 2, 3, 0.5f));
        Assert.Equal(0.75f, GameState.QuadEaseOut(0.5f, 0, 1, 1));
    }
}
