// The engine's part of the game: builds the scenes, prefabs and blank placeholders that the scripts are
// wired to, runs frames, and takes typed commands that stand for the scene's buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Static state shared by the console loop, the two scene builders and Screen. BuildGame refills
/// the game fields each time the game scene loads, while the prefabs are made once and survive
/// scene loads because they are not in the world's object list.
/// </summary>
public static class Example
{
    /// <summary>
    /// Each color gets its own crate prefab in Crates. Screen draws a crate by the first letter of
    /// its colorBox, so Red shows as R and the Heavy crate as H.
    /// </summary>
    public static readonly string[] Colors = { "Red", "Blue", "Green", "Yellow" };
    public static readonly Dictionary<string, GameObject> Crates = new Dictionary<string, GameObject>();
    /// <summary>
    /// Crane stays null until MakePrefabs runs, and Start uses that to make the prefabs only once.
    /// </summary>
    public static GameObject Heavy, Booster, Crane;
    /// <summary>
    /// These are the words shown to the user. "wait N" is only a hint here and is handled in Main,
    /// so a bare "wait" is not a known word. "quit" ends the program only when it is the whole
    /// line.
    /// </summary>
    public static readonly string[] Words =
        { "play", "left", "right", "up", "down", "jump", "hop", "booster", "pause", "resume", "restart", "wait N", "quit" };
    /// <summary>
    /// Each entry holds a word, the object whose active state decides whether it can be pressed,
    /// and the action. A word can appear more than once, as "restart" does on two panels. Each
    /// scene builder clears the list, since the old scene's button objects are gone.
    /// </summary>
    public static readonly List<(string word, GameObject button, Action press)> Buttons =
        new List<(string, GameObject, Action)>();

    public static GameController Game;
    public static PlayerController Player;
    /// <summary>
    /// Cells[i, j] is the cell centered at x = 2i, z = 2j - 8, so i runs along x and j along z; for
    /// example, Cells[5, 0] sits at (10, 0, -8).
    /// </summary>
    public static Cell[,] Cells = new Cell[6, 6];
    public static GameObject GamePanel, PausePanel, DeadPanel, Camera;
    /// <summary>
    /// A Buster is made with new, outside any GameObject, only to read its bustersNames. The same
    /// array names both the booster prefabs and the icon sprites, so index k names the same booster
    /// in each.
    /// </summary>
    private static readonly string[] BusterNames = new Buster().bustersNames;

    public static void Main()
    {
        // Start leaves the menu built, so Play can be pressed on the first line.
        Start();
        Console.WriteLine("Words: " + string.Join(", ", Words));
        Console.Write(Screen());
        // The loop ends when input runs out (ReadLine gives null) or when a trimmed line is
        // exactly "quit".
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A line that is exactly "wait" and a number only runs time: "wait 2.5" gives
            // Engine.Run(2.5), which rounds 2.5 / 0.02 to 125 frames. Any other line, including
            // "wait x", is read word by word.
            if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out float seconds))
            {
                Engine.Run(seconds);
            }
            else
            {
                // Words are pressed in order with no frame between them, and each press checks
                // visibility at that moment. If an action shows or hides a panel, that changes
                // what the later words on the same line can press.
                foreach (string word in words)
                {
                    if (!Words.Contains(word))
                        Console.WriteLine("Words: " + string.Join(", ", Words));
                    else if (!Press(word))
                        Console.WriteLine($"'{word}': that button is not shown now");
                }

                // After the words, 50 frames of 0.02 s run.
                Engine.Run(1);
            }

            Console.Write(Screen());
        }
    }

    /// <summary>Makes the prefabs, registers the scenes and loads the menu.</summary>
    public static void Start()
    {
        if (Crane == null) MakePrefabs();
        // A builder runs only when the engine loads its scene, at the end of a frame. The Frame
        // call below is what builds the menu, and the menu's scripts get Start on the following
        // frame.
        SceneManager.builders["menu"] = BuildMenu;
        SceneManager.builders["game"] = BuildGame;
        SceneManager.LoadSceneAsync("menu");
        Engine.Frame();
    }

    /// <summary>Presses a shown button in this frame; a hidden one can't be clicked.</summary>
    public static bool Press(string word)
    {
        // When no shown button has this word, FirstOrDefault gives the default tuple, whose press
        // is null; that is what makes the method return false.
        var shown = Buttons.FirstOrDefault(b => b.word == word && b.button.activeInHierarchy);
        shown.press?.Invoke();
        return shown.press != null;
    }

    /// <summary>
    /// The object is made in the world and then taken out of it, so only copies made by Instantiate
    /// ever run or collide.
    /// </summary>
    private static GameObject Prefab(string name, string tag = "Untagged") =>
        Engine.MakePrefab(new GameObject(name) { tag = tag });

    /// <summary>
    /// Each crate is tagged Box, named by its color, and has a 2 by 2 by 2 collider at scale 1.
    /// That matches the 2-unit spacing of the grid cells, so crates stack one per 2 units of
    /// height.
    /// </summary>
    private static GameObject Crate(string color, GameObject destroyAnimation)
    {
        var crate = Prefab(color, "Box");
        crate.AddComponent<Box>().colorBox = color;
        crate.AddComponent<Movement>().destroyAnimation = destroyAnimation;
        crate.AddComponent<Rigidbody>();
        crate.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        return crate;
    }

    private static void MakePrefabs()
    {
        // One destroy animation prefab is shared by every crate and the booster.
        var animation = Prefab("DestroyAnimation");
        animation.AddComponent<DestroyBoxAnimation>();
        // This is what this Animator reports as its current state's length, in seconds.
        animation.AddComponent<Animator>().stateLength = 0.5f;
        foreach (string color in Colors) Crates[color] = Crate(color, animation);
        Heavy = Crate("Heavy", animation);
        Heavy.GetComponent<Movement>().heavyCrate = true;

        Booster = Prefab("Booster", "Buster");
        Booster.AddComponent<Buster>().busters = BusterNames.Select(name => Prefab(name)).ToArray();
        Booster.AddComponent<Movement>().destroyAnimation = animation;
        Booster.AddComponent<Rigidbody>();
        Booster.AddComponent<BoxCollider>();
        // The booster keeps the default collider size of 1 and is scaled by 2, so its bounds are 1
        // × 2 = 2 units a side, the same as a crate's.
        Booster.transform.localScale = new Vector3(2, 2, 2);

        Crane = Prefab("Crane");
        // The point (-10, 38, 10) lies outside the walled area, which spans x from -1 to 11 and z
        // from -9 to 3, and it sits far above the floor.
        Crane.transform.position = new Vector3(-10, 38, 10);
        // global:: is needed because this class's Crane field hides the Crane type. The boxes
        // array holds the color crates, then Heavy, then Booster.
        Crane.AddComponent<global::Crane>().boxes = Crates.Values.Append(Heavy).Append(Booster).ToArray();
    }

    /// <summary>
    /// The object enters the world as soon as it is made. An inactive one takes no part in scripts,
    /// physics or FindGameObjectsWithTag until it is activated.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var made = new GameObject(name);
        made.transform.parent = parent?.transform;
        made.SetActive(active);
        return made;
    }

    /// <summary>
    /// A collider with no Rigidbody does not fall, but bodies land on it and rays hit it.
    /// </summary>
    private static void Solid(string name, string tag, Vector3 center, Vector3 size)
    {
        var solid = Make(name);
        solid.tag = tag;
        var collider = solid.AddComponent<BoxCollider>();
        collider.center = center;
        collider.size = size;
    }

    /// <summary>
    /// The button is a child of its panel, so it counts as shown only while the panel is active.
    /// </summary>
    private static void AddButton(string word, GameObject panel, string name, Action press) =>
        Buttons.Add((word, Make(name, panel), press));

    private static void BuildMenu()
    {
        Buttons.Clear();
        var menu = Make("Menu").AddComponent<MenuGame>();
        AddButton("play", menu.gameObject, "Play", menu.PlayGame);
    }

    private static void BuildGame()
    {
        Buttons.Clear();
        Camera = Make("Camera");
        Camera.AddComponent<AudioSource>().clip = new AudioClip { length = 60 };

        // The floor's top is at y = 0 and it covers x from -2 to 12 and z from -10 to 4. The four
        // walls rise to y = 13 and enclose x from -1 to 11 and z from -9 to 3, which is exactly
        // the 6 by 6 grid of 2-unit cells.
        Solid("Floor", "Untagged", new Vector3(5, -0.5f, -3), new Vector3(14, 1, 14));
        Solid("Wall", "Edge", new Vector3(-1.5f, 6.5f, -3), new Vector3(1, 13, 14));
        Solid("Wall", "Edge", new Vector3(11.5f, 6.5f, -3), new Vector3(1, 13, 14));
        Solid("Wall", "Edge", new Vector3(5, 6.5f, -9.5f), new Vector3(14, 13, 1));
        Solid("Wall", "Edge", new Vector3(5, 6.5f, 3.5f), new Vector3(14, 13, 1));
        // Each cell's trigger is a column 1.8 wide over the cell center, running from y 0 to 12. A
        // crate in the next cell starts 1 unit from this center, beyond the column's half width of
        // 0.9, so a cell only overlaps what is above it.
        for (int i = 0; i < 6; i++)
        for (int j = 0; j < 6; j++)
        {
            var cell = Make("Cell");
            cell.tag = "Cell";
            cell.transform.position = new Vector3(2 * i, 0, 2 * j - 8);
            Cells[i, j] = cell.AddComponent<Cell>();
            var trigger = cell.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.center = new Vector3(0, 6, 0);
            trigger.size = new Vector3(1.8f, 12, 1.8f);
        }

        var gameManager = Make("GameManager");
        gameManager.tag = "GameManager";
        // The player starts inactive, so it gets no Start, Update or physics, and Screen shows no
        // P until something activates it.
        var player = Make("Player", null, false);
        player.tag = "Player";
        Player = player.AddComponent<PlayerController>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<Animator>();
        player.AddComponent<AudioSource>().clip = new AudioClip { length = 1 };
        var body = player.AddComponent<BoxCollider>();
        // The body spans from 0.05 to 1.95 above the player's position.
        body.center = new Vector3(0, 1, 0);
        body.size = new Vector3(1.6f, 1.9f, 1.6f);
        // Head is parented first and then placed. Because the player is still at the origin, (0,
        // 1.8, 0) is also the head's offset, and the head follows the player from then on. Its
        // trigger spans 1.55 to 2.05 above the player's position, over the top of the body.
        var head = Make("Head", player);
        head.transform.position = new Vector3(0, 1.8f, 0);
        var headTrigger = head.AddComponent<BoxCollider>();
        headTrigger.isTrigger = true;
        headTrigger.size = new Vector3(1.2f, 0.5f, 1.2f);
        var headScript = head.AddComponent<HeadTrigger>();
        headScript.player = player;
        headScript.gameManager = gameManager;
        headScript.cameraGameObject = Camera;

        // Only GamePanel starts active, and Screen names the state by which panel is active.
        GamePanel = Make("GamePanel");
        PausePanel = Make("PausePanel", null, false);
        DeadPanel = Make("DeadPanel", null, false);
        Game = gameManager.AddComponent<GameController>();
        Game.cranePrefab = Crane;
        Game.timeSpawnCrane = 5;
        Game.player = player;
        Game.boxes = Crane.GetComponent<global::Crane>().boxes;
        // The sprites are named like the booster prefabs, in the same order.
        Game.busterImage = BusterNames.Select(name => new Sprite(name)).ToArray();
        Game.scoreText = Make("Score", GamePanel).AddComponent<Text>();
        Game.iconBuster = Make("BoosterIcon", GamePanel);
        Game.iconBuster.AddComponent<Image>();
        Game.iconBuster.AddComponent<RectTransform>();
        Game.gameInterfase = GamePanel;
        Game.pauseInterfase = PausePanel;
        Game.deadInterface = DeadPanel;
        Game.deadScore = Make("DeadScore", DeadPanel).AddComponent<Text>();

        // Each direction button passes an angle in degrees: 0 for up, 90 for right, 180 for down
        // and -90 for left. Screen draws +z at the top.
        AddButton("left", GamePanel, "Left", () => Player.MovementPlayer(-90));
        AddButton("right", GamePanel, "Right", () => Player.MovementPlayer(90));
        AddButton("up", GamePanel, "Up", () => Player.MovementPlayer(0));
        AddButton("down", GamePanel, "Down", () => Player.MovementPlayer(180));
        AddButton("jump", GamePanel, "Jump", Player.Jump);
        AddButton("hop", GamePanel, "Hop", Player.JumpAndMove);
        AddButton("pause", GamePanel, "Pause", Game.PauseOn);
        AddButton("booster", GamePanel, "Booster", Game.ButtonBusterStart);
        // The Booster button is the last one added at this point, so this line must stay right
        // after its AddButton. The button starts hidden, so "booster" can't be pressed until
        // something activates it.
        Game.busterButton = Buttons.Last().button;
        Game.busterButton.SetActive(false);
        AddButton("resume", PausePanel, "Resume", Game.PauseOff);
        AddButton("restart", PausePanel, "Restart", Game.RestartButton);
        // Press takes whichever "restart" is shown, and the Pause one first if both are.
        AddButton("restart", DeadPanel, "Restart", Game.RestartButton);
    }

    /// <summary>The panel that shows, the texts, and a top view of the grid with +z on top.</summary>
    public static string Screen()
    {
        var screen = new StringBuilder();
        // The engine's == also counts a component whose object was removed as null. So the menu
        // line is returned both before any game scene and once a game scene's objects are gone.
        if (Game == null)
            return "menu: [Play]\n";
        // When neither GamePanel nor PausePanel is active the screen says dead, whatever
        // DeadPanel's own state.
        string panel = GamePanel.activeSelf ? "game" : PausePanel.activeSelf ? "pause" : "dead";
        screen.Append($"{panel} | {Game.scoreText.text}");
        var icon = Game.iconBuster.GetComponent<Image>().sprite;
        if (icon != null) screen.Append($" | booster: {icon.name}");
        if (DeadPanel.activeSelf) screen.Append($" | dead: {Game.deadScore.text}");
        screen.AppendLine();
        // Prefabs are not in Engine.Objects, so only Instantiate copies count. Anything at y 12 or
        // higher, above the tops of the cell triggers, is left out.
        var items = Engine.Objects.Where(o => (o.CompareTag("Box") || o.CompareTag("Buster")) && o.transform.position.y < 12).ToList();
        // Rows run from j = 5 down to 0, so larger z is printed higher.
        for (int j = 5; j >= 0; j--)
        {
            for (int i = 0; i < 6; i++)
            {
                var column = items.Where(o => At(o.transform.position, i, j)).OrderBy(o => o.transform.position.y).ToList();
                var top = column.LastOrDefault();
                // Each cell prints as a space, the count, the top item's letter, then P or a
                // space. For example, " 0. " is an empty cell, and " 3BP" holds three items with a
                // Blue crate on top and the player. A booster shows as "*".
                string letter = top == null ? "." : top.CompareTag("Buster") ? "*" : top.GetComponent<Box>().colorBox[..1];
                bool player = Player.gameObject.activeSelf && At(Player.transform.position, i, j);
                screen.Append($" {column.Count}{letter}{(player ? "P" : " ")}");
            }

            screen.AppendLine();
        }

        return screen.ToString();
    }

    /// <summary>
    /// A position belongs to cell (i, j) when it is less than 1 unit from the center on both x and
    /// z. Cell (2, 3) is centered at (4, -2), so the point (4.5, y, -1.2) is in it. A point exactly
    /// on a border belongs to no cell.
    /// </summary>
    private static bool At(Vector3 position, int i, int j) =>
        Math.Abs(position.x - 2 * i) < 1 && Math.Abs(position.z - (2 * j - 8)) < 1;
}
