/*
 * Keeps the objective arrows in step with the current mission. At Start and on every
 * ObjectivesStatusChanged event, arrow i is shown and aimed at the i-th objective that is active,
 * required, arrow-showing and unfinished; arrows with no matching objective are hidden.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles Objective arrows.
/// </summary>
public class ObjectiveIndicators : MonoBehaviour
{
    public List<ObjectiveArrow> ObjectiveArrows;

    // Use this for initialization
    virtual protected void Start()
    {
        MissionController.Instance.ObjectivesStatusChanged += objectivesStatusChanged;
        objectivesStatusChanged ();
    }

    virtual protected void OnDestroy ()
    {
        // MissionController may already be gone during teardown, so the unsubscribe is guarded.
        if (MissionController.Instance)
        {
            MissionController.Instance.ObjectivesStatusChanged -= objectivesStatusChanged;
        }
    }

    private void objectivesStatusChanged ()
    {
        List<Objective> activeObjectives = getActiveObjectives ();

        for (int i = 0; i < ObjectiveArrows.Count; i++)
        {
            // Example: with 2 qualifying objectives and 3 arrows, arrows 0 and 1 are shown and
            // arrow 2 is hidden; objectives beyond the arrow count get no arrow.
            bool arrowEnabled = i <= activeObjectives.Count - 1;
            ObjectiveArrows [i].gameObject.SetActive (arrowEnabled);

            if (arrowEnabled)
            {
                ObjectiveArrows [i].SetColor (activeObjectives [i].Handler.GetColor ());
                ObjectiveArrows [i].setTargetObjective (activeObjectives [i].ObjectiveGameObject.transform);
            }
        }
    } 
 
    private List<Objective> getActiveObjectives ()
    {
        List<Objective> activeObjectives = new List<Objective> ();
        List<Objective> objectives = GameData.Instance.GetCurrentMission ().Objectives;

        for (int i = 0; i < objectives.Count; i++)
        {
            if (objectives [i].Handler.IsActive ()
                && !objectives[i].IsOptional
                && objectives[i].Handler.ShowIndicatorArrow ()
                && !objectives[i].Handler.IsFinished()
               )
            {
                activeObjectives.Add (objectives [i]);
            }
        }

        return activeObjectives;
    }
}
