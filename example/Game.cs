using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes in code what the game's one scene holds, with the values the inspector would give, and
/// plays it through the stand-in's frame loop with typed commands.
/// </summary>
public static class Game
{
    public const string Usage = "commands: tap | left N | right N | drop | wait S | back | rescue | ad | turn | quit";
    const float frameTime = 1 / 50f;
    const float dragStep = 1.2f; // world units a frame: over the one unit that a step or a drop needs

    public static void Open()
    {
        Engine.AddScene("MainScene", BuildScene);
        Engine.Load("MainScene");
    }

    static void BuildScene()
    {
        MainController mc = new GameObject("MainController").AddComponent<MainController>();
        mc.canvasPortraitGo = new GameObject("Portrait canvas");
        mc.canvasLandscapeGo = new GameObject("Landscape canvas");
        GameObject canvas = new GameObject("Canvas");

        // [0] a sideways step, [1] a finished turn, [2] a landing, [3] a clear.
        GameObject audioHolder = new GameObject("AudioHolder");
        for (int i = 0; i < 4; i++)
            audioHolder.AddComponent<AudioSource>();

        GameObject spawn = new GameObject("Spawn point");
        spawn.transform.position = new Vector3(-0.45f, 4.2f, 0);
        GameObject playerGo = new GameObject("Player");
        playerGo.transform.position = spawn.transform.position;
        PlayerController pc = playerGo.AddComponent<PlayerController>();

        DragCharacter dc = new GameObject("GamePad").AddComponent<DragCharacter>();
        dc.playerGo = playerGo;
        dc.pc = pc;
        dc.audioHolder = audioHolder;

        pc.charGo = new[] { Tile('A'), Tile('B'), Tile('C'), Tile('D'), Tile('S') };
        pc.spawnGo = spawn;
        pc.dc = dc;
        pc.audioHolder = audioHolder;
        pc.yellowShineGo = Engine.Prefab(new GameObject("Yellow shine"));
        pc.scoreTx = Label("Score", mc.canvasPortraitGo, "0");
        pc.scoreLandscapeTx = Label("Score (landscape)", mc.canvasLandscapeGo, "0");
        pc.hiScoreTx = Label("Best", canvas, "0");
        pc.instructionsGo = Label("Instructions", canvas, "tap to start, drag sideways to move, drag down to drop, tap to turn").gameObject;
        pc.gameOverGo = Child("Game over", canvas);
        pc.gameOverScoreTx = Label("Game over, score", pc.gameOverGo, "0");
        pc.rescueButtonGo = Child("Rescue button", pc.gameOverGo);
        pc.rescueTextGo = Label("Rescue", pc.gameOverGo, "watch an ad to go on with this score").gameObject;
        pc.gameOverGo.SetActive(false);
        pc.speed = 0.2f;

        new GameObject("Ads").AddComponent<SimpleAds>();
    }

    /// <summary>
    /// A tile prefab: a disabled RotateTile; children 0 the front face and 1 the back face, each
    /// with an Animator, and 2 the row-clear look, inactive. No art: the names are what the screen
    /// shows.
    /// </summary>
    static GameObject Tile(char kind)
    {
        GameObject tile = new GameObject(kind.ToString());
        tile.AddComponent<RotateTile>().enabled = false;
        Child(kind.ToString(), tile).AddComponent<Animator>();
        Child(char.ToLower(kind).ToString(), tile).AddComponent<Animator>();
        Child("#", tile).SetActive(false);
        return Engine.Prefab(tile);
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static Text Label(string name, GameObject parent, string text)
    {
        Text label = Child(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>Runs one command; an unknown one changes nothing and gives false.</summary>
    public static bool Run(string command)
    {
        int count = 0;
        float seconds = 0;
        switch (command.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            case ["tap"]:
                Gesture(0, 0, 1);
                break;
            case ["left", string n] when int.TryParse(n, out count):
                Gesture(-dragStep, 0, count);
                break;
            case ["right", string n] when int.TryParse(n, out count):
                Gesture(dragStep, 0, count);
                break;
            case ["drop"]:
                Gesture(0, -dragStep, 1);
                break;
            case ["wait", string s] when float.TryParse(s, out seconds):
                Frames(Mathf.RoundToInt(seconds / frameTime));
                break;
            case ["back"]:
                Input.held.Add("Cancel");
                Frames(1);
                Input.held.Remove("Cancel");
                Frames(1);
                break;
            case ["rescue"]:
                if (GameObject.Find("Rescue button") != null)
                    GameObject.Find("Ads").GetComponent<SimpleAds>().ShowAd();
                Frames(2);
                break;
            case ["ad"]:
                GameObject.Find("Ads").GetComponent<SimpleAds>().ShowDefaultAd();
                Frames(1);
                break;
            case ["turn"]:
                (Screen.width, Screen.height) = (Screen.height, Screen.width);
                Frames(1);
                break;
            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Presses the pointer at the thumb's place, moves it by (dx, dy) world units on each of the
    /// next frames (a plain press and hold when it is zero), and lets it go.
    /// </summary>
    static void Gesture(float dx, float dy, int moves)
    {
        Input.mousePosition = new Vector3(Screen.width / 4f, Screen.height / 4f, 0);
        Input.held.Add("Fire1");
        Frames(1);
        for (int i = 0; i < moves; i++)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition) + new Vector3(dx, dy, 0));
            Frames(1);
        }
        Input.held.Remove("Fire1");
        Frames(1);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame(frameTime);
    }

    /// <summary>
    /// The shown labels, then the board from the spawn rows (y 5.1 and 4.2) down to the floor
    /// row (y -3), a character a column: '.' empty, the face that shows (upper case the front,
    /// lower case the back; S the special tile), '*' blinking, '#' the row-clear look.
    /// </summary>
    public static string Render()
    {
        StringBuilder screen = new StringBuilder();
        foreach (GameObject go in Engine.Objects().Where(go => go.GetComponent<Text>() != null))
            screen.AppendLine(go.name + ": " + go.GetComponent<Text>().text);
        char[][] board = Enumerable.Range(0, 10).Select(row => "......".ToCharArray()).ToArray();
        foreach (GameObject tile in Engine.Objects().Where(go => go.GetComponent<RotateTile>() != null))
        {
            int row = (int)Math.Floor((5.1f - tile.transform.position.y) / 0.9f + 0.01f);
            int column = Mathf.RoundToInt((tile.transform.position.x + 2.25f) / 0.9f);
            if (row >= 0 && row < 10 && column >= 0 && column < 6)
                board[row][column] = Look(tile.transform);
        }
        foreach (char[] row in board)
            screen.AppendLine(new string(row));
        return screen.ToString();
    }

    static char Look(Transform tile)
    {
        if (tile.GetChild(2).gameObject.activeSelf)
            return '#';
        if (tile.gameObject.GetComponentsInChildren<Animator>().Any(face => face.GetBool("Blink")))
            return '*';
        float angle = tile.rotation.eulerAngles.y;
        return tile.GetChild(angle > 90 && angle < 270 ? 1 : 0).gameObject.name[0];
    }
}
