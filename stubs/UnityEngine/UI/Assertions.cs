// Stand-in for Unity's UnityEngine.Assertions (not Unity): a failed assertion logs an error, as Unity does by default.
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : System.Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage != null ? message + "\n" + userMessage : message) { }
    }

    public static class Assert
    {
        public static bool raiseExceptions = false;

        private static void Fail(string message, string userMessage)
        {
            if (raiseExceptions) throw new AssertionException(message, userMessage);
            Debug.LogError("Assertion failed. " + message + (userMessage != null ? "\n" + userMessage : ""));
        }

        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) Fail("Value was False\nExpected: True", message);
        }

        public static void IsFalse(bool condition, string message = null)
        {
            if (condition) Fail("Value was True\nExpected: False", message);
        }

        public static void IsNull(object value, string message = null)
        {
            if (!(value == null || (value is Object o && o == null))) Fail("Value was not Null\nExpected: Null", message);
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (value == null || (value is Object o && o == null)) Fail("Value was Null\nExpected: Not Null", message);
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }

        public static void AreNotEqual<T>(T expected, T actual, string message = null)
        {
            if (EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
        }

        public static void AreApproximatelyEqual(float expected, float actual, float tolerance = 0.00001f, string message = null)
        {
            if (Mathf.Abs(actual - expected) > tolerance) Fail("Values are not close enough.\nExpected: " + expected + " == " + actual, message);
        }
    }
}
