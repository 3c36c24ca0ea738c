// Stand-in for the smaller Unity namespaces the game imports: Assertions, Serialization, EventSystems, GameCenter, and the editor's (UnityEditor, which a player has none of).
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage != null ? userMessage + "\n" + message : message)
        {
        }
    }

    /// <summary>Checks that log an assertion failure (and throw when raiseExceptions is set) when they do not hold.</summary>
    public static class Assert
    {
        public static bool raiseExceptions = false;

        private static void Fail(string message, string userMessage)
        {
            if (raiseExceptions)
            {
                throw new AssertionException(message, userMessage);
            }
            Debug.Assert(false, userMessage != null ? userMessage + "\n" + message : message);
        }

        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                Fail("Value was False", message);
            }
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (IsNullValue(value))
            {
                Fail("Value was Null", message);
            }
        }

        private static bool IsNullValue(object value)
        {
            Object o = value as Object;
            return value == null || (o is Object && !o);
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
            this.oldName = oldName;
        }

        public string oldName { get; private set; }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>uGUI's event system; the game's input runs through NGUI, so this one only keeps its settings.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>Game Center exists only on Apple devices; here it shows nothing.</summary>
    public class GameCenterPlatform
    {
        public static void ShowDefaultAchievementCompletionBanner(bool value)
        {
        }
    }
}

namespace UnityEditor
{
    /// <summary>The editor's pair of values.</summary>
    public class Tuple<T1, T2>
    {
        public T1 first;
        public T2 second;

        public Tuple(T1 first, T2 second)
        {
            this.first = first;
            this.second = second;
        }
    }
}
