/*
 * Draws an on-screen chart of difficulty values for consecutive levels, with the target level
 * highlighted and a column of tuning and performance figures. DifficultyManager adds this
 * component and at once passes the values to SetDifficultyCurve. That call must come before OnGUI
 * draws, since OnGUI reads the arrays it fills. Start sizes everything against a 2048-pixel-wide
 * reference so the layout scales with screen width.
 */
using System.Linq;
using UnityEngine;

public class DifficultyDebugDisplay : MonoBehaviour
{
    /// <summary>
    /// Rebuilt by SetDifficultyCurve with one key per level; OnGUI draws from the array, not from
    /// this curve.
    /// </summary>
    public AnimationCurve DifficultyCurve;

    private float[] difficultyCurve;
    private float curveMaxValue;
    private float curveMinValue;
    private Vector2 padding;
    private Vector2 chartSize;
    private Vector2 dotSize;
    private GUIStyle textStyle;

    private int startingLevel;
    private int targetLevel;
    private float screenScale;

    private DifficultyManager difficultyManager;
    private string[] infos;

    public void Start()
    {
        // Example: a 1024-pixel-wide screen gives scale 0.5, so 10-pixel dots, 50-pixel padding
        // and 15-point text.
        screenScale = Screen.width / 2048f;
        dotSize = new Vector2(20, 20) * screenScale;
        padding = new Vector2(100, 100) * screenScale;
        chartSize = new Vector2(Screen.width, Screen.height) - padding * 2f;
        textStyle = new GUIStyle();
        textStyle.fontSize = Mathf.RoundToInt(30f * screenScale);
        textStyle.alignment = TextAnchor.MiddleCenter;
        textStyle.fontStyle = FontStyle.Bold;
    }

    public void SetDifficultyCurve(float[] difficultyCurve, int startingLevel, int targetLevel)
    {
        this.difficultyCurve = difficultyCurve;
        // LINQ Min and Max throw on an empty array, so at least one value is required.
        curveMinValue = difficultyCurve.Min();
        curveMaxValue = difficultyCurve.Max();
        this.startingLevel = startingLevel;
        this.targetLevel = targetLevel;

        DifficultyCurve = new AnimationCurve();
        // Keys sit at real level numbers: element i is placed at startingLevel + i.
        for (int i = startingLevel; i < difficultyCurve.Length + startingLevel; i++)
        {
            DifficultyCurve.AddKey(i, difficultyCurve[i - startingLevel]);
        }

        // Expects a DifficultyManager on the same GameObject; its tuning values are captured into
        // the info lines once here and are not refreshed each frame.
        difficultyManager = GetComponent<DifficultyManager>();
        float difficultyCurveValue = difficultyManager.getDifficultyCurveValue(targetLevel);
        float performanceDifficultyModifier = GameData.Instance.GetDifficultyData().GetPerformanceDifficultyModifier(targetLevel);
        var difficultyData = GameData.Instance.GetDifficultyData();
        infos = new string[] {
                                string.Format("Lambda log base: {0}", difficultyManager.LambdaLogarithmBase),
                                string.Format("Lambda smoothing: {0}", difficultyManager.LambdaSmoothingConstant),
                                string.Format("System progression smoothing: {0}", difficultyManager.SystemProgressionSmoothingConstant),
                                string.Format("Damage curve multiplier: {0}", difficultyManager.DamageCurveMultiplier),
                                string.Format("Health curve multiplier: {0}", difficultyManager.HealthCurveMultiplier),
                                string.Format("Target level: {0}", targetLevel),
                                string.Format("Difficulty curve value: {0}", difficultyCurveValue),
                                string.Format("Health multiplier value: ({0} + {1}) * {2} + 1 = {3}", difficultyCurveValue, performanceDifficultyModifier, difficultyManager.HealthCurveMultiplier, GameData.Instance.getHealthDifficultyMultiplier()),
                                string.Format("Damage multiplier value: ({0} + {1}) * {2} + 1 = {3}", difficultyCurveValue, performanceDifficultyModifier, difficultyManager.DamageCurveMultiplier, GameData.Instance.getDamageDifficultyMultiplier()),
                                string.Format("Perf. sector index {0}, avg performance {1}, attempts {2}", difficultyData.CurrentSectorIndex, difficultyData.CurrentSectorAveragePerformance, difficultyData.CurrentSectorMissionAttempts),
                                string.Format("Perf. difficulty modifier {0}", performanceDifficultyModifier)
                             };
    }

    public void OnGUI()
    {
        GUI.color = Color.gray;
        // The grey backdrop extends half the padding beyond the chart on each side.
        GUI.DrawTexture(new Rect(padding / 2f, chartSize + padding), Texture2D.whiteTexture);

        float stepX = chartSize.x / (difficultyCurve.Length - 1);
        // The curve's full min-to-max span fills the chart height; GUI y grows downward, so values
        // are subtracted from the height to put larger values higher.
        float stepY = chartSize.y / (curveMaxValue - curveMinValue);
        int curveMinRounded = Mathf.CeilToInt(curveMinValue);
        int curveMaxRounded = Mathf.FloorToInt(curveMaxValue);
        // Example: min 0.3, max 2.7 and height 1000 give stepY ≈ 416.7 and gridlines for the whole
        // values 1 and 2, at offset 1000 - 0.7 × 416.7 ≈ 708.3 for 1 and one step higher for 2.
        float valuesOffset = chartSize.y - (curveMinRounded - curveMinValue) * stepY;

        GUI.color = new Color(0.4f, 0.4f, 0.4f);
        for (int i = 0; i <= curveMaxRounded - curveMinRounded; i++)
        {
            GUI.DrawTexture(new Rect(padding + new Vector2(0, valuesOffset - stepY * i), new Vector2(chartSize.x, 5f * screenScale)), Texture2D.whiteTexture);
        }

        Vector2[] dots = new Vector2[difficultyCurve.Length];
        for (int i = 0; i < difficultyCurve.Length; i++)
        {
            // The highlight square and the level squares drawn later are centred on these points.
            dots[i] = padding + new Vector2(i * stepX, chartSize.y - (difficultyCurve[i] - curveMinValue) * stepY) - dotSize / 2f;
        }

        GUI.color = Color.red;
        // Only drawn when the target is not before the first plotted level.
        if (targetLevel - startingLevel >= 0)
        {
            GUI.DrawTexture(new Rect(dots[targetLevel - startingLevel] - dotSize * 2f, dotSize * 4f), Texture2D.whiteTexture);
        }

        GUI.color = Color.white;
        for (int i = 0; i < difficultyCurve.Length - 1; i++)
        {
            // Only rising segments get connecting squares, one per 0.02 of rise: a rise of 0.1
            // gives 5 squares at fractions 1/6 to 5/6 between the dots. Flat or falling segments
            // stay unconnected.
            if (difficultyCurve[i] < difficultyCurve[i + 1])
            {
                var count = (int)((difficultyCurve[i + 1] - difficultyCurve[i]) * 50f);
                for (int j = 0; j < count; j++)
                {
                    Vector2 p = Vector2.Lerp(dots[i], dots[i + 1], (float)(j + 1) / (count + 1));
                    GUI.DrawTexture(new Rect(p, dotSize / 2f), Texture2D.whiteTexture);
                }
            }
        }

        textStyle.alignment = TextAnchor.MiddleCenter;
        for (int i = 0; i < difficultyCurve.Length; i++)
        {
            Vector2 pos = dots[i];
            GUI.DrawTexture(new Rect(pos - dotSize, dotSize * 2f), Texture2D.whiteTexture);
            // Each dot shows its level number inside it and its value to two decimals 60 scaled
            // pixels above.
            GUI.Label(new Rect(pos - dotSize, dotSize * 2f), (startingLevel + i).ToString(), textStyle);
            GUI.Label(new Rect(pos - dotSize - new Vector2(0, 60) * screenScale, dotSize * 2f), difficultyCurve[i].ToString("0.00"), textStyle);
        }

        textStyle.alignment = TextAnchor.MiddleLeft;
        for (int i = 0; i < infos.Length; i++)
        {
            // Info lines stack from the chart's top-left corner, 40 scaled pixels apart.
            GUI.Label(new Rect(padding + new Vector2(0, i * 40) * screenScale, new Vector2(400, 20) * screenScale), infos[i], textStyle);
        }
    }
}
