// Engine stand-in: the Android bridge (calls are logged and do nothing; fields read as their default) and WWW.EscapeURL.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;

        internal AndroidJavaObject(string className)
        {
            _className = className;
        }

        /// <summary>Logs the call through Debug.Log; there is no Java side to run it.</summary>
        public void CallStatic(string methodName, params object[] args)
        {
            var arguments = string.Join(", ", (args ?? new object[0]).Select(a => a?.ToString() ?? "null"));
            Debug.Log($"AndroidJavaObject.CallStatic {_className}.{methodName}({arguments})");
        }

        /// <summary>There is no Java side: every static field reads as default(FieldType).</summary>
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return default;
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public class WWW : CustomYieldInstruction
    {
        private WWW()
        {
        }

        public override bool keepWaiting => false;

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s);
        }
    }
}
