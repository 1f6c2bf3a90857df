/*
 * Base for progress indicators, holding the content panel, the browser and the tracked element
 * list. Clear resets all three. OnActivateElement is an empty hook for subclasses to override.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressIndicator : MonoBehaviour
{
    [Tooltip("Reference to panel which will display progress")]
    public RectTransform ContentPanel;

    [Tooltip("Reference to horizontal browser")]
    public HorizontalBrowser Browser;



    [HideInInspector]
    public List<ProgressIndicatorElement> CurrentElements = new List<ProgressIndicatorElement>();



    protected virtual void OnActivateElement(int missionIndex, string customTag)
    {

    }

    public virtual void Clear()
    {
        Utils.RemoveChildren(ContentPanel.gameObject);
        CurrentElements.Clear();
        
        Browser.Clear();
    }
}
