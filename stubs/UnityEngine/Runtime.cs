// Stand-in for the Unity engine, not Unity: input fed by the host, the application, the console log and attributes.
using System;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        public static bool GetButton(string buttonName)
        {
            return Engine.button != null && Engine.button();
        }

        public static bool GetButtonDown(string buttonName)
        {
            // True every frame the button is held, where Unity gives true only in the frame of the
            // press; the name is ignored.
            return Engine.button != null && Engine.button();
        }

        public static bool GetKey(KeyCode key)
        {
            return Engine.escape != null && Engine.escape();
        }
    }

    public static class Application
    {
        public static Action quitting;

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            if (quitting != null)
            {
                quitting();
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
