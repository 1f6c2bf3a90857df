using UnityEngine;

/// <summary>
/// Game analytics, reached through Singleton&lt;AnalyticsManager&gt;.Instance: each event goes to
/// the log with its values.
/// </summary>
public class AnalyticsManager
{
    /// <summary>
    /// Logs "Analytics: NAME v1, v2, ..." (a null value shows as "null").
    /// </summary>
    public void report(string eventName, params object[] values)
    {
        string text = "Analytics: " + eventName;
        if (values != null && values.Length > 0)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                parts[i] = values[i] == null ? "null" : values[i].ToString();
            }
            text += " " + string.Join(", ", parts);
        }
        Debug.Log(text);
    }
}
