// The host's part: builds the game's scene in code as the shipped scene holds it, with the inspector values
// that Unity's serializer would set, and plays the physics engine's part: gravity in the air, take-offs and
// landings reported to the player as contacts. Program and the tests load it.
using System.Reflection;
using Gameplay;
using Gameplay.Perfect;
using Gameplay.Player;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    public const string AppIdentifier = "com.example.game";
    public const float Gravity = 20;

    public Camera camera;
    public GameObject player, scripts;
    public Rigidbody2D body;
    public PlayerController controller;
    public PerfectMonitor perfect;
    public UIManager ui;
    public AdvertisementManager ads;
    public ZippyTerrain2DEndless terrain;
    public Collider2D ground;
    public Button continueButton, videoButton;
    public bool airborne;

    /// <summary>
    /// The order matters. Reset empties the host's component list before the constructor adds to
    /// it. Awake runs only once every inspector field is set. The last ground contact makes the
    /// player start on the ground.
    /// </summary>
    public static Scene Load(string appIdentifier = AppIdentifier)
    {
        Host.Reset();
        var scene = new Scene(appIdentifier);
        Host.Load();
        scene.player.SendMessage("OnTriggerEnter2D", scene.ground);
        return scene;
    }

    Scene(string appIdentifier)
    {
        // This is always the constant, whatever the parameter. appIdentifier reaches only
        // SecurityManager, so passing another value makes the two differ.
        Application.identifier = AppIdentifier;
        // A 16:9 screen gives the camera an aspect of 1.78. The banner below starts at this size.
        Screen.width = 1920;
        Screen.height = 1080;

        var view = new GameObject();
        // The camera sits 7 above the player's start height and 10 back. The camera test expects y
        // to be 8 plus 0.3 of the zoom.
        view.transform.position = new Vector3(0, 8, -10);
        camera = view.AddComponent<Camera>();
        camera.orthographicSize = 10;
        var follow = view.AddComponent<Follow>();

        player = new GameObject();
        // A y of 1 is the height of the flat ground that Run holds a grounded body to.
        player.transform.position = new Vector3(0, 1);
        body = player.AddComponent<Rigidbody2D>();
        var collider = player.AddComponent<Collider2D>();
        var trail = player.AddComponent<TrailRenderer>();
        // Each name must match a field of the component's own type. Otherwise GetField returns
        // null and SetValue throws.
        Set(player.AddComponent<PlayerJumpMonitor>(), ("_groundTriggerCollider", collider), ("_smoothLandingValidationDistance", 3f), ("_body", body));
        controller = Set(player.AddComponent<PlayerController>(), ("_thrustPower", 30f), ("_attractPower", 40f), ("_deathMinMagnitude", 12f),
            ("trail", trail), ("scoreLineGo", new GameObject()));
        Set(follow, ("_target", player.transform), ("_camera", camera), ("_minYForDezoom", 15f), ("_dezoomFactor", 0.5f), ("_dezoomPositionCompensationFactor", 0.3f));
        perfect = Set(new GameObject().AddComponent<PerfectMonitor>(), ("_perfectMultipliers", new[] { 2, 3, 5 }), ("_maxAngleForPerfect", 15f), ("_maxSpeedLossForPerfect", 0.2f));

        var land = new GameObject();
        terrain = land.AddComponent<ZippyTerrain2DEndless>();
        ground = land.AddComponent<Collider2D>();

        scripts = new GameObject();
        Set(scripts.AddComponent<GameManager>(), ("zippyTerrain2DEndless", terrain));
        ui = scripts.AddComponent<UIManager>();
        // The panels start inactive, so their children are not live until the UI turns the panels
        // on.
        var ingamePanel = Ui<RectTransform>(null, false).gameObject;
        var endGamePanel = Ui<RectTransform>(null, false).gameObject;
        continueButton = Ui<Button>(endGamePanel);
        continueButton.onClick.AddListener(ui.TapContinueClicked);
        videoButton = Ui<Button>(endGamePanel, false);
        // The rewarded video's reward, granted at once by the ad network's stand-in.
        videoButton.onClick.AddListener(() => { ui.CancelCountDown(); ui.Revive(); });
        Set(ui, ("scoreText", Ui<Text>(ingamePanel)), ("bestScoreText", Ui<Text>()), ("startCanvas", Ui<RectTransform>()),
            ("endGamePanel", endGamePanel), ("ingamePanel", ingamePanel), ("videoButton", videoButton.gameObject),
            ("timerImage", Ui<Image>(videoButton.gameObject)), ("perfectCommentText", Ui<Text>(ingamePanel, false)), ("perfectScoreText", Ui<Text>(ingamePanel, false)));

        ads = scripts.AddComponent<AdvertisementManager>();
        var adPanel = Ui<RectTransform>(null, false).gameObject;
        var banner = Ui<Image>(adPanel);
        banner.gameObject.AddComponent<Button>();
        banner.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        var iconPanel = Ui<RectTransform>(null, false).gameObject;
        // The icon sits two levels under iconPanel, so it is live only while both of its parents
        // are active.
        var miniIcon = Ui<RawImage>(Ui<RectTransform>(iconPanel).gameObject, false);
        miniIcon.gameObject.AddComponent<Button>();
        Set(ads, ("image", banner), ("parent", adPanel), ("miniIcon", miniIcon), ("iconText", Ui<Text>(null, false)));

        Set(new GameObject().AddComponent<SecurityManager>(), ("scriptsGameObject", scripts), ("appIdentifier", appIdentifier));
    }

    /// <summary>
    /// Looks fields up on T, the static type given, so a private field declared on a base class is
    /// not found. It returns the target so calls can chain.
    /// </summary>
    static T Set<T>(T target, params (string name, object value)[] fields)
    {
        foreach (var (name, value) in fields)
            typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    static T Ui<T>(GameObject parent = null, bool active = true) where T : Component, new()
    {
        var go = new GameObject(true);
        go.SetActive(active);
        go.transform.parent = parent?.transform;
        // A UI object already carries a RectTransform, so Ui<RectTransform> returns that one
        // rather than adding a second.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    public void Run(int frames, bool held = false)
    {
        for (var i = 0; i < frames; i++)
        {
            // Gravity goes into the velocity before the frame moves the body, so each airborne
            // frame loses 20 × 0.02 = 0.4 of speed.
            if (airborne) body.velocity += new Vector2(0, -Gravity * Time.deltaTime);
            Host.Frame(held);
            // Past the slope it landed on, the ground is flat at the start height and the body runs on along it.
            var position = player.transform.position;
            // This clamp applies only on the ground. An airborne body may fall below 1, and Jump
            // relies on that to stop.
            if (!airborne && position.y < 1)
            {
                player.transform.position = new Vector3(position.x, 1);
                body.velocity = new Vector2(body.velocity.x, 0);
            }
        }
    }

    public void TakeOff(Vector2 velocity)
    {
        // This is set first, so Run starts applying gravity and the exit handlers see the take-off
        // velocity.
        airborne = true;
        body.velocity = velocity;
        player.SendMessage("OnCollisionExit2D", new Collision2D());
        player.SendMessage("OnTriggerExit2D", ground);
    }

    // Lands on ground with this normal (x > 0: a forward, downhill slope); the body keeps its velocity along it.
    public void Land(Vector2 normal)
    {
        airborne = false;
        // The normal (1, 1) becomes (0.71, 0.71), and along becomes (0.71, -0.71). A velocity of
        // (5, -30) projects to 24.7 along it, which leaves (17.5, -17.5).
        normal = normal * (1 / normal.magnitude);
        var along = new Vector2(normal.y, -normal.x);
        var velocity = body.velocity;
        body.velocity = along * (velocity.x * along.x + velocity.y * along.y);
        player.SendMessage("OnTriggerEnter2D", ground);
        // relativeVelocity holds the velocity from before the projection, so the handlers see the
        // full speed of the impact.
        player.SendMessage("OnCollisionEnter2D", new Collision2D
        {
            relativeVelocity = velocity, otherRigidbody = body, contacts = new[] { new ContactPoint2D { normal = normal } }
        });
    }

    // Flies back down to the take-off height and lands there, on this slope or on one that meets the fall.
    public void Jump(Vector2 velocity, Vector2? normal = null, bool held = false)
    {
        var y = player.transform.position.y;
        TakeOff(velocity);
        while (body.velocity.y > 0 || player.transform.position.y > y) Run(1, held);
        // The default normal is square to the fall, so the landing keeps all the speed along the
        // slope.
        Land(normal ?? new Vector2(-body.velocity.y, body.velocity.x));
    }
}
