/*
 * Builds the game scene in code and drives it. Build registers the prefabs, creates every object
 * under one root, fills the scripts' fields directly or through Wire, and activates the root last.
 * Run then steps the engine by fixed frames. After each frame it tests the ball's circle against
 * every box made by Solid and reports each newly begun overlap through Contact, which sends
 * OnCollisionEnter2D to both objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the scene and the prefabs as the engine would load them, runs
/// frames, and delivers the contacts that the physics engine would find between the ball and the
/// solid boxes.
/// </summary>
public class GameScene
{
    public const float FrameTime = 1 / 60f;

    public GameState game;
    public PlayerScript player;
    public BallScript ball;
    public BasketScript basket;
    public BasketRimScript rim;
    public BasketballWoodScript wood;
    public BasketChainScript[] chain;
    public GameObject floor;
    public CarScript car;
    public BirdsScript birds;
    public BgCameraScript background;
    public UIGameScript gameUI;
    public UIMainMenuScript mainMenu;
    public WinPrizeScript winPrize;
    public UICoinScript coin;

    /// <summary>
    /// Boxes made by Solid, tested in this order every frame; no other object gets contacts.
    /// </summary>
    private readonly List<BoxCollider2D> solids = new List<BoxCollider2D>();
    /// <summary>
    /// Boxes the ball overlapped at the last test. A contact is sent only when a box enters this
    /// set, and the box leaves it as soon as the overlap ends, so a later touch sends a new
    /// contact.
    /// </summary>
    private readonly HashSet<BoxCollider2D> touching = new HashSet<BoxCollider2D>();

    private static readonly Type[] uiParts = { typeof(RectTransform), typeof(Image), typeof(Text), typeof(Button) };

    public static GameScene Build()
    {
        Engine.Reset();
        GameScene s = new GameScene();
        GameObject root = new GameObject("Scene");
        // Inactive until the end of Build so that, as in Unity, no script under it runs Awake or
        // OnEnable before its fields are assigned.
        root.SetActive(false);

        // Registered before the root wakes, because GameState's Awake loads ballFloatParticle for
        // its pool. Make with no parent keeps each prefab inactive, so its own scripts never run.
        Resources.RegisterPrefab(GameState.prefabsPath + "ballFloatParticle", Make("ballFloatParticle", null, 0, 0, typeof(SpriteRenderer), typeof(BallFloatParticleScript)));
        Resources.RegisterPrefab(GameState.prefabsPath + "bird", Make("bird", null, 0, 0, typeof(SpriteRenderer), typeof(BirdScript)));
        Resources.RegisterPrefab(GameState.prefabsPath + "UIConfetti", Make("UIConfetti", null, 0, 0, typeof(RectTransform), typeof(Image), typeof(UIDiamondScript)));

        s.game = Make("GameState", root, 0, 0, typeof(GameState)).GetComponent<GameState>();
        GameObject camera = Make("Main Camera", root, 0, 0, typeof(Camera), typeof(BgCameraScript));
        camera.tag = "MainCamera";
        s.background = camera.GetComponent<BgCameraScript>();
        s.background.mat = new Material { name = "Background" };
        s.game.mainCamera = camera;
        s.game.environment = Make("Environment", root, 0, 0, typeof(SpriteRenderer));

        // The floor is 20 wide and 1 tall at y -7, so its top is at -6.5; the ball, with radius
        // 0.25, first touches it when its centre comes down to -6.25.
        s.floor = s.Solid("Floor", root, 0, -7, 20, 1);
        s.floor.tag = "Environment";
        s.game.floor = s.floor.transform;
        s.car = s.Solid("Car", root, -5, -6.2f, 1.5f, 0.6f).AddComponent<CarScript>();
        s.car.gameObject.tag = "Environment";
        s.car.car = Make("CarBody", s.car.gameObject, 0, 0);

        GameObject basket = Make("Basket", root, 2, 1);
        s.basket = basket.AddComponent<BasketScript>();
        // Wire fills only GameObject fields that are still null; the basket fields set after it
        // are Transforms and joints, which it leaves alone.
        Wire(s.basket, basket, typeof(SpriteRenderer));
        s.basket.spring1 = basket.AddComponent<SpringJoint2D>();
        s.basket.spring2 = basket.AddComponent<SpringJoint2D>();
        s.basket.ballPos = Make("BallPos", basket, -4, -5).transform;
        s.basket.basketPos = Make("BasketPos", basket, 0, 0).transform;
        s.basket.deadzoneRight = Make("DeadzoneRight", basket, 4, 0).transform;
        s.basket.deadzoneLeft = Make("DeadzoneLeft", basket, -8, 0).transform;
        s.basket.deadzoneBottom = Make("DeadzoneBottom", basket, 0, -6.5f).transform;
        s.basket.shadow = Make("BasketShadow", basket, 0.3f, -8, typeof(SpriteRenderer)).transform;
        s.basket.boundary1 = Make("Boundary1", basket, -1, 0).transform;
        s.basket.boundary2 = Make("Boundary2", basket, 1, 0).transform;
        s.rim = s.Solid("Rim", basket, -0.6f, 0, 0.2f, 0.2f).AddComponent<BasketRimScript>();
        s.wood = s.Solid("Backboard", basket, 0.7f, 1, 0.2f, 2).AddComponent<BasketballWoodScript>();
        s.wood.hitSfx = "wood-hit";
        s.chain = new[] { -0.4f, 0f, 0.4f }.Select(x =>
        {
            GameObject link = s.Solid("Chain", basket, x, -0.4f, 0.1f, 0.1f);
            link.tag = "Chain";
            BasketChainScript script = link.AddComponent<BasketChainScript>();
            script.hitSfx = "chain-hit";
            return script;
        }).ToArray();

        GameObject player = Make("Player", root, -3, -6, typeof(SpriteRenderer), typeof(PlayerScript));
        player.tag = "Player";
        s.player = player.GetComponent<PlayerScript>();
        s.player.basket = basket;
        s.game.player = s.player;
        GameObject ball = Make("Ball", root, 0, 0, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Rigidbody2D));
        ball.tag = "Ball";
        ball.SetActive(false);
        // Run uses this radius as the contact distance.
        ball.GetComponent<CircleCollider2D>().radius = 0.25f;
        ball.GetComponent<CircleCollider2D>().sharedMaterial = new PhysicsMaterial2D { bounciness = 0.6f };
        s.ball = ball.AddComponent<BallScript>();
        s.ball.shadow = Make("BallShadow", root, 0, 0, typeof(SpriteRenderer));
        s.ball.shadow.SetActive(false);
        s.ball.fire = Make("BallFire", ball, 0, 0, typeof(SpriteRenderer));
        s.player.ball = ball;

        s.birds = Make("Birds", root, 0, 0, typeof(BirdsScript)).GetComponent<BirdsScript>();
        s.birds.birdsContainer = Make("BirdsContainer", s.birds.gameObject, 0, 0);

        GameObject canvas = Make("UICanvas", root, 0, 0, typeof(RectTransform), typeof(CanvasScaler));
        s.gameUI = Make("GameUI", canvas, 0, 0, typeof(RectTransform), typeof(UIGameScript)).GetComponent<UIGameScript>();
        s.gameUI.UICanvas = canvas;
        Wire(s.gameUI, s.gameUI.gameObject, uiParts);
        s.mainMenu = Make("MainMenu", canvas, 0, 0, typeof(RectTransform), typeof(UIMainMenuScript)).GetComponent<UIMainMenuScript>();
        Wire(s.mainMenu, s.mainMenu.gameObject, uiParts);
        s.game.mainMenu = s.mainMenu.gameObject;
        s.winPrize = Make("WinPrize", canvas, 0, 0, typeof(RectTransform), typeof(WinPrizeScript)).GetComponent<WinPrizeScript>();
        s.winPrize.gameObject.SetActive(false);
        Wire(s.winPrize, s.winPrize.gameObject, uiParts);
        s.game.winPrize = s.winPrize.gameObject;
        // Runs after mainCamera, environment, mainMenu and winPrize are set, so only GameState's
        // remaining GameObject fields, such as scoreText and the fever and wind texts, become
        // children of GameUI.
        Wire(s.game, s.gameUI.gameObject, uiParts);
        s.game.normalSprite = new Material { name = "NormalSprite" };
        s.game.normalSkinSprite = new Material { name = "NormalSkinSprite" };
        GameObject coin = Make("UICoin", canvas, 0, 0, typeof(RectTransform), typeof(Image), typeof(Rigidbody2D));
        coin.GetComponent<Rigidbody2D>().gravityScale = 100;
        s.coin = coin.AddComponent<UICoinScript>();

        root.SetActive(true);
        return s;
    }

    /// <summary>Runs frames for the given time, delivering the ball's contacts after each.</summary>
    public void Run(float seconds)
    {
        // The frame count is rounded to the nearest whole frame: Run(2) steps 120 frames, Run(1.5)
        // steps 90, and less than half a frame steps none.
        for (int i = 0; i < Mathf.FloorToInt(seconds / FrameTime + 0.5f); i++)
        {
            Engine.Step(FrameTime);
            foreach (BoxCollider2D box in solids)
            {
                Vector2 p = ball.transform.position;
                Vector2 min = box.bounds.center - box.bounds.extents;
                Vector2 max = box.bounds.center + box.bounds.extents;
                // Clamping the ball's centre into the box gives the box's nearest point. Example:
                // the ball at (0, -6.3) against the floor, whose top is -6.5, gives (0, -6.5), a
                // distance of 0.2, which is within the 0.25 radius.
                Vector2 closest = new Vector2(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y));
                Vector2 toBox = closest - p;
                // An inactive ball or box, or a disabled collider, counts as not touching, which
                // also clears the box from touching.
                bool touches = ball.gameObject.activeInHierarchy && box.gameObject.activeInHierarchy
                    && ball.GetComponent<CircleCollider2D>().enabled && toBox.magnitude <= ball.GetComponent<CircleCollider2D>().radius;
                if (!touches)
                {
                    touching.Remove(box);
                }
                else if (touching.Add(box))
                {
                    // The normal is the unit vector from the ball to the nearest point, (0, -1) in
                    // the floor example. A centre inside the box gives a zero vector, so straight
                    // down is used instead.
                    Contact(box.gameObject, closest, toBox.magnitude > 0 ? toBox / toBox.magnitude : new Vector2(0, -1));
                }
            }
        }
    }

    /// <summary>
    /// Tells the ball and the other object that they met at point; normal points from the ball
    /// to the other object.
    /// </summary>
    public void Contact(GameObject other, Vector2 point, Vector2 normal)
    {
        // Read once before both messages, so both objects get the same velocity even if the first
        // handler changes it. The other object hears first, then the ball, with the normal
        // reversed.
        Vector2 velocity = ball.GetComponent<Rigidbody2D>().velocity;
        other.SendMessage("OnCollisionEnter2D", new Collision2D(ball.gameObject, velocity, new ContactPoint2D(point, normal)));
        ball.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(other, velocity, new ContactPoint2D(point, -normal)));
    }

    private GameObject Solid(string name, GameObject parent, float x, float y, float width, float height)
    {
        GameObject go = Make(name, parent, x, y, typeof(SpriteRenderer), typeof(BoxCollider2D));
        go.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
        solids.Add(go.GetComponent<BoxCollider2D>());
        return go;
    }

    private static GameObject Make(string name, GameObject parent, float x, float y, params Type[] components)
    {
        // RectTransform goes to the constructor so it replaces the plain Transform; the other
        // components are added after the object is placed.
        GameObject go = new GameObject(name, components.Where(t => t == typeof(RectTransform)).ToArray());
        // With no parent the object stands alone and inactive, as used for prefabs; otherwise it
        // is placed in local coordinates under the parent.
        if (parent == null) go.SetActive(false);
        else go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        foreach (Type type in components.Where(t => t != typeof(RectTransform)))
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>Gives each GameObject field of the script that the scene left empty a child of that name.</summary>
    private static void Wire(MonoBehaviour script, GameObject parent, params Type[] components)
    {
        // Each public GameObject field that is still null gets a new child of parent, named after
        // the field, at the parent's origin and with the given components; fields already set are
        // kept.
        foreach (FieldInfo field in script.GetType().GetFields().Where(f => f.FieldType == typeof(GameObject) && f.GetValue(script) == null))
        {
            field.SetValue(script, Make(field.Name, parent, 0, 0, components));
        }
    }
}
