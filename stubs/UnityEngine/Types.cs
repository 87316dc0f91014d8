// Stand-in for Unity's small engine types: time, input, screen, logging, paths, math, random,
// camera, material, audio (nothing is heard) and particles.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Each frame is a fixed thirtieth of a second here, whereas Unity measures the real time
        /// since the last frame.
        /// </summary>
        public static float deltaTime = 1f / 30f;
        public static float time;
        public static int frameCount;
    }

    public static class Screen
    {
        public static int width = 640;
        public static int height = 1136;
    }

    public enum KeyCode
    {
        None, Escape
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Host.s_vKeysDown.Contains(key);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }

        /// <summary>
        /// Nothing is drawn here, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Application
    {
        private static string s_strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Assembly-CSharp");

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(s_strPath);
                return s_strPath;
            }
            set { s_strPath = value; }
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string strFile = "/etc/machine-id";
                return File.Exists(strFile) ? File.ReadAllText(strFile).Trim() : Environment.MachineName;
            }
        }
    }

    public static class Random
    {
        private static System.Random s_pRandom = new System.Random();

        public static void InitState(int seed)
        {
            s_pRandom = new System.Random(seed);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : s_pRandom.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            // NextDouble stays below 1, so maxInclusive is never returned here, unlike Unity,
            // where both ends can come out.
            return minInclusive + (float)s_pRandom.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }

        public static float Floor(float f)
        {
            return (float)Math.Floor(f);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static int Abs(int n)
        {
            return Math.Abs(n);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0, 0); }
        }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float f)
        {
            return new Vector3(a.x * f, a.y * f, a.z * f);
        }

        public static Vector3 operator *(float f, Vector3 a)
        {
            return a * f;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            // t is not clamped here, so values outside 0 to 1 extrapolate, whereas Unity's
            // Vector3.Lerp clamps t.
            return a + (b - a) * t;
        }

        public override string ToString()
        {
            return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white
        {
            get { return new Color(1, 1, 1, 1); }
        }

        public static Color yellow
        {
            get { return new Color(1, 0.92f, 0.016f, 1); }
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            // Any camera is returned here, whereas Unity returns the first enabled camera tagged
            // MainCamera.
            get { return (Camera)Object.FindObjectOfType(typeof(Camera)); }
        }

        // The camera shows the design stage at 100 pixels a unit, centred on its position.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = position - transform.position;
            return new Vector3(v.x * 100 + Screen.width / 2f, v.y * 100 + Screen.height / 2f, v.z);
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_vFloats = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            m_vFloats[name] = value;
        }

        public float GetFloat(string name)
        {
            return m_vFloats.TryGetValue(name, out float f) ? f : 0;
        }
    }

    public class Sprite : Object
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying;

        public void Play()
        {
            // Only the flag changes here, so isPlaying stays true until Stop, whereas Unity clears
            // it when a non-looping clip ends.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public enum ParticleSystemScalingMode
    {
        Hierarchy, Local, Shape
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            public ParticleSystemScalingMode scalingMode;
        }

        public MainModule main;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
