using UnityEngine;

/// <summary>
/// Makes galaxy system names from syllables, drawing from GalaxyManager.Random, which the caller
/// seeds, so a system always gets the same name.
/// </summary>
[CreateAssetMenu(fileName = "NewRandomNameGenerator", menuName = "Config/RandomNameGenerator")]
public class RandomNameGenerator : ScriptableObject
{
    public string[] Syllables = { "al", "bel", "cor", "dra", "el", "fen", "gal", "hel", "ior", "kal", "lyr", "mor", "nex", "or", "pra", "quin", "ryn", "sol", "tar", "vel", "xan", "zer", "a", "i", "on", "us" };
    public int MinSyllables = 2;
    [Tooltip("Inclusive")]
    public int MaxSyllables = 3;

    public string GetRandomName()
    {
        if (Syllables == null || Syllables.Length == 0)
        {
            return string.Empty;
        }
        RandomWrapper random = GalaxyManager.Random;
        int count = random.Range(MinSyllables, Mathf.Max(MinSyllables, MaxSyllables) + 1);
        string name = string.Empty;
        for (int i = 0; i < count; i++)
        {
            name += Syllables[random.Range(0, Syllables.Length)];
        }
        return name.Length == 0 ? name : char.ToUpperInvariant(name[0]) + name.Substring(1);
    }
}
