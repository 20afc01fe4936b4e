// Stand-in for Unity's UnityEngine that lets the IRDS scripts run outside the engine:
// the engine's static state, which the example and the tests set as the engine would.
// There are no colliders, so rays hit nothing; gizmos draw nothing.
using System;

namespace UnityEngine {
    public static class Time {
        public static float time;
        public static float deltaTime;
        public static float timeScale = 1f;
    }

    public static class Input {
        public static bool anyKey;
    }

    public static class Screen {
        public static int width;
        public static int height;
    }

    public static class Application {
        public static bool isPlaying;
    }

    public struct RaycastHit {
        public Collider collider;
        public Vector3 point;
    }

    public static class Physics {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = new RaycastHit();
            return false;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) {
            return new RaycastHit[0];
        }
    }

    public static class Debug {
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        public static void Break() { }
    }

    public static class Gizmos {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute {
    }

    public enum TextAlignment {
        Left
    }

    public enum AudioRolloffMode {
        Logarithmic,
        Linear
    }
}
