/*
 * Bullet that, besides the normal hit handling, freezes the player it touches. It disables
 * movement, the attack button and the skill slots for freezeDuration seconds, and shows a freeze
 * effect with a duration display. The coroutine and effect are static, so all freezing bullets
 * share one freeze, and a new hit restarts it instead of stacking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FreezingBulletHandler : BulletHandler
{
    public GameObject FreezeEffect;

    private float freezeDuration = 2f;
    static GameObject freezeEffectGameobject;
    static DurationElement durationElement;
    static Coroutine freezingCoroutine;

    protected override void collidedWith(GameObject obj)
    {
        base.collidedWith(obj);
        if (obj.tag == "Player")
        {
            // A freeze that is already running is stopped before its restore step and restarted as
            // already frozen, which keeps the effect and refreshes the timer.
            if (freezingCoroutine != null && freezeEffectGameobject != null && durationElement != null)
            {
                // The coroutine runs on LevelController because this bullet is deactivated below,
                // which would stop a coroutine started on it.
                LevelController.Instance.StopCoroutine(freezingCoroutine);
                freezingCoroutine = LevelController.Instance.StartCoroutine(this.freezePlayer(obj, true));

            }
            else
            { 
                if (freezingCoroutine != null)
                {
                    LevelController.Instance.StopCoroutine(freezingCoroutine);
                }
                freezingCoroutine = LevelController.Instance.StartCoroutine(this.freezePlayer(obj, false));                
            }
            
            this.gameObject.SetActive(false);
        }
    }

    public void SetFreezeDuration(float duration)
    {
        this.freezeDuration = duration;
    }

    private IEnumerator freezePlayer(GameObject target, bool isAlreadyFrozen)
    {
        TapToMove controlScript = target.GetComponent<TapToMove>();
        // Needs scene objects named AttackButton and ActionButtons; each child of ActionButtons
        // that has a SkillSlot is disabled.
        Button attackButton = GameObject.Find("AttackButton").GetComponent<Button>();
        GameObject actionButtonsContainer = GameObject.Find("ActionButtons");
        List<SkillSlot> skillSlots = new List<SkillSlot>();
        for (int i = 0; i < actionButtonsContainer.transform.childCount; i++)
        {
            SkillSlot skillSlot = actionButtonsContainer.transform.GetChild(i).GetComponent<SkillSlot>();
            if (skillSlot)
            {
                skillSlots.Add(skillSlot);
            }
        }
        for (int i = 0; i < skillSlots.Count; i++)
        {
            skillSlots[i].setButtonInteractable(false);
        }
        attackButton.interactable = false;       
        controlScript.stop(true);
        controlScript.enabled = false;

        if (!isAlreadyFrozen)
        {
            freezeEffectGameobject = Instantiate(FreezeEffect, target.transform, false);

            durationElement = LevelController.Instance.RequestDurationElement();
            durationElement.assignOwner(freezeEffectGameobject);
            durationElement.SetDuration(freezeDuration);
            durationElement.StartCounting();
        }
        else
        {
            durationElement.refreshStartTimestamp();
        }

        // The wait uses the duration of the bullet that started this coroutine.
        yield return new WaitForSeconds(freezeDuration);
        // Cleared first so that a later hit starts a fresh freeze with a new effect.
        freezingCoroutine = null;

        Destroy(freezeEffectGameobject);

        freezeEffectGameobject = null;
        controlScript.enabled = true;
        attackButton.interactable = true;
        for (int i = 0; i < skillSlots.Count; i++)
        {
            skillSlots[i].setButtonInteractable(true);
        }
    }
}
