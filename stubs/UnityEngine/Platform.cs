// Stands in for the Unity engine's Android bridge and Unity Analytics: plain; there is no Java VM and nothing is sent.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public string className { get; }

        // Nothing runs behind it: an object answer is a plain object, a string "" and anything else its default.
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName); }
        public FieldType GetStatic<FieldType>(string fieldName) { return Answer<FieldType>(fieldName); }

        static T Answer<T>(string member)
        {
            if (typeof(T) == typeof(string)) return (T)(object)"";
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(member);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Analytics
{
    public enum Gender { Male = 0, Female = 1, Unknown = 2 }

    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2 }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { return AnalyticsResult.Ok; }
        public static AnalyticsResult SetUserGender(Gender gender) { return AnalyticsResult.Ok; }
        public static AnalyticsResult SetUserBirthYear(int birthYear) { return AnalyticsResult.Ok; }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            return AnalyticsResult.Ok;
        }
    }
}
