/*
 * Checks the scene's visual pieces after a one-second Start: background camera sizing, flying
 * birds, the falling UI coin and diamond with their shared sound limit, HUD canvas scaling, and
 * the main menu's texts and flashing buttons. Tests that need a different screen or saved value
 * set it before Start, because Start builds the scene from those.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneTests : GameTest
{
    [Fact]
    public void BackgroundCameraSizesToTheArtHeightAndBlitsThroughItsMaterial()
    {
        // This overrides the 720×1280 set by the GameTest constructor, and it must happen before
        // Start builds the scene.
        Screen.SetResolution(1080, 1920, true);
        GameScene scene = Start();
        Assert.Equal(11.35f, Camera.main.orthographicSize, 4);
        Assert.Contains("Render: blit through material Background", reports);
        // The canvas width follows the camera: 2 × 11.35 × 1080/1920 ≈ 12.77.
        Assert.Equal(2 * 11.35f * 1080 / 1920, GameState.canvasWidth, 3);
    }

    [Fact]
    public void BirdsFlyRightInGroupsFlapAndLeaveAtTheEdge()
    {
        GameScene scene = Start();
        Transform container = scene.birds.birdsContainer.transform;
        Assert.Equal(10, container.childCount);
        // Not every pooled bird is active at first, so the test tracks the first active one.
        BirdScript bird = Enumerable.Range(0, 10).Select(i => container.GetChild(i).GetComponent<BirdScript>()).First(b => b.gameObject.activeSelf);
        Assert.StartsWith("Sprites/bird-01", bird.GetComponent<SpriteRenderer>().sprite.name);
        float x = bird.transform.position.x;
        scene.Run(0.5f);
        // The bounds allow from 99% to 131% of the distance that half a second at the bird's speed
        // would cover.
        Assert.InRange(bird.transform.position.x - x, 0.5f * bird.speed * 0.99f, 0.5f * bird.speed * 1.31f);

        // Placing the bird just past the canvas's right edge should deactivate it on the next
        // frame.
        bird.transform.position = new Vector2(GameState.canvasWidth + 0.1f, 0);
        scene.Run(GameScene.FrameTime);
        Assert.False(bird.gameObject.activeSelf);
    }

    [Fact]
    public void UICoinFallsOffTheScreenWithItsSound()
    {
        GameScene scene = Start();
        Assert.True(scene.coin.gameObject.activeSelf);
        Assert.Equal("Sprites/diamond", scene.coin.GetComponent<Image>().sprite.name);
        scene.Run(0.5f);
        Assert.False(scene.coin.gameObject.activeSelf);
        Assert.True(scene.coin.soundPlayed);
        // The sound plays once, as the coin leaves.
        Assert.Single(Sounds("diamond-03"));
    }

    [Fact]
    public void UICoinShowsTheRedDiamondOnlyWithThePiggyBankUnlocked()
    {
        GameScene scene = Start();
        // Re-initialises the coin 30 times and collects the distinct sprite names, so any randomly
        // picked sprite that can be chosen shows up.
        string[] Sprites()
        {
            return Enumerable.Range(0, 30).Select(i =>
            {
                scene.coin.Init();
                return scene.coin.GetComponent<Image>().sprite.name;
            }).Distinct().OrderBy(n => n).ToArray();
        }
        Assert.Equal(new[] { "Sprites/diamond" }, Sprites());
        scene.game.piggyBankUnlocked = true;
        Assert.Equal(new[] { "Sprites/diamond", "Sprites/diamond-red" }, Sprites());
    }

    [Fact]
    public void CoinsAndDiamondsShareOneSoundPer50Milliseconds()
    {
        GameScene scene = Start();
        // Lets the first coin fall away and play its sound, then clears the reports so only new
        // sounds are counted.
        scene.Run(0.5f);
        reports.Clear();
        // The coin and the diamond are both placed to leave the screen within the next two frames,
        // and between them they should play one sound.
        scene.coin.transform.localPosition = new Vector2(0, -639);
        scene.coin.Init();
        scene.coin.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -120);
        scene.coin.gameObject.SetActive(true);
        UIDiamondScript diamond = new GameObject("Diamond", typeof(RectTransform), typeof(UIDiamondScript)).GetComponent<UIDiamondScript>();
        diamond.transform.position = new Vector2(0, -1407);
        diamond.speed = 120;
        diamond.playSound = true;

        scene.Run(GameScene.FrameTime);
        scene.Run(GameScene.FrameTime);
        Assert.False(scene.coin.gameObject.activeSelf);
        Assert.False(diamond.gameObject.activeSelf);
        Assert.Single(Sounds("diamond-03"));
    }

    [Fact]
    public void UIDiamondFallsSpinsAndLeavesBelowTheScreenWithItsSound()
    {
        Start();
        UIDiamondScript diamond = new GameObject("Diamond", typeof(RectTransform), typeof(UIDiamondScript)).GetComponent<UIDiamondScript>();
        diamond.transform.position = new Vector2(0, -1400);
        diamond.speed = 60;
        diamond.rotationSpeed = 90;
        diamond.playSound = true;
        // Steps the engine directly. The diamond falls 60 × 0.1 = 6 units to -1406 and spins 90 ×
        // 0.1 = 9 degrees, with no sound while it is still on screen.
        Engine.Step(0.1f);
        Assert.Equal(-1406, diamond.transform.position.y, 3);
        Assert.Equal(9, diamond.transform.rotation.eulerAngles.z, 3);
        Assert.Empty(Sounds("diamond-03"));
        // The second step takes the diamond past the lower edge, which hides it and plays the
        // sound once.
        Engine.Step(0.1f);
        Assert.False(diamond.gameObject.activeSelf);
        Assert.Single(Sounds("diamond-03"));
    }

    [Fact]
    public void GameHUDMatchesTheCanvasToTheScreenAndHidesItsBannersWhenShown()
    {
        GameScene scene = Start();
        // A portrait screen matches the canvas to width (0), and the landscape screen at the end
        // matches it to height (1).
        Assert.Equal(0, scene.gameUI.UICanvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
        Assert.False(scene.game.FeverBg.activeSelf);
        scene.game.FeverBg.SetActive(true);
        scene.game.WindArrows.SetActive(true);
        // Hiding and then showing the HUD should turn the fever background and wind arrows off
        // again.
        scene.gameUI.gameObject.SetActive(false);
        scene.gameUI.gameObject.SetActive(true);
        Assert.False(scene.game.FeverBg.activeSelf);
        Assert.False(scene.game.WindArrows.activeSelf);

        Screen.SetResolution(1280, 720, true);
        Assert.Equal(1, Start().gameUI.UICanvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
    }

    [Fact]
    public void MainMenuShowsDiamondsAndPlayTimeAndFlashesItsHints()
    {
        // Saved before Start so the menu shows 120 diamonds when it loads.
        PlayerPrefs.SetInt("totalCoins", 120);
        GameScene scene = Start();
        UIMainMenuScript menu = scene.mainMenu;
        Assert.Equal("120", menu.coinsText.GetComponent<Text>().text);
        // 3725.5 s is 1 h 2 min 5.5 s, and the display drops the fraction to show 01:02:05.
        scene.game.totalPlayTime = 3725.5f;
        scene.Run(GameScene.FrameTime);
        Assert.Equal("Play time 01:02:05", menu.playTimeText.GetComponent<Text>().text);

        // Samples the button's colour over 60 frames and keeps the distinct values: one value
        // means it is steady, two means it flashes.
        Color[] Colors(GameObject button)
        {
            return Enumerable.Range(0, 60).Select(i =>
            {
                scene.Run(GameScene.FrameTime);
                return button.GetComponent<Image>().color;
            }).Distinct().ToArray();
        }
        Assert.Equal(new[] { Color.white }, Colors(menu.shopButton));
        // With the first free prize used and a new environment unlocked, the shop button should
        // flash and the album button should take on the dark pink.
        scene.game.firstWinPrize = false;
        scene.game.newEnvUnlocked = true;
        Assert.Equal(2, Colors(menu.shopButton).Length);
        Assert.Contains(GameState.buttonPinkDarkColor, Colors(menu.albumButton));
    }
}
