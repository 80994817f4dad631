// Stands in for Unity: time, input, the camera, saved settings and display settings.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
        public static float time;
        public static float realtimeSinceStartup;
    }

    public enum KeyCode { None, Escape }

    // Set by the host from its input script.
    public static class Input
    {
        public static Dictionary<string, float> axes = new();
        public static bool leftButton;
        public static Vector3 mousePosition;
        public static HashSet<KeyCode> keysDown = new();

        public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);
        public static bool GetMouseButton(int button) => button == 0 && leftButton;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    // An orthographic camera on a 1600 x 900 screen whose height shows 2 * orthographicSize units.
    public class Camera : Component
    {
        public float orthographicSize = 10;

        public static Camera main => Engine.objects.FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy)?.GetComponent<Camera>();

        float PixelsPerUnit => 450 / orthographicSize;
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + (p - new Vector3(800, 450)) * (1 / PixelsPerUnit);
        public Vector3 WorldToScreenPoint(Vector3 p) => (p - transform.position) * PixelsPerUnit + new Vector3(800, 450);
    }

    // Kept as key=value lines in playerprefs.txt in the working directory.
    public static class PlayerPrefs
    {
        const string file = "playerprefs.txt";
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new();

        public static int GetInt(string key) => Values.GetValueOrDefault(key);

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Writes the file at once on every SetInt, unlike Unity, which writes to disk on
            // PlayerPrefs.Save or on quit.
            File.WriteAllLines(file, Values.Select(p => $"{p.Key}={p.Value}"));
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
    }
}
