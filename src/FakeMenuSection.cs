/*
 * Shows an info panel when a section is tapped and hides it two seconds later. It also passes
 * named events to SWRVE.
 */
using System.Collections;
using UnityEngine;

public class FakeMenuSection : MonoBehaviour
{
    public MenuPanel SectionInfoPanel;

    private Coroutine delayedHideCoroutine;

    public void ShowInfoPanel()
    {
        SectionInfoPanel.Show();

        // Stopping the pending hide before starting a new one means repeated taps keep the panel
        // up until two seconds after the last tap.
        if (delayedHideCoroutine != null)
            StopCoroutine(delayedHideCoroutine);

        delayedHideCoroutine = StartCoroutine(hideInfoAfterDelay());
    }

    public void SendSWRVEEvent(string eventName)
    {
        SWRVE.SendEvent(eventName);
    }

    private IEnumerator hideInfoAfterDelay()
    {
        yield return new WaitForSeconds(2f);
        SectionInfoPanel.Hide();
    }
}
