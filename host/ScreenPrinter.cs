/*
 * Gathers every loaded Text and Button with FindObjectsOfType into one string, one line each,
 * texts first and buttons after; PathOf names each object by its full hierarchy path, so objects
 * sharing a name can be told apart.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The `screen` command: each active Text with its object's path, and the active buttons.
    /// </summary>
    public static class ScreenPrinter
    {
        public static string Describe()
        {
            StringBuilder output = new StringBuilder();
            foreach (Text text in Object.FindObjectsOfType<Text>())
            {
                // Disabled texts, texts under an inactive object and empty texts are skipped, so
                // only readable text is listed.
                if (text.enabled && text.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text.text))
                {
                    output.AppendLine(PathOf(text.transform) + ": " + text.text);
                }
            }
            foreach (Button button in Object.FindObjectsOfType<Button>())
            {
                if (button.enabled && button.gameObject.activeInHierarchy)
                {
                    output.AppendLine("[button] " + PathOf(button.transform) + (button.interactable ? string.Empty : " (disabled)"));
                }
            }
            return output.ToString();
        }

        public static string PathOf(Transform transform)
        {
            string path = transform.name;
            // Prepends each ancestor up to the root, e.g. Label under Panel under Canvas gives
            // "Canvas/Panel/Label".
            for (Transform parent = transform.parent; parent != null; parent = parent.parent)
            {
                path = parent.name + "/" + path;
            }
            return path;
        }
    }
}
