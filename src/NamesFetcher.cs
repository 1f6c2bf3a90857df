/*
 * Splits a text asset on '\n' and exposes the lines as a list; a null asset yields an empty list.
 * Carriage returns and a trailing empty entry are kept.
 */
using System.Collections.Generic;
using UnityEngine;

public class NamesFetcher
{
    private List<string> namesList;

    public NamesFetcher(TextAsset fileWithNames)
    {
        namesList = new List<string>();
        if (fileWithNames)
        {
            foreach (var nameSeparator in fileWithNames.text.Split('\n'))
            {
                namesList.Add(nameSeparator);
            }
        }
    }

    public List<string> getList()
    {

        // Returns the internal list itself, so changes made by callers affect later calls.
        return namesList;
    }

}
