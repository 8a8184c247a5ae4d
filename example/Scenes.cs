// The example plays Unity's part: it builds the game's three scenes in code, as Unity would load
// them, drives the frames and the input, and walks the game as a player would.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    static void Main()
    {
        Register();
        // Seeding with 1 fixes the numbers UnityEngine.Random.Range returns for the rest of the
        // run, so a run repeats the same draws.
        UnityEngine.Random.InitState(1);
        Host.Load("Title");
        // Math.Round(1.1 / 0.02) gives 55 frames before the cover's alpha and shown state are
        // printed.
        Host.Run(1.1f);
        var cover = Find<LScene>().bg;
        Console.WriteLine($"Title: the cover faded to {cover.alpha}, shown: {cover.gameObject.activeSelf}");
        // The button is pressed by invoking its onClick listeners directly; no pointer input is
        // sent.
        Find<LScene>().GetComponent<Button>().onClick.Invoke();
        // A scene load takes effect only at the end of a frame, so frames run until Host.scene
        // shows the new name.
        Host.RunUntil(() => Host.scene == "GuanQia");
        Host.Run(1.1f);
        var map = Find<GuanQia>();
        Console.WriteLine($"Level map: level {map.Level.text}, total score {map.Score.text}");
        // Index 0 is the button named "1", the first of the four start buttons built in LevelMap.
        map.GameStartBtn[0].onClick.Invoke();
        Host.RunUntil(() => Host.scene == "GameScence");
        WaitForBoard();
        Print("Board, by tile type");
        var (cell, drag) = FindSwap(true);
        Console.WriteLine($"Swap: the tile in cell {cell} dragged by {drag}");
        Swap(cell, drag);
        Host.RunUntil(Settled);
        Print("After the removal and the refill");
        Console.WriteLine($"Score: {Find<ScoreManange>().scoreText.text}, total saved: {PlayerPrefs.GetInt("Score")}");
    }

    public static void Register()
    {
        Host.AddScene("Title", Title);
        Host.AddScene("GuanQia", LevelMap);
        Host.AddScene("GameScence", Game);
    }

    /// <summary>
    /// Each scene builder runs inside Host's build, which holds back Awake and OnEnable until it
    /// returns; that is why fields such as title.bg can be set after AddComponent and are in place
    /// when the scripts wake.
    /// </summary>
    static void Title()
    {
        var canvas = new GameObject("Canvas").transform;
        var audio = Ui("AudioManager", canvas);
        audio.AddComponent<AudioSource>();
        Ui("sound", audio.transform).AddComponent<AudioSource>();
        audio.AddComponent<AudioManager>();
        var start = Ui("Start", canvas);
        start.AddComponent<Button>();
        var title = start.AddComponent<LScene>();
        Ui("Quit", canvas).AddComponent<Button>().onClick.AddListener(title.OnCloseGame);
        var login = Ui("Login", canvas).AddComponent<Test>();
        login.Str = Ui("Str", login.transform).AddComponent<Button>();
        title.bg = Ui("Cover", canvas).AddComponent<CanvasGroup>();
    }

    static void LevelMap()
    {
        var canvas = new GameObject("Canvas").transform;
        var map = Ui("GuanQia", canvas).AddComponent<GuanQia>();
        map.Level = Ui("Level", canvas).AddComponent<Text>();
        map.Guanqia = Ui("Guanqia", canvas).AddComponent<Text>();
        map.Score = Ui("Score", canvas).AddComponent<Text>();
        map.SelfHeadSp = Ui("Head", canvas).AddComponent<Image>();
        map.SelfHeadSp.gameObject.AddComponent<Button>();
        map.headSprites = Enumerable.Range(0, 3).Select(i => new Sprite { name = "head" + i }).ToArray();
        map.headPanel = Ui("HeadPanel", canvas);
        map.HeadChangeBtn = Enumerable.Range(0, 3).Select(i => Ui(i.ToString(), map.headPanel.transform).AddComponent<Button>()).ToArray();
        map.headPanel.SetActive(false);
        map.GameStartBtn = Enumerable.Range(1, 4).Select(i => Ui(i.ToString(), canvas)).Select(b => { b.AddComponent<Image>(); return b.AddComponent<Button>(); }).ToArray();
        map.tishi = Ui("tishi", canvas);
        map.tishi.SetActive(false);
        map.bg = Ui("Cover", canvas).AddComponent<CanvasGroup>();
    }

    static void Game()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = new GameObject("Canvas").transform;
        var control = Ui("GameControl", canvas);
        var score = control.AddComponent<ScoreManange>();
        score.scoreText = Ui("ScoreText", control.transform, 0, 400).AddComponent<Text>();
        score.scoreSlider = Ui("Slider", control.transform).AddComponent<Slider>();
        var hit = Ui("HitText", control.transform, 0, -200);
        hit.AddComponent<TextMove>();
        hit.SetActive(false);
        control.AddComponent<GameCrl>().HitText = hit;
        var grid = Ui("Grid", canvas).AddComponent<GridManange>();
        // The loop builds 30 cells in 6 columns and 5 rows, 100 pixels apart: cell i sits at
        // column i % 6, row i / 6, so cell 7, for example, is at (-150, 100).
        for (int i = 0; i < 30; i++)
            Ui("Grid" + i, grid.transform, i % 6 * 100 - 250, 200 - i / 6 * 100).AddComponent<myGrid>();
        // The tile is 100 by 100, and Host.Prefab takes it out of the scene roots, so the template
        // itself never wakes; only its copies run.
        var tile = Host.Prefab(Ui("Elememt", null, 0, 0, 100));
        tile.AddComponent<Image>();
        tile.AddComponent<myElement>();
        grid.prefabElement = tile;
        grid.Effectsexplode = Enumerable.Range(0, 6).Select(i => Host.Prefab(new GameObject("explode" + i))).ToArray();
        grid.Effectflow = Host.Prefab(new GameObject("flow"));
        Ui("ClickBox", canvas, 1000);
        var close = Ui("Close", canvas);
        close.AddComponent<Button>();
        var windows = close.AddComponent<WindowsClose>();
        windows.ShowPanel = new[] { Ui("ShowPanel", canvas) };
        windows.ShowPanel[0].SetActive(false);
        windows.HidePanel = new[] { Ui("HidePanel", canvas) };
        windows.CloseAni = Ui("CloseAni", canvas);
        windows.CloseAni.SetActive(false);
    }

    /// <summary>
    /// A null parent leaves the object a scene root, and size sets a square sizeDelta, 0 when not
    /// given. The cast holds because every GameObject here is built with a RectTransform.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, float size = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y);
        ((RectTransform)go.transform).sizeDelta = new Vector2(size, size);
        return go;
    }

    /// <summary>
    /// Gives the first matching component on an active object, searching the roots in order and
    /// depth first, or null when none matches.
    /// </summary>
    public static T Find<T>() where T : UnityEngine.Object => (T)UnityEngine.Object.FindObjectOfType(typeof(T));

    /// <summary>
    /// The cells come back in creation order, so index i is row i / 6, column i % 6, as laid out in
    /// Game.
    /// </summary>
    public static myGrid[] Cells() => Find<GridManange>().GetComponentsInChildren<myGrid>();

    // The tile type in each cell, -1 where the cell holds no tile.
    public static int[] Board() => Cells().Select(c => c.GetComponentInChildren<myElement>()?.elementType ?? -1).ToArray();

    /// <summary>
    /// A horizontal line can start only in columns 0 to 3 (i % 6 &lt; 4) and a vertical one only in
    /// rows 0 to 2 (i &lt; 18), so i + 2 and i + 12 stay inside the 30 cells; an empty cell (-1)
    /// never starts a line. Equal types in cells 6, 7 and 8 count from i = 6.
    /// </summary>
    public static bool HasLine(int[] b) => Enumerable.Range(0, 30).Any(i => b[i] >= 0
        && (i % 6 < 4 && b[i] == b[i + 1] && b[i] == b[i + 2] || i < 18 && b[i] == b[i + 6] && b[i] == b[i + 12]));

    // Until the grid has kept a board with no line of three.
    public static void WaitForBoard()
    {
        Host.RunUntil(Full);
        Host.Run(0.2f);
    }

    // Every cell holds a tile and no line of three stands.
    static bool Full()
    {
        var b = Board();
        return !b.Contains(-1) && !HasLine(b);
    }

    // Input is on, the board is full with no line, and every tile is in its place.
    public static bool Settled() => Find<EventSystem>().enabled && Full()
        && Cells().All(c => c.GetComponentInChildren<myElement>().transform.localPosition == Vector3.zero);

    // The first swap with a neighbour that makes (or makes no) line of three, as a drag in pixels.
    public static (int cell, Vector3 drag) FindSwap(bool makesLine)
    {
        // Neighbours include the diagonals, since dc and dr both range over -1 to 1. Each try
        // swaps on a copy, so b stays unchanged between tries; with none found, cell -1 comes
        // back.
        var b = Board();
        for (int i = 0; i < 30; i++)
            for (int dc = -1; dc <= 1; dc++)
                for (int dr = -1; dr <= 1; dr++)
                {
                    int c = i % 6 + dc, r = i / 6 + dr;
                    if ((dc != 0 || dr != 0) && c >= 0 && c < 6 && r >= 0 && r < 5)
                    {
                        var s = (int[])b.Clone();
                        (s[i], s[r * 6 + c]) = (s[r * 6 + c], s[i]);
                        // Rows grow downward while y grows upward, so dr is negated: cell 7 with
                        // dc = 1, dr = 1 swaps with cell 14 and drags by (100, -100).
                        if (HasLine(s) == makesLine)
                            return (i, new Vector3(dc * 100, -dr * 100));
                    }
                }
        return (-1, Vector3.zero);
    }

    // Presses the tile in the cell and releases it a drag away.
    public static void Swap(int cell, Vector3 drag)
    {
        // The cell's world position is the sum of its parents' positions; the press and the
        // release each run one frame, the release one drag away.
        var at = Cells()[cell].transform.position;
        Host.Press(at);
        Host.Release(at + drag);
    }

    static void Print(string title)
    {
        Console.WriteLine(title + ":");
        var b = Board();
        for (int r = 0; r < 5; r++)
            Console.WriteLine("  " + string.Join(" ", b.Skip(r * 6).Take(6)));
    }
}
