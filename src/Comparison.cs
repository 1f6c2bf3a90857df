/*
 * Maps each comparison operator to a float predicate in a table that the static constructor builds
 * once, so Compare is a single lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Comparison
{
    private static Dictionary<EComparisonOperator, Func<float, float, bool>> comparisonFunctions;

    static Comparison()
    {
        comparisonFunctions = new Dictionary<EComparisonOperator, Func<float, float, bool>>();
        // Exact float equality, with no tolerance.
        comparisonFunctions.Add(EComparisonOperator.Equal, (a, b) => a == b);
        comparisonFunctions.Add(EComparisonOperator.Greater, (a, b) => a > b);
        comparisonFunctions.Add(EComparisonOperator.Less, (a, b) => a < b);
        comparisonFunctions.Add(EComparisonOperator.GreaterOrEqual, (a, b) => a >= b);
        comparisonFunctions.Add(EComparisonOperator.LessOrEqual, (a, b) => a <= b);
    }

    public static bool Compare(float a, float b, EComparisonOperator comparisonOperator)
    {
        // An operator with no entry in the table throws KeyNotFoundException.
        return comparisonFunctions[comparisonOperator](a, b);
    }
}
