/*
 * Computes a level's difficulty value by blending a logarithmic learning curve with a per-system
 * progression curve. Tuning values are read through SWRVE.GetResourceAttribute in Start and again
 * on every active scene change. The result for the most recent level is cached. Two console
 * commands create or remove a DifficultyDebugDisplay, which is fed values from this same
 * calculation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DifficultyManager : MonoBehaviour
{
    public AnimationCurve SystemProgressionCurve;

    /// <summary>
    /// The cache holds only one level and starts at 0, so a first request for level 0 returns 0
    /// without computing.
    /// </summary>
    private int _cachedDifficultyLevel;
    private float _cachedDifficultyMultiplier;

    public float LambdaSmoothingConstant { get; private set; }
    public float LambdaLogarithmBase { get; private set; }
    public float SystemProgressionSmoothingConstant { get; private set; }

    public float DamageCurveMultiplier { get; private set; }
    public float HealthCurveMultiplier { get; private set; }

    public float PlayerTargetPerformanceMax { get; private set; }
    public float PlayerTargetPerformanceMin { get; private set; }
    public float GoodSectorPerformanceMultiplier { get; private set; }
    public float BadSectorPerformanceMultiplier { get; private set; }

    protected virtual void Start()
    {
        ConsoleCommandManager.RegisterConsoleCommand("diffChart", showDebugDifficultyChart, "Shows debug difficulty info chart, a = targetLevel (defaults to current level), b = number of surrounding levels (defaults to 10), call: diffchart [a] [b]");
        ConsoleCommandManager.RegisterConsoleCommand("diffChartOff", hideDebugDifficultyChart, "Hides debug difficulty info chart");

        updateVariables();
        // Start reads the values once first so they exist before any scene switch.
        SceneManager.activeSceneChanged += updateVariables;
    }

    private void updateVariables()
    {
        LambdaSmoothingConstant = SWRVE.GetResourceAttribute("DifficultyBalance", "LambdaSmoothingConstant", 20f);
        LambdaLogarithmBase = SWRVE.GetResourceAttribute("DifficultyBalance", "LambdaLogarithmBase", 1.8f);
        SystemProgressionSmoothingConstant = SWRVE.GetResourceAttribute("DifficultyBalance", "SystemProgressionSmoothingConstant", 0.5f);

        DamageCurveMultiplier = SWRVE.GetResourceAttribute("DifficultyBalance", "DamageCurveMultiplier", 1.4f);
        HealthCurveMultiplier = SWRVE.GetResourceAttribute("DifficultyBalance", "HealthCurveMultiplier", 0.3f);

        PlayerTargetPerformanceMax = SWRVE.GetResourceAttribute("DifficultyBalance", "PlayerTargetPerformanceMax", 0.6f);
        PlayerTargetPerformanceMin = SWRVE.GetResourceAttribute("DifficultyBalance", "PlayerTargetPerformanceMin", 0.2f);
        GoodSectorPerformanceMultiplier = SWRVE.GetResourceAttribute("DifficultyBalance", "GoodSectorPerformanceMultiplier", 0.25f);
        BadSectorPerformanceMultiplier = SWRVE.GetResourceAttribute("DifficultyBalance", "BadSectorPerformanceMultiplier", 0.25f);
    }

    /// <summary>
    /// Matches the activeSceneChanged signature; both scenes are ignored.
    /// </summary>
    private void updateVariables(Scene a, Scene b)
    {
        updateVariables();
    }

    private void showDebugDifficultyChart(string args)
    {
        // Arguments are split on single spaces; a missing or unparsable number leaves 0, which
        // selects the defaults below.
        string[] splittedArgs = args.Split(' ');

        int rangeToShow = 0;
        int debugLevelNumber = 0;

        if (splittedArgs.Length > 0)
        {
            int.TryParse(splittedArgs[0], out debugLevelNumber);
        }

        if (splittedArgs.Length > 1)
        {
            int.TryParse(splittedArgs[1], out rangeToShow);
        }

        if (rangeToShow == 0)
        {
            rangeToShow = 10;
        }

        if (debugLevelNumber == 0)
        {
            debugLevelNumber = GameData.Instance.getSessionLevel() + 1;
        }

        var debugComponent = gameObject.GetComponent<DifficultyDebugDisplay>();

        if (debugComponent != null)
        {
            // Any existing chart is destroyed so the new one replaces it rather than stacking.
            Object.Destroy(debugComponent);
        }
        debugComponent = gameObject.AddComponent<DifficultyDebugDisplay>();


        // The range starts up to rangeToShow levels before the target, but not below level 1, and
        // runs rangeToShow levels past it. Example: target 4 with range 10 gives levels 1 to 14
        // (length 1 + 10 + 3); target 20 gives levels 10 to 30.
        int startingLevel = Mathf.Max(debugLevelNumber - rangeToShow, 1);
        int totalArrayLength = 1 + rangeToShow + Mathf.Min(rangeToShow, debugLevelNumber - 1);
        float[] curve = new float[totalArrayLength];
        for (int i = startingLevel; i < curve.Length + startingLevel; i++)
        {
            curve[i - startingLevel] = getDifficultyCurveValue(i);
        }

        debugComponent.SetDifficultyCurve(curve, startingLevel, debugLevelNumber);
    }

    private void hideDebugDifficultyChart()
    {
        var debugComponent = gameObject.GetComponent<DifficultyDebugDisplay>();

        if (debugComponent != null)
        {
            Object.Destroy(debugComponent);
        }
    }

    public float getDifficultyCurveValue(int level)
    {
        // Any change of level overwrites the cache, so alternating between two levels recomputes
        // every time.
        if (_cachedDifficultyLevel != level)
        {
            _cachedDifficultyMultiplier = calculateDifficultyCurve(level);
            _cachedDifficultyLevel = level;
            return _cachedDifficultyMultiplier;
        }
        return _cachedDifficultyMultiplier;
    }


    //y = (log(x + λ) - log(1 + λ)) * (1 - α/2) + Q(x) * (log(x + λ) - log(1 + λ)) * α
    //λ: lambda smoothing constant, learning curve smoothing
    //α: alpha smoothing constant, system progression smoothing
    //Q(x): system progression curve function
    private float calculateDifficultyCurve(float level)
    {
        float lambdaFunctionValue = getLambdaFunctionValue(level);
        float systemProgressionCurveValue = getSystemProgressionCurveValue(level);

        // With α as SystemProgressionSmoothingConstant, this equals L × (1 + α × (Q − 0.5)), so Q
        // = 0.5 leaves L unchanged. Example with α = 0.5: Q = 1 gives 1.25 L and Q = 0 gives 0.75
        // L.
        float withoutSystemProgressionCurve = lambdaFunctionValue * (1f - SystemProgressionSmoothingConstant / 2f);
        float withSystemProgressionCurve = systemProgressionCurveValue * lambdaFunctionValue * SystemProgressionSmoothingConstant;
        return withoutSystemProgressionCurve + withSystemProgressionCurve;
    }

    private float getSystemProgressionCurveValue(float level)
    {
        var galaxyConfig = GameData.Instance.GalaxyConfigPrefab;
        // Levels are 1-based here and shifted to 0-based mission indexes for the galaxy config.
        var levelCountInSystem = galaxyConfig.GetLevelCountInSystemOfLevel((int)(level) - 1);
        var absoluteIndexOfMission = galaxyConfig.GetMissionIndexRelativeToSystem((int)(level) - 1);
        // Runs from 0 at the system's first mission to 1 at its last; the third mission of a
        // five-level system gives 2 / 4 = 0.5.
        var missionPosition = (1f / (levelCountInSystem - 1)) * absoluteIndexOfMission;
        return SystemProgressionCurve.Evaluate(missionPosition);
    }

    private float getLambdaFunctionValue(float level)
    {
        // Subtracting log(1 + λ) makes level 1 evaluate to 0. Example with λ = 20 and base 1.8:
        // level 2 gives log(22/21) / log(1.8) ≈ 0.079.
        return Mathf.Log(level + LambdaSmoothingConstant, LambdaLogarithmBase) - Mathf.Log(1 + LambdaSmoothingConstant, LambdaLogarithmBase);
    }
}
