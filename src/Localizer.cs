/*
 * Keeps a single persistent object that loads key/value strings from a semicolon-separated
 * resource file and returns them by key. Other scripts reach it through Instance or the static
 * text helper. The setLang console command reloads the strings and then the MainMenu scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

public class Localizer : MonoBehaviour {
    private const string LOCALIZATION_NOTFOUND = "#NOTFOUND#";
    private Dictionary<string, string> localizedTexts;
    /// <summary>
    /// Holds the GameObject rather than the component; Instance looks the component up on each
    /// access. Instance returns null before the first Awake.
    /// </summary>
    private static GameObject instance = null;

    [Tooltip("If set, all strings will be replaced with ???, useful to see if some string are still hardcoded")]
    public bool replaceAll;

    /// <summary>
    /// Maps the platform language to a file name under Resources/Localization. Languages missing
    /// from this map fall back to "en".
    /// </summary>
    private Dictionary<SystemLanguage, string> supportedLocales = new Dictionary<SystemLanguage, string>{
        { SystemLanguage.English, "en" }, {SystemLanguage.French,"fr" },
        {SystemLanguage.Italian, "it" }, {SystemLanguage.German, "de" }, {SystemLanguage.Spanish, "sp"},
        {SystemLanguage.Portuguese, "pt"}, {SystemLanguage.Chinese, "zh"}, {SystemLanguage.ChineseSimplified, "zh"},
        {SystemLanguage.ChineseTraditional, "zh"}, {SystemLanguage.Korean, "ko"}, {SystemLanguage.Japanese, "ja"},
        {SystemLanguage.Turkish, "tr"}, {SystemLanguage.Russian, "rus"}, {SystemLanguage.Thai, "th"}
    };
    
    public static Localizer Instance
    {
        get
        {
            return instance != null ? instance.GetComponent<Localizer>() : null;
        }
    }

    void Awake () {
        // A second copy destroys itself, so the strings loaded first stay in use.
        if(instance != null) //That means other localizer script has been instantiated.
        {
            Destroy (this.gameObject);
        } else {
            gameObject.hideFlags = HideFlags.HideInHierarchy;
            instance = gameObject;
            DontDestroyOnLoad (gameObject);
            loadStrings(string.Empty);

            // An empty string makes loadStrings choose the file from the platform language.
            ConsoleCommandManager.RegisterConsoleCommand("setLang", setLangCmd, string.Empty);
        }
    }

    private void setLangCmd(string args)
    {
        loadStrings(args);
        // Reloading the scene is what refreshes labels, because LocalizeThis translates only in
        // Awake.
        SceneManager.LoadScene("MainMenu");
    }
    
    public static string text(string id)
    {
        return Instance.getLocalizedText(id);
    }
    
    public string getLocalizedText(string id)
    {
        if(replaceAll)
        {
            return "???";
        }
        // A missing key returns the marker joined to the key. For example, "PLAY" returns
        // "#NOTFOUND#PLAY", so untranslated text stays visible on screen.
        return localizedTexts.ContainsKey(id) ? localizedTexts[id] : LOCALIZATION_NOTFOUND+id;
    }

    public void loadStrings(string languageId)
    {
        localizedTexts = new Dictionary<string, string>();
        SystemLanguage platformLanguage = Application.systemLanguage;
        string actualLanguage = "en";
        TextAsset locFile = null;
        // The order is the requested file, then the platform-language file, then English. The
        // English resource must exist, or locFile is still null when it is read below.
        if(languageId != null && languageId != string.Empty)
        {
            locFile = Resources.Load("Localization/" + languageId) as TextAsset;
        }

        if(locFile == null)
        {
            if(supportedLocales.ContainsKey(platformLanguage))
            {
                locFile = Resources.Load("Localization/" + supportedLocales[platformLanguage]) as TextAsset;
            }
        }

        if(locFile == null)
        {
            locFile = Resources.Load("Localization/" + actualLanguage) as TextAsset;
        }

        // Skips the first line as a header. Each row splits on ';' into key and value, with only
        // the second field kept and line-break characters removed. For example, "TITLE;Hello\r"
        // stores TITLE as "Hello". Rows without a ';' are ignored, and a repeated key makes
        // Dictionary.Add throw.
        locFile.text.Split('\n')
            .Skip(1).ToList().ForEach((string row) =>
                {
                    string[] keyValueArr = row.Split(';');
                    if (keyValueArr.Length > 1)
                    {
                        keyValueArr[1] = keyValueArr[1].Replace("\r\n", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
                        localizedTexts.Add(keyValueArr[0], keyValueArr[1]);
                    }
                });
    }
}
