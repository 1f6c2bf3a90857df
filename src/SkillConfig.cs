/*
 * Static queries over skill entries, joined with their price lists. getCheapest finds the
 * lowest-priced skill whose saved tokens cover the requirement at its current level.
 * getRandomDrops draws weighted random skills unlocked at the player's level. OnValidate gives
 * ignoreAmmoCount skills no drop weight.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillConfig : ListConfig<SkillSpecs, SkillIds> {
    public static SkillIds getCheapest(List<SavedLevel<SkillIds>> currentState, List<SavedLevel<string>> currentTokens) {
        SkillIds minSkill = SkillIds.PLAYER_SKILL_NONE;
        float minPrice = float.MaxValue;

        foreach(SkillSpecs skillSpec in getSpecsList()) {
            // A skill missing from currentState counts as level 0, and with duplicates the last
            // entry wins.
            int currentLevel = 0;
            for(int i = 0; i < currentState.Count; i++) {
                if(currentState[i].id == skillSpec.id) {
                    currentLevel = currentState[i].value;
                }
            }

            bool hasToken = false;
            for(int i = 0; !hasToken && i < currentTokens.Count; i++) {
                // Tokens are matched by skill name and must cover the cumulative requirement at
                // the current level.
                if(currentTokens[i].id == skillSpec.name &&
                    PriceListConfig.getSpecs(skillSpec.prices).getRequiredTokensAtLevel(currentLevel) <= currentTokens[i].value) {
                    hasToken = true;
                }
            }

            int price = PriceListConfig.getSpecs(skillSpec.prices).getPriceAtLevel(currentLevel);
            // Strict < keeps the earlier skill when prices are equal. If no skill qualifies,
            // PLAYER_SKILL_NONE is returned.
            if(hasToken && price < minPrice) {
                minPrice = price;
                minSkill = skillSpec.id;
            }
        }

        return minSkill;
    }

    public static SkillIds[] getRandomDrops(int count) {
        SkillIds[] ret = new SkillIds[count];

        // Calculate total weight
        List<SkillSpecs> upgradeSpecs = new List<SkillSpecs>(getSpecsList());
        float totalWeight = 0;
        // Walks backwards so RemoveAt does not shift entries not yet visited. Skills locked above
        // the player's level, by their own or their price list's levelLock, are dropped and add no weight.
        for(int i = upgradeSpecs.Count - 1; i >= 0; i--) {
            if(GameData.Instance.getPlayerLevel() >= Mathf.Max(upgradeSpecs[i].levelLock, PriceListConfig.getSpecs(upgradeSpecs[i].prices).levelLock)) {
                totalWeight += upgradeSpecs[i].dropWeight;
            }
            else {
                upgradeSpecs.RemoveAt(i);
            }
        }

        for(int i = 0; i < ret.Length; i++) {
            // Each draw is independent, so duplicates are possible. With weights [1, 3] the total
            // is 4, and a val of 2.5 passes the running sum 1 and stops at 4 on the second skill.
            // With no unlocked skills, the slot keeps the enum's default value.
            float val = totalWeight * UnityEngine.Random.value;
            float amount = 0;
            for(int j = 0; j < upgradeSpecs.Count; j++) {
                amount += upgradeSpecs[j].dropWeight;
                if(val <= amount) {
                    ret[i] = upgradeSpecs[j].id;
                    break;
                }
            }
        }

        return ret;
    }

    void OnValidate() {
        foreach(var spec in specs) {
            if(spec.ignoreAmmoCount) {
                spec.dropWeight = 0.0f;
            }
        }
    }
}
