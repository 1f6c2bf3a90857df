// Stand-in helper (not Unity): formats floats for the math types' ToString as Unity's Mono runtime did.
using System.Globalization;

namespace UnityEngine
{
    internal static class MathFormat
    {
        // Invariant culture; a value that rounds to zero prints without a minus sign ("0.0", not "-0.0").
        internal static string F(float value, string format)
        {
            string s = value.ToString(format, CultureInfo.InvariantCulture);
            if (s.Length > 1 && s[0] == '-')
            {
                bool allZero = true;
                for (int i = 1; i < s.Length; i++)
                {
                    char c = s[i];
                    if (c != '0' && c != '.')
                    {
                        allZero = false;
                        break;
                    }
                }
                if (allZero)
                {
                    s = s.Substring(1);
                }
            }
            return s;
        }
    }
}
