// The host's part, as Unity's player does it: builds the scene that the scripts' fields and comments describe,
// with every field wired before any Awake, turns typed commands into button clicks, touches and frames of 1/60 s,
// and tells what a player would see.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    /// <summary>
    /// Printed for any line that matches no case below, including a known command whose guard
    /// fails, such as buy 4 or tap with only one number.
    /// </summary>
    public const string Commands = "commands: start, confirm, help, mute, rate, reward, buy N, drag DX DY, tap X Y, wait S"
        + " (start, confirm and reward only while their button is on screen)";
    /// <summary>
    /// Face colours, in the same order as the sides array in Build and as the projectile prefabs:
    /// Red faces right, Green left, Blue up, Yellow down, Orange front and Purple back.
    /// </summary>
    public static readonly string[] Colours = { "Red", "Green", "Blue", "Yellow", "Orange", "Purple" };
    public GameManager game;
    public Player player;
    public AdsManager ads;
    public ShopManager shop;
    public BuyProjectiles[] items;
    public ProjectileSpawnManager projectiles;
    public DiamondSpawnManager diamonds;
    public GameObject explosion, reward;
    public Transform background;

    // Loads the scene and runs its first frame.
    public Scene()
    {
        // Host.Load runs Build while every script is still asleep, then wakes and enables the
        // active ones. The frame that follows sends their Start and first Update.
        Host.Load(Build);
        Host.Frame(1 / 60f);
    }

    /// <summary>
    /// Read by reflection because the field is private; ToString uses it to report whether the
    /// banner is shown.
    /// </summary>
    public BannerView Banner => (BannerView)typeof(AdsManager).GetField("banner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ads);

    private void Build()
    {
        // Set before any script wakes. With the camera's orthographic size of 5, the 1920 pixels
        // of height span 10 units, so one unit is 192 pixels in ToString's tap hints.
        Screen.width = 1080;
        Screen.height = 1920;
        Application.companyName = "cubestudio";
        Application.productName = "colourcube";

        // At z -10 and unrotated, the camera looks along +z. Rays from taps therefore run towards
        // the cube at z -3.5, and faces on the cube's -z side count as front.
        var camera = New("Main Camera", position: new Vector3(0, 0, -10));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        background = New("Background").transform;
        Add<CameraAdjustment>(camera, "trans", new[] { background });
        // Best is this page's only child with a Text, so ToString reads the best score from the
        // first Text found under the page.
        var gameOverPage = New("GameOverPage", active: false);
        var best = New("Best", gameOverPage);
        best.AddComponent<Text>();
        best.AddComponent<HighScore>();
        var scoreLabel = New("Score", active: false);
        var scoreText = scoreLabel.AddComponent<Text>();
        scoreText.text = "0";
        // One pop sound, shared by GameManager and Player.
        var pop = Sound("CubePop", 1);
        // Each name must match a field of the script exactly. Add fails with an exception when it
        // doesn't.
        game = Add<GameManager>(camera, "startPage", New("StartPage"), "gameOverPage", gameOverPage,
            "muteLine", New("MuteLine", active: false), "scoreText", scoreText, "scoreTextObject", scoreLabel,
            "help", New("Help", active: false), "gameMusic", Sound("GameMusic", 0.75f), "diamond", Sound("Diamond", 0.4f),
            "button", Sound("Button", 1), "points", Sound("Points", 1), "cubePop", pop);

        explosion = New("Explosion", position: new Vector3(0, 0, -3.5f), active: false);
        explosion.AddComponent<ExplosionScript>();
        for (int i = 0; i < 8; i++)
        {
            // Eight pieces sit at the corners of a cube 0.5 across. For example, i = 5 gives (1 -
            // 0.5, 0 - 0.5, 1 - 0.5) * 0.5 = (0.25, -0.25, 0.25). They are kinematic, so the host
            // doesn't move them by velocity.
            New("Piece", explosion, new Vector3(i % 2 - 0.5f, i / 2 % 2 - 0.5f, i / 4 - 0.5f) * 0.5f).AddComponent<Rigidbody>().isKinematic = true;
        }
        // The cube starts at Spawn, 7 units below the middle. Start is the point (0, 0, -3.5)
        // where projectiles converge.
        var spawn = New("Spawn", position: new Vector3(0, -7, -3.5f));
        var cube = New("Cube", position: spawn.transform.position);
        player = Add<Player>(cube, "spawnPosition", spawn.transform, "startPosition", New("Start", position: new Vector3(0, 0, -3.5f)).transform,
            "explosionObject", explosion, "cubePop", pop);
        cube.AddComponent<PlayerMovement>();
        // The faces have no body of their own, so trigger checks find this one through the parent.
        // Projectiles and diamonds can hit a face, but two faces share this body and so never
        // trigger each other.
        cube.AddComponent<Rigidbody>().isKinematic = true;
        var sides = new[] { Vector3.right, Vector3.right * -1, Vector3.up, Vector3.up * -1, new Vector3(0, 0, -1), new Vector3(0, 0, 1) };
        for (int i = 0; i < Colours.Length; i++)
        {
            var face = New(Colours[i], cube, sides[i] * 0.5f);
            face.tag = Colours[i];
            face.AddComponent<Collider>();
            // Each face gets its own material, named after its colour.
            face.AddComponent<Renderer>().sharedMaterial = new Material(Colours[i]);
            Add<ColliderName>(face, "player", player);
        }

        var diamond = New("Diamond", active: false);
        diamond.tag = "Diamond";
        diamond.AddComponent<Diamonds>();
        diamond.AddComponent<Collider>().radius = 0.4f;
        diamond.AddComponent<Renderer>().sharedMaterial = new Material("Diamond");
        // pooledAmmount is kept as the script spells it.
        diamonds = Add<DiamondSpawnManager>(New("DiamondSpawnManager"), "pooledObject", diamond, "pooledAmmount", 2);

        var spawner = New("ProjectileSpawnManager");
        // The prefabs are inactive children of the spawner. ToString skips inactive objects, so it
        // lists only projectiles in flight.
        projectiles = Add<ProjectileSpawnManager>(spawner, "pooledObjects", Colours.Select(colour =>
        {
            var projectile = New(colour + "Projectile", spawner, active: false);
            projectile.AddComponent<Projectile>();
            projectile.AddComponent<ChildMaterial>();
            projectile.AddComponent<Collider>().radius = 0.25f;
            projectile.AddComponent<Renderer>().sharedMaterial = new Material(colour);
            New("Trail", projectile).AddComponent<Renderer>().sharedMaterial = new Material(colour);
            return projectile;
        }).ToArray());

        var shopObject = New("Shop");
        shop = Add<ShopManager>(shopObject, "diamondText", New("DiamondCount").AddComponent<Text>());
        // Prices are 50, 100 and 200. Item 2, for example, gets price 100 and the save keys Item2
        // and Item2Price.
        items = new float[] { 50, 100, 200 }.Select((price, i) => Add<BuyProjectiles>(New("Item" + (i + 1), shopObject),
            "saveIndex", "Item" + (i + 1), "savePriceState", "Item" + (i + 1) + "Price", "price", price, "priceText", New("Price", shopObject))).ToArray();
        reward = New("RewardButton", active: false);
        // The ShopManager field takes the shop's GameObject, not its component.
        ads = Add<AdsManager>(New("AdsManager"), "ShopManager", shopObject, "rewardObject", reward);
    }

    private static GameObject New(string name, GameObject parent = null, Vector3 position = default, bool active = true)
    {
        var gameObject = new GameObject(name);
        // The parent is set first so that localPosition is relative to it. During Build the Host
        // isn't loaded, so SetActive sends nothing; Load enables the active scripts afterwards.
        gameObject.transform.parent = parent?.transform;
        gameObject.transform.localPosition = position;
        gameObject.SetActive(active);
        return gameObject;
    }

    // Adds a component and sets its fields, public or [SerializeField], by name.
    private static T Add<T>(GameObject gameObject, params object[] fields) where T : Component, new()
    {
        var component = gameObject.AddComponent<T>();
        // fields alternates names and values, so it must have an even length.
        for (int i = 0; i < fields.Length; i += 2)
        {
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        }
        return component;
    }

    private static AudioSource Sound(string name, float volume)
    {
        var source = New(name).AddComponent<AudioSource>();
        source.volume = volume;
        return source;
    }

    public void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Words after the first become numbers, read with '.' as the decimal point whatever the
        // culture. A word that isn't a number becomes NaN, which Takes rejects along with
        // infinities and a wrong count.
        var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
        bool Takes(int count) => numbers.Length == count && numbers.All(float.IsFinite);
        switch (words.FirstOrDefault())
        {
            // The guards let start, confirm and reward work only while their page or button is
            // active, as a player can only press what is shown; otherwise the line falls through
            // to the help text.
            case "start" when game.startPage.activeSelf: game.StartGame(); break;
            case "confirm" when game.gameOverPage.activeSelf: game.ConfirmGameOver(); break;
            case "help": game.Help(); break;
            case "mute": game.Mute(); break;
            case "rate": game.RateGame(); break;
            case "reward" when reward.activeSelf: ads.LoadReward(); break;
            // N counts from 1, so buy 1 is the 50-diamond item.
            case "buy" when Takes(1) && numbers[0] >= 1 && numbers[0] <= items.Length: shop.Buy(items[(int)numbers[0] - 1]); break;
            // drag moves by a pixel delta. tap touches a pixel, with (0, 0) at bottom left and
            // (540, 960) at the screen's centre.
            case "drag" when Takes(2): Feed(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(numbers[0], numbers[1]) }); break;
            case "tap" when Takes(2): Feed(new Touch { phase = TouchPhase.Began, position = new Vector2(numbers[0], numbers[1]) }); break;
            case "wait" when Takes(1):
                // One frame per sixtieth of a second, rounded: wait 1.5 runs 90 frames, and wait 0
                // or less runs none.
                for (int i = 0; i < Math.Round(numbers[0] * 60); i++) Host.Frame(1 / 60f);
                break;
            default: Console.WriteLine(Commands); break;
        }
    }

    // One finger for one frame.
    private static void Feed(Touch touch)
    {
        // Set for one frame only, then cleared so later frames see no finger.
        Input.touches = new[] { touch };
        Host.Frame(1 / 60f);
        Input.touches = new Touch[0];
    }

    public override string ToString()
    {
        string On(GameObject gameObject) => gameObject.activeSelf ? "on" : "off";
        var cube = player.transform;
        // The start page wins over the game-over page; with neither shown, the game is playing.
        var page = game.startPage.activeSelf ? "start" : game.gameOverPage.activeSelf ? "game over, " + game.gameOverPage.GetComponentsInChildren<Text>()[0].text : "playing";
        var text = new StringBuilder()
            .AppendLine($"page: {page} | score: {(game.scoreTextObject.activeSelf ? game.scoreText.text : "hidden")} | diamonds: {shop.diamondText.text}"
                + $" | help: {On(game.help)} | mute: {On(game.muteLine)} | reward button: {On(reward)} | banner: {(Banner.IsShown ? "on" : "off")}")
            .AppendLine($"cube at {cube.position}, rotation {cube.eulerAngles}; faces: "
                + string.Join(", ", cube.GetComponentsInChildren<ColliderName>().Select(face => face.tag + " " + Side(face.transform.position - cube.position))))
            .AppendLine("shop: " + string.Join(", ", items.Select((item, i) => $"{i + 1}: " + (item.IsBought == 0 ? "bought" : item.Price + " diamonds"))));
        foreach (var projectile in projectiles.GetComponentsInChildren<Projectile>())
        {
            text.AppendLine($"projectile {projectile.GetComponent<Renderer>().sharedMaterial.name} at {projectile.transform.position}");
        }
        // Inverts the camera's ScreenPointToRay for a camera centred on x = y = 0. A diamond at
        // (1, 2) gives tap 732 1344, since 540 + 1 * 192 = 732 and 960 + 2 * 192 = 1344.
        float pixelsPerUnit = Screen.height / (2 * Camera.main.orthographicSize);
        foreach (var diamond in diamonds.GetComponentsInChildren<Diamonds>())
        {
            var at = diamond.transform.position;
            text.AppendLine($"diamond at {at}: tap {Screen.width / 2 + at.x * pixelsPerUnit:0} {Screen.height / 2 + at.y * pixelsPerUnit:0}");
        }
        return text.ToString();
    }

    // Where a face points, as a player sees it: front is towards the camera.
    private static string Side(Vector3 d)
    {
        // The largest component decides, with ties going to x, then y. A face offset of (0, 0,
        // -0.5) points front, towards the camera at -z.
        if (Math.Abs(d.x) >= Math.Max(Math.Abs(d.y), Math.Abs(d.z))) return d.x > 0 ? "right" : "left";
        if (Math.Abs(d.y) >= Math.Abs(d.z)) return d.y > 0 ? "up" : "down";
        return d.z < 0 ? "front" : "back";
    }
}
