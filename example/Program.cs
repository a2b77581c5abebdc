using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads the scene, lets a few seconds run, passes on one shot from the player with
/// the contacts it makes, then one tap on the ball prize box, and prints what the game reports.
/// </summary>
public static class Program
{
    public static void Main()
    {
        string last = null;
        // Repeated reports, such as the background blit of every frame, print once.
        Application.logMessageReceived += (message, stackTrace, type) =>
        {
            if (message != last) Console.WriteLine("  " + message);
            last = message;
        };

        // A returning player's save, with diamonds enough for one prize.
        PlayerPrefs.SetInt("totalCoins", 250);
        PlayerPrefs.Save();

        Console.WriteLine("Scene loads");
        GameScene scene = GameScene.Build();
        scene.Run(2);
        Console.WriteLine("Camera size " + Camera.main.orthographicSize + ", basket shown: " + scene.basket.gameObject.activeSelf);

        Console.WriteLine("The player shoots");
        scene.player.Shoot(new Vector2(2.92f, 10.3f));
        scene.Run(1.5f);
        Console.WriteLine("Ball at " + scene.ball.transform.position + ", highest point " + scene.ball.highestPoint.ToString("F2")
            + ", missed: " + scene.ball.missed + ", undecided balls: " + scene.game.undecidedBallCount);
        scene.Run(8);
        Console.WriteLine("Ball shown: " + scene.ball.gameObject.activeSelf + ", missed: " + scene.ball.missed
            + ", balls in play: " + scene.game.currentBallCount + ", undecided balls: " + scene.game.undecidedBallCount);

        Console.WriteLine("The win prize screen opens; the player taps the ball box");
        scene.mainMenu.gameObject.SetActive(false);
        scene.winPrize.gameObject.SetActive(true);
        scene.winPrize.PrizeSelected(1);
        scene.Run(6);
        Console.WriteLine("Prize: " + scene.winPrize.PrizeNameText.GetComponent<Text>().text + " " + scene.winPrize.PrizeInfoText.GetComponent<Text>().text
            + ", diamonds left: " + scene.game.totalCoins + ", win again: " + scene.winPrize.WinPrizeAgainButton.GetComponent<Button>().enabled);

        Console.WriteLine("The player taps Play");
        scene.winPrize.Play();
        scene.Run(0.5f);
        Console.WriteLine("Current ball " + GameState.currentBallId + ", main menu shown: " + scene.mainMenu.gameObject.activeSelf
            + ", " + scene.mainMenu.playTimeText.GetComponent<Text>().text);
    }
}
