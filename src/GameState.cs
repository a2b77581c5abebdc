/*
 * Keeps the game's shared state on one object that other scripts reach through the static
 * Instance. Awake builds the ball and character lists with their default unlocks and lets LoadBase
 * replace those and the progress fields with saved values. It then counts the unlocks and fills a
 * pool of float particles. Start, which runs after every Awake, sizes the canvas and enables the
 * basket. Update adds to the play time, and SaveBase, also called by EndGame, writes everything
 * back under the keys LoadBase reads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public enum gameState
{
    NormalGame,
    ChallengeGame,
    TimeTrialGame
}

/// <summary>
/// The game's start and state: the scene's first object. It holds the saved progress, the shop
/// and character lists, the round's counts and the shared timestamps that the scripts read.
/// </summary>
public class GameState : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is only valid for scripts that run after that Awake.
    /// </summary>
    public static GameState Instance;

    public class ShopItem
    {
        public int id;
        public bool unlocked;
        public string description;
    }

    public class CharacterItem
    {
        public int id;
        public bool unlocked;
        public string description;
    }

    /// <summary>
    /// Static fields keep their values for the life of the program, across rebuilt scenes; Awake
    /// rebuilds only shopItems and characterItems.
    /// </summary>
    public static int currentBallId = 1;
    public static int currentCharacter = 1;
    public static gameState currentGameState;
    public static bool randomBall;
    public static bool randomCharacter;

    public static string sfxPath = "Sfx/";
    public static string spritesPath = "Sprites/";
    public static string prefabsPath = "Prefabs/";

    public static float feverMax = 10.0f;
    public static float maxWindSpeed = 3.0f;
    public static float canvasWidth;
    public static int ballFloatParticlesCount = 20;
    public static Color buttonPinkDarkColor = new Color(0.85f, 0.25f, 0.5f, 1);

    public static ShopItem[] shopItems;
    public static CharacterItem[] characterItems;

    /// <summary>
    /// Only ids 6 and 17 are known; GetLocalisedString throws KeyNotFoundException for any other
    /// id.
    /// </summary>
    private static Dictionary<int, string> localisedStrings = new Dictionary<int, string>
    {
        { 6, "Play time" },
        { 17, "New item unlocked!" }
    };

    public PlayerScript player;
    public Transform floor;
    public GameObject mainCamera;
    public GameObject environment;
    public GameObject scoreText;
    public GameObject mainMenu;
    public GameObject winPrize;

    public GameObject cleanShotBg;
    public GameObject cleanShotText;
    public GameObject DiamondWrapper;
    public GameObject FeverBg;
    public GameObject FeverText;
    public GameObject LastShotBg;
    public GameObject LastShotText;
    public GameObject WindBg;
    public GameObject WindText;
    public GameObject WindArrows;

    public Material normalSprite;
    public Material normalSkinSprite;

    public BallFloatParticleScript[] ballFloatParticles;

    public int totalCoins;
    public float totalPlayTime;
    public bool piggyBankUnlocked;
    public bool firstWinPrize = true;
    public bool firstShop = true;
    public bool newEnvUnlocked;
    public int lastWonPrizeIndex1;
    public int lastWonPrizeIndex2;
    public int lastWonPrizeIndex3;
    public int lastNewBall;
    public int lastWonPrizeId1Character;
    public int lastNewCharacter;

    public int unlockedShopItemsCount;
    public int unlockedCharacterItemsCount;
    public int unlockedEnvironmentsCount;

    public int currentPoints;
    public int undecidedBallCount;
    public int currentBallCount;
    public float fever;
    public bool feverActive;
    public float windSpeed;

    public bool screenshotReady;
    public bool slowmoScreenshotReady;
    public bool followBall;
    public bool recordingReady;
    public RenderTexture screenshotTexture;

    public float lastChainSoundTime;
    public float lastUICoinSoundTime;

    void Awake()
    {
        Instance = this;

        // Ids run from 0 to 76, and only ball 1 starts unlocked. These defaults matter only where
        // the save has no key for an item, because LoadBase falls back to them.
        shopItems = new ShopItem[77];
        for (int i = 0; i < shopItems.Length; i++)
        {
            shopItems[i] = new ShopItem { id = i, unlocked = i == 1, description = "Ball " + i.ToString("D2") };
        }
        characterItems = new CharacterItem[11];
        for (int i = 0; i < characterItems.Length; i++)
        {
            // Characters 0 to 10, with 1 and 2 unlocked by default.
            characterItems[i] = new CharacterItem { id = i, unlocked = i == 1 || i == 2, description = "Character " + i.ToString("D2") };
        }

        // Must follow the list building, since LoadBase overwrites each item's unlocked flag in
        // place.
        LoadBase();
        CountUnlockedShopItems();
        CountUnlockedCharacterItems();
        // Starting equal to the character count means UnlockEnvironments flags a new environment
        // only for characters unlocked after loading.
        unlockedEnvironmentsCount = unlockedCharacterItemsCount;

        // Twenty pooled particles, each instantiated from the prefab, deactivated at once and
        // parented to this object.
        ballFloatParticles = new BallFloatParticleScript[ballFloatParticlesCount];
        for (int i = 0; i < ballFloatParticlesCount; i++)
        {
            GameObject particle = Instantiate(Resources.Load(prefabsPath + "ballFloatParticle"), Vector2.zero, Quaternion.identity) as GameObject;
            particle.SetActive(false);
            particle.transform.parent = transform;
            ballFloatParticles[i] = particle.GetComponent<BallFloatParticleScript>();
        }
    }

    void Start()
    {
        // Gives the visible width in world units: twice the orthographic size is the height, times
        // the aspect ratio. With size 5 at 720x1280 this is 10 * 720 / 1280 = 5.625. The
        // multiplication comes first, so the division is done in floats rather than as 720 / 1280
        // in integers, which would give 0.
        canvasWidth = mainCamera.GetComponent<Camera>().orthographicSize * 2.0f * Screen.width / Screen.height;
        // The basket disables itself in its Awake and waits for the game to enable it.
        player.basket.SetActive(true);
    }

    void Update()
    {
        // Accumulates in memory and reaches the save only through SaveBase.
        totalPlayTime += Time.deltaTime;
    }

    private void LoadBase()
    {
        totalCoins = PlayerPrefs.GetInt("totalCoins", 0);
        totalPlayTime = PlayerPrefs.GetFloat("totalPlayTime", 0);
        piggyBankUnlocked = PlayerPrefs.GetInt("piggyBankUnlocked", 0) == 1;
        // Booleans are stored as 0 or 1; a fresh save starts with firstWinPrize and firstShop
        // true.
        firstWinPrize = PlayerPrefs.GetInt("firstWinPrize", 1) == 1;
        firstShop = PlayerPrefs.GetInt("firstShop", 1) == 1;
        newEnvUnlocked = PlayerPrefs.GetInt("newEnvUnlocked", 0) == 1;
        lastWonPrizeIndex1 = PlayerPrefs.GetInt("lastWonPrizeIndex1", 0);
        lastWonPrizeIndex2 = PlayerPrefs.GetInt("lastWonPrizeIndex2", 0);
        lastWonPrizeIndex3 = PlayerPrefs.GetInt("lastWonPrizeIndex3", 0);
        lastNewBall = PlayerPrefs.GetInt("lastNewBall", 0);
        lastWonPrizeId1Character = PlayerPrefs.GetInt("lastWonPrizeId1Character", 0);
        lastNewCharacter = PlayerPrefs.GetInt("lastNewCharacter", 0);
        foreach (ShopItem item in shopItems)
        {
            // The current default is passed as the fallback, so an item with no saved key keeps
            // its state from Awake.
            item.unlocked = PlayerPrefs.GetInt("ball" + item.id, item.unlocked ? 1 : 0) == 1;
        }
        foreach (CharacterItem item in characterItems)
        {
            item.unlocked = PlayerPrefs.GetInt("character" + item.id, item.unlocked ? 1 : 0) == 1;
        }
    }

    public void SaveBase()
    {
        PlayerPrefs.SetInt("totalCoins", totalCoins);
        PlayerPrefs.SetFloat("totalPlayTime", totalPlayTime);
        PlayerPrefs.SetInt("piggyBankUnlocked", piggyBankUnlocked ? 1 : 0);
        PlayerPrefs.SetInt("firstWinPrize", firstWinPrize ? 1 : 0);
        PlayerPrefs.SetInt("firstShop", firstShop ? 1 : 0);
        PlayerPrefs.SetInt("newEnvUnlocked", newEnvUnlocked ? 1 : 0);
        PlayerPrefs.SetInt("lastWonPrizeIndex1", lastWonPrizeIndex1);
        PlayerPrefs.SetInt("lastWonPrizeIndex2", lastWonPrizeIndex2);
        PlayerPrefs.SetInt("lastWonPrizeIndex3", lastWonPrizeIndex3);
        PlayerPrefs.SetInt("lastNewBall", lastNewBall);
        PlayerPrefs.SetInt("lastWonPrizeId1Character", lastWonPrizeId1Character);
        PlayerPrefs.SetInt("lastNewCharacter", lastNewCharacter);
        foreach (ShopItem item in shopItems)
        {
            PlayerPrefs.SetInt("ball" + item.id, item.unlocked ? 1 : 0);
        }
        foreach (CharacterItem item in characterItems)
        {
            PlayerPrefs.SetInt("character" + item.id, item.unlocked ? 1 : 0);
        }
        PlayerPrefs.Save();
    }

    public void CountUnlockedShopItems()
    {
        unlockedShopItemsCount = shopItems.Count(item => item.unlocked);
    }

    public void CountUnlockedCharacterItems()
    {
        unlockedCharacterItemsCount = characterItems.Count(item => item.unlocked);
    }

    /// <summary>
    /// Each unlocked character unlocks the environment with the same id.
    /// </summary>
    public void UnlockEnvironments()
    {
        // Recounts, then sets newEnvUnlocked when the count has grown. With 2 characters counted
        // before and character 3 newly unlocked, 3 > 2 sets the flag and the environment count
        // becomes 3. The flag stays set until something clears it.
        CountUnlockedCharacterItems();
        if (unlockedCharacterItemsCount > unlockedEnvironmentsCount)
        {
            newEnvUnlocked = true;
        }
        unlockedEnvironmentsCount = unlockedCharacterItemsCount;
    }

    /// <summary>A locked ball from the range the prize draws (2 to 75), or -1 when none is locked.</summary>
    public int PickRandomLockedBallIndex()
    {
        // Ids 0, 1 and 76 are never drawn. Random.Range with ints excludes its maximum, so the
        // index stays within the list.
        return PickRandomLocked(shopItems.Where(item => item.id >= 2 && item.id <= 75 && !item.unlocked).Select(item => item.id).ToList());
    }

    /// <summary>A locked character from the range the prize draws (3 to 10), or -1 when none is locked.</summary>
    public int PickRandomLockedCharacter()
    {
        return PickRandomLocked(characterItems.Where(item => item.id >= 3 && item.id <= 10 && !item.unlocked).Select(item => item.id).ToList());
    }

    private int PickRandomLocked(List<int> locked)
    {
        return locked.Count == 0 ? -1 : locked[Random.Range(0, locked.Count)];
    }

    public void PlayClipAtPoint(AudioClip clip, Vector3 position, float pitch, float volume)
    {
        // Makes one temporary object per sound, destroyed after the clip's length in seconds, so
        // several sounds can overlap.
        GameObject oneShot = new GameObject("One shot audio");
        oneShot.transform.position = position;
        AudioSource source = oneShot.AddComponent<AudioSource>();
        source.clip = clip;
        source.pitch = pitch;
        source.volume = volume;
        source.Play();
        Destroy(oneShot, clip.length);
    }

    public void EndGame()
    {
        player.levelEnded = true;
        SaveBase();
    }

    public void StartMissedShotCoroutine()
    {
        StartCoroutine(MissedShotCoroutine());
    }

    private IEnumerator MissedShotCoroutine()
    {
        // A miss ends the fever streak.
        SetFever(0.0f);
        yield return null;
    }

    public void IncreaseCurrentPoints(int points)
    {
        currentPoints += points;
    }

    public void SetFever(float value)
    {
        // Clamped to the range 0 to feverMax (10), and active only at the maximum: SetFever(12)
        // gives 10 and active, while 9.9 is inactive.
        fever = Mathf.Clamp(value, 0.0f, feverMax);
        feverActive = fever >= feverMax;
    }

    public void ShowScore(int points, string text, Vector3 position)
    {
        scoreText.GetComponent<Text>().text = text;
        scoreText.transform.position = position;
    }

    /// <summary>
    /// After the delay renders the camera into the texture kept for sharing.
    /// </summary>
    public IEnumerator CaptureScreenshotToRenderTexture(float delay, Camera camera, bool wide, bool square)
    {
        // Waits delay seconds, then renders the camera once into a new screen-sized texture. It
        // restores the camera's previous target so the camera goes on drawing where it did before.
        // slowmoScreenshotReady is set only while followBall is on.
        yield return new WaitForSeconds(delay);
        screenshotTexture = new RenderTexture(Screen.width, Screen.height, 24);
        RenderTexture previous = camera.targetTexture;
        camera.targetTexture = screenshotTexture;
        camera.Render();
        camera.targetTexture = previous;
        screenshotReady = true;
        if (followBall)
        {
            slowmoScreenshotReady = true;
        }
    }

    public void StopRecordingCoroutine()
    {
        recordingReady = true;
    }

    public void UpdateCurrentBallImage()
    {
        // The sprite path uses the two-digit id, so ball 1 loads Sprites/ball01.
        player.ball.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(spritesPath + "ball" + currentBallId.ToString("D2"));
    }

    public void UpdateCurrentCharacterAndEnvironment()
    {
        // Character and environment share currentCharacter, so character 3 loads character03 and
        // environment03, matching how UnlockEnvironments pairs them.
        player.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(spritesPath + "character" + currentCharacter.ToString("D2"));
        environment.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(spritesPath + "environment" + currentCharacter.ToString("D2"));
    }

    public void UpdateCurrentWeather()
    {
        // A uniform float from -3 to 3.
        windSpeed = Random.Range(-maxWindSpeed, maxWindSpeed);
    }

    public void WinPrizeClose()
    {
        winPrize.SetActive(false);
        mainMenu.SetActive(true);
    }

    /// <summary>
    /// t is the elapsed time, b the start value, c the change and d the duration; halfway, at t = d
    /// / 2, this gives b + c / 4.
    /// </summary>
    public static float QuadEaseIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t + b;
    }

    /// <summary>
    /// Halfway gives b + 0.75 c; at t = d both easings reach b + c.
    /// </summary>
    public static float QuadEaseOut(float t, float b, float c, float d)
    {
        t /= d;
        return -c * t * (t - 2) + b;
    }

    public static string GetLocalisedString(int id)
    {
        return localisedStrings[id];
    }
}
