/*
 * Chooses and applies a graphics quality tier from the GPU name. CalculateQualitySettings records
 * the native screen size on the first call, maps the device name to 0 (low), 1 (medium) or 2
 * (high), and applies that tier. Only the low tier changes anything: it hides the planet effects
 * object, halves the resolution and switches shader keywords. The chosen tier stays in shared
 * static state, read through GetSelectedQuality.
 */
using System;
using UnityEngine;

public static class QualityManager
{
    /// <summary>
    /// Tier reported before CalculateQualitySettings picks one: high.
    /// </summary>
    private static int selectedQuality = 2;

    /// <summary>
    /// Native size, recorded once; SetLowResolution compares against it so the halving is not
    /// repeated.
    /// </summary>
    private static int realHeightInPixels;
    private static int realWidthInPixels;
    private static int heightInPixels;
    private static int widthInPixels;

    private static bool isRealResolutionSet = false;
    /// <summary>
    /// Divisor for the low resolution, e.g. 1080 x 1920 becomes 540 x 960.
    /// </summary>
    private const int screenMultiplier = 2;

    //defines
    private const int lowQuality = 0;
    private const int medQuality = 1;
    private const int highQuality = 2;


    //public methods
    public static void CalculateQualitySettings()
    {
        // The first call must come before any resolution change so that the native size is what
        // gets recorded.
        if (!isRealResolutionSet)
        {
            CheckScreenSize();
        }
        CalculateQualityLevelAdroid();
        SetQualitySettings(selectedQuality);
    }

    

    private static void CalculateQualityLevelAdroid()
    {
        // Lowercased so the vendor checks match whatever the case.
        string s = SystemInfo.graphicsDeviceName.ToLower();

        if (s.Contains("adreno"))
        {
            string s2 = string.Empty;
            // Joins every digit in the name into one number, e.g. "adreno 530" gives 530.
            for (int i = 0; i < s.Length; i++)
            {
                if (Char.IsDigit(s[i]))
                {
                    s2 += s[i];
                }
            }

            int tierLevel = Int32.Parse(s2);
            // Adreno numbers up to 405 are low; 406 to 417, 505 and 510 are medium; anything else,
            // such as 530, is high.
            if (tierLevel <= 320 || tierLevel <= 405)
            {
                selectedQuality = 0;
            }
            else if ((tierLevel > 405 && tierLevel < 418) || tierLevel == 505 || tierLevel == 510)
            {
                selectedQuality = 1;
            }
            else
            {
                selectedQuality = 2;
            }
            Debug.Log("QUALITY SETTINGS: GPU Adreno ID:" + tierLevel); 
        }
        else if (s.Contains("mali"))
        {
            string s2 = string.Empty;

            for (int i = 0; i < s.Length; i++)
            {
                if (Char.IsDigit(s[i]))
                {
                    s2 += s[i];
                }
            }

            int tierLevel = Int32.Parse(s2);
            // 760 or 830 and above is high, the listed numbers are medium, and the rest is low.
            // All digits count, e.g. "mali-t760 mp8" yields 7608, which is high.
            if ((tierLevel == 760) || (tierLevel >= 830))
            {
                selectedQuality = 2;
            }
            else if ((tierLevel == 604) || (tierLevel == 658) || (tierLevel == 622) || (tierLevel == 624) || (tierLevel == 628) || (tierLevel == 678) || (tierLevel == 720))
            {
                selectedQuality = 1;
            }
            else
            {
                selectedQuality = 0;
            }
            Debug.Log("QUALITY SETTINGS: GPU Mali ID:" + tierLevel); 
        }
        else if (s.Contains("nvidia"))
        {
            // Nvidia names containing tegra get high; other Nvidia GPUs get medium.
            if (s.Contains("tegra"))
            {
                selectedQuality = 2;
            }
            else
            {
                selectedQuality = 1;
            }
            Debug.Log("QUALITY SETTINGS: GPU Tegra"); 
        }
        else
        {
            // Unrecognised GPUs fall back to low.
            selectedQuality = 0;
            Debug.Log("QUALITY SETTINGS: GPU NoName"); 
        }

    }

    public static void SetQualitySettings(int qualitySetting)
    {
        switch (qualitySetting)
        {
            case lowQuality:
                SetLowQuality();
                break;
            case medQuality:
                SetMidQuality();
                break;
            case highQuality:
                SetHighQuality();
                break;
            // Values outside 0 to 2 are treated as medium.
            default:
                SetMidQuality();
                break;
        }
    }

    public static int GetSelectedQuality()
    {
        return selectedQuality;
    }

    private static void CheckScreenSize()
    {
        realHeightInPixels = Screen.height;
        realWidthInPixels = Screen.width;
        isRealResolutionSet = true;
        Debug.Log("QUALITY SETTINGS: Real Screen Resolution " + realWidthInPixels + " x " + realHeightInPixels);
    }

    private static void SetLowQuality()
    {
        Debug.Log("QUALITY SETTINGS: LOW");
        TurnOffSpecialEffectsOnPlanet();
        SetLowResolution();
        DisableFancyShaders();
    }

    private static void SetMidQuality()
    {
        Debug.Log("QUALITY SETTINGS: MID");
    }

    private static void SetHighQuality()
    {
        Debug.Log("QUALITY SETTINGS: HIGH");
    }

    private static void DisableFancyShaders()
    {
        Shader.DisableKeyword("FANCY_ON");
        Shader.EnableKeyword("FANCY_OFF");
        Debug.Log("QUALITY SETTINGS: Disable Fancy Shaders DONE");
    }

    private static void TurnOffSpecialEffectsOnPlanet()
    {
        GameObject objPlanet = GameObject.FindGameObjectWithTag("Planet_FX");
        if (objPlanet != null)
        {
            objPlanet.SetActive(false);
            Debug.Log("QUALITY SETTINGS: Special Effect On Planet Turned Off");
        }
    }

    public static void SetLowResolution(bool fromConsoleCommand = false)
    {
        heightInPixels = Screen.height;
        widthInPixels = Screen.width;

        // Halves the resolution only while the screen still matches the recorded native size, so
        // repeated calls don't keep shrinking it; a console command forces the change.
        if ((realWidthInPixels == widthInPixels && realHeightInPixels == heightInPixels) || fromConsoleCommand)
        {
            // The third argument false requests windowed rather than full-screen mode.
            Screen.SetResolution(widthInPixels / screenMultiplier, heightInPixels / screenMultiplier, false);
            Debug.Log("QUALITY SETTINGS: Low Resolution " + Screen.width + " x " + Screen.height);
        }
    }

}
