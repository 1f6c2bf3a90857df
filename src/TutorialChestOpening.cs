/*
 * Guides the chest lottery tutorial and sends an analytics event when it starts. After 2 seconds
 * the hand points at the continue button. Once continue is clicked, the hand points at the first
 * available card after each reveal until three chests are revealed, then at the lottery's continue
 * button.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;

public class TutorialChestOpening: MonoBehaviour
{
    
    public GameObject ContinueButton;
    public GameObject ContinueLotteryButton;
    public TokenChestLottery TokenChestLottery;

    /// <summary>
    /// Kept so step two can stop the delayed hand display if continue is clicked before the 2 s
    /// pass.
    /// </summary>
    Coroutine continueHandMovementCoroutine;

    protected virtual void Start()
    {
        TutorialStep step1_clickContinue    = new TutorialStep();
        TutorialStep step2_selectCard       = new TutorialStep();

        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);

        SWRVE.SendEvent("tutorial.chestLottery", null);
        SWRVE.SendUserAttributes();

        step1_clickContinue.AddOnExecuteAction(() =>
        {
            step1_clickContinue.SetEndButton(this.ContinueButton.GetComponent<UnityEngine.UI.Button>(), () =>
            {
                step2_selectCard.Execute();
            });

            continueHandMovementCoroutine = StartCoroutine(delayedHandShow(ContinueButton, 2f));
            TutorialManager.Instance.HighlightUIElement(this.ContinueButton);
        });
        
        step2_selectCard.AddOnExecuteAction(() =>
        {
            StopCoroutine(continueHandMovementCoroutine);
            // Points at a card right away for the first pick; ChestRevealed drives the later
            // picks.
            StartCoroutine(delayedCardChoose());

            // Turns the background fade off while cards are picked.
            TutorialManager.Instance.BackgroundFade.gameObject.SetActive(false);

            // Added once when step two runs. After each reveal, fewer than three reveals points
            // the hand at the next free card; from the third reveal on, the hand goes to the
            // continue lottery button after 0.5 s.
            TokenChestLottery.ChestRevealed += () =>
            {
                if(TokenChestLottery.GetRevealedChestsCount() < 3)
                {
                    StartCoroutine(delayedCardChoose());
                }
                else
                {
                    StartCoroutine(delayedHandShow(ContinueLotteryButton, 0.5f));
                }
            };
        });

        step1_clickContinue.Execute();
    }

    private IEnumerator delayedHandShow(GameObject target, float delay)
    {
        yield return new WaitForSeconds(delay);
        TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
        TutorialManager.Instance.SetTutorialHand(target);
    }

    private IEnumerator delayedCardChoose()
    {

        yield return new WaitForEndOfFrame();

        TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
        TutorialManager.Instance.SetTutorialHand(TokenChestLottery.GetFirstAvailableCard());
    }
}
