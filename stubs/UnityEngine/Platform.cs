// Part of the stand-in for the Unity engine: the device side (SystemInfo, Screen, AndroidJavaClass, Ping, Handheld, UnityEngine.Analytics).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string deviceId;

        /// <summary>Stable per machine: a SHA-1 of /etc/machine-id, or of the machine name where that file is missing.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null)
                {
                    string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                    using (SHA1 sha = SHA1.Create())
                        deviceId = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(seed)).Select(b => b.ToString("x2")));
                }
                return deviceId;
            }
        }
    }

    /// <summary>The screen size in pixels, 1280x720.</summary>
    public static class Screen
    {
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
    }

    /// <summary>
    /// The phone side: every call is logged and does nothing; CallStatic&lt;T&gt; answers default (0).
    /// The ad service (edu.Ka) has no ad: a showKds call whose third argument names "object,method,..." is
    /// answered "adfail" by sending it to that method of that object.
    /// </summary>
    public class AndroidJavaClass
    {
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            Log(methodName, args);

            if (className == "edu.Ka" && methodName == "showKds" && args.Length >= 3 && args[2] is string)
            {
                string[] answerTo = ((string)args[2]).Split(',');
                if (answerTo.Length < 2)
                    return;
                GameObject target = GameObject.Find(answerTo[0]);
                if (target != null)
                    target.SendMessage(answerTo[1], "adfail");
                else
                    Debug.Log(string.Format("AndroidJavaClass: no object [{0}] to answer adfail to", answerTo[0]));
            }
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Log(methodName, args);
            return default(T);
        }

        void Log(string methodName, object[] args)
        {
            Debug.Log(string.Format("AndroidJavaClass {0}.{1}({2})", className, methodName, string.Join(", ", args.Select(a => Convert.ToString(a)))));
        }
    }

    /// <summary>Never sends (the code names public addresses): it is never done and has no time (-1).</summary>
    public class Ping
    {
        public Ping(string address) { }

        public bool isDone { get { return false; } }
        public int time { get { return -1; } }
    }

    public enum FullScreenMovieControlMode { Hidden }

    public enum FullScreenMovieScalingMode { AspectFill }

    public static class Handheld
    {
        /// <summary>Logged; nothing is shown and the call returns at once.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log(string.Format("Handheld.PlayFullScreenMovie({0})", path));
            return true;
        }
    }
}

namespace UnityEngine.Analytics
{
    using System.Collections.Generic;

    public enum Gender { Male, Female, Unknown }

    /// <summary>Unity Analytics: each call is logged, nothing is sent.</summary>
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Log("CustomEvent", customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}");
        }

        public static void CustomEvent(string customEventName, Vector3 position)
        {
            Log("CustomEvent", customEventName + " " + position);
        }

        public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Log("Transaction", productId + " " + amount + " " + currency);
        }

        public static void SetUserId(string userId) { Log("SetUserId", userId); }

        public static void SetUserGender(Gender gender) { Log("SetUserGender", gender.ToString()); }

        public static void SetUserBirthYear(int birthYear) { Log("SetUserBirthYear", birthYear.ToString()); }

        static void Log(string call, string what)
        {
            Debug.Log(string.Format("Analytics.{0}: {1}", call, what));
        }
    }
}
