// Stand-in for the Unity engine's input, screen, camera, stored settings, log, sound, animation
// and UI text, which these machines lack (see README). No sound is played and nothing is drawn:
// what was asked is kept for the host to read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        /// <summary>Where the pointer is, in screen pixels; set by the host.</summary>
        public static Vector3 mousePosition;
        /// <summary>The buttons held now ("Fire1" the pointer, "Cancel" the back key); set by the host.</summary>
        public static readonly HashSet<string> held = new HashSet<string>();
        static HashSet<string> before = new HashSet<string>();
        static HashSet<string> down = new HashSet<string>();
        static HashSet<string> up = new HashSet<string>();

        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => up.Contains(buttonName);

        internal static bool Dragging => held.Contains("Fire1") && !down.Contains("Fire1");

        internal static void TakeEdges()
        {
            down = new HashSet<string>(held.Except(before));
            up = new HashSet<string>(before.Except(held));
            before = new HashSet<string>(held);
        }
    }

    public static class Screen
    {
        public static int width = 540;
        public static int height = 960;
    }

    /// <summary>An orthographic camera over the board, its view centred on a fixed world point.</summary>
    public class Camera
    {
        const float orthographicSize = 4.8f;
        static readonly Vector3 centre = new Vector3(0, 1.05f, -10);

        public static Camera main { get; } = new Camera();

        static float PixelsPerUnit => Screen.height / (2 * orthographicSize);

        public Vector3 WorldToScreenPoint(Vector3 position) => new Vector3(
            Screen.width / 2f + (position.x - centre.x) * PixelsPerUnit,
            Screen.height / 2f + (position.y - centre.y) * PixelsPerUnit,
            position.z - centre.z);

        public Vector3 ScreenToWorldPoint(Vector3 position) => new Vector3(
            centre.x + (position.x - Screen.width / 2f) / PixelsPerUnit,
            centre.y + (position.y - Screen.height / 2f) / PixelsPerUnit,
            centre.z + position.z);
    }

    /// <summary>Kept in a small file in the working folder, so that values survive a restart.</summary>
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            if (Values.TryGetValue(key, out int old) && old == value)
                return;
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Save()
        {
            File.WriteAllLines(file, Values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    /// <summary>The engine's log, on standard error.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public class AudioSource : Behaviour
    {
        public int timesPlayed;

        public void Play()
        {
            timesPlayed++;
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            // A new table each time, so that clones of one prefab never share it.
            bools = new Dictionary<string, bool>(bools) { [name] = value };
        }

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public class Animation : Behaviour
    {
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
