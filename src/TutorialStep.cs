using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One step of a guided menu tutorial: Execute runs the step's actions in the order added; an end
/// button, once clicked, runs its action (usually the next step's Execute) a single time.
/// </summary>
public class TutorialStep
{
    private readonly List<Action> _onExecuteActions = new List<Action>();

    public void AddOnExecuteAction(Action action)
    {
        if (action != null)
        {
            _onExecuteActions.Add(action);
        }
    }

    public void Execute()
    {
        for (int i = 0; i < _onExecuteActions.Count; i++)
        {
            _onExecuteActions[i]();
        }
    }

    /// <summary>
    /// The next click on the button (after its own listeners added before) runs onEnd once; the
    /// button keeps its other listeners.
    /// </summary>
    public void SetEndButton(Button button, Action onEnd)
    {
        if (button == null)
        {
            Debug.LogWarning("TutorialStep: no end button");
            return;
        }
        // A flag rather than RemoveListener, so the listener list is not changed while the click
        // is being handed out.
        bool ended = false;
        button.onClick.AddListener(() =>
        {
            if (ended)
            {
                return;
            }
            ended = true;
            if (onEnd != null)
            {
                onEnd();
            }
        });
    }
}
