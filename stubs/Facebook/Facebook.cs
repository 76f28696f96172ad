// Stand-in for the Facebook SDK for Unity: init succeeds, sign-in never does, no invite is sent; calls are logged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook
{
    public static class FacebookImport { }
}

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        /// <summary>
        /// Always false in this stub, while the SDK's IsLoggedIn is true once a user has signed in.
        /// </summary>
        public static bool IsLoggedIn => false;

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            Debug.Log("FB.Init");
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<bool> done)
        {
            Debug.Log("FB.LogInWithReadPermissions: no sign-in");
            // The stub asks no user and fails at once with false, while the SDK shows a login
            // dialog and reports its outcome later.
            done?.Invoke(false);
        }

        public static void LogOut() => Debug.Log("FB.LogOut");

        public static void AppRequest(string message, Action<bool> done)
        {
            Debug.Log("FB.AppRequest: not sent: " + message);
            done?.Invoke(false);
        }
    }
}

namespace Facebook.MiniJSON
{
    // JSON text to and from Dictionary<string, object> / List<object> / string / long / double / bool / null.
    public static class Json
    {
        public static string Serialize(object obj) => JsonSerializer.Serialize(obj);

        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try { using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement); }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
