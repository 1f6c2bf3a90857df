// Stand-in for Unity's UnityEngine.Assertions (not Unity): src only names the namespace (a using), so one of its types keeps it.
namespace UnityEngine.Assertions
{
    public class AssertionException : System.Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage != null ? message + "\n" + userMessage : message) { }
    }
}
