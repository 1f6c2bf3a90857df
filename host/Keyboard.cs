using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The player's on-screen keyboard: types text into an input field and ends the edit, as the
    /// device keyboard's Done does (the field's onEndEdit gets the text).
    /// </summary>
    public static class Keyboard
    {
        /// <summary>Selects the active InputField at PATH, replaces its text and submits it.</summary>
        public static bool Type(string path, string value)
        {
            GameObject target = GameObject.Find(path);
            InputField field = target != null ? target.GetComponent<InputField>() : null;
            if (field == null || !field.interactable)
            {
                Debug.Log("type: no active input field at " + path);
                return false;
            }
            field.OnSelect(null);
            field.text = value;
            field.OnSubmit(null);
            return true;
        }
    }
}
