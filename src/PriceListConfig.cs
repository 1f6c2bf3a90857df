/*
 * Holds price list entries whose per-level prices are rebuilt in the editor by
 * PriceListConfig.OnValidate. The getters clamp levels past the end of their arrays to the last
 * entry. Token requirements add up across levels. XP gain is a percentage of the XP between a
 * player level and the next, read from GameData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class PriceListSpecs : IListItem<PriceListIds>
{
    public int TokenRarity;
    public int basePrice;
    public ColorIds rarityColor;
    public SoundIds soundId;
    [Tooltip("Level locks are applied only to reward packs. Purchased packs don't have locks.")]
    public int levelLock;
    [Tooltip("List size should be at least the size of available upgrades. If lesser than, the last price will be used multiple times.")]
    public int[] modifiers;
    public int[] requiredTokens;
    public AnimationCurve minNumberOfTokensFromChest;
    public AnimationCurve maxNumberOfTokensFromChest;
    [Tooltip("XP% gain configuration")]
    public int[] xpGainPercentage;
    [Header("Read only")]
    public int[] prices;

    public int getPriceAtLevel(int level)
    {
        // An empty list gives 0. With prices [100, 200, 400], level 1 gives 200 and level 5 gives
        // 400.
        if(prices.Length == 0)
        {
            return 0;
        }
        if(level > prices.Length -1)
        {
            return prices[prices.Length - 1];
        }
        return prices[level];
    }

    public int getXpGainAtLevel(int pioneerLevel)
    {
        if(xpGainPercentage.Length < 1)
        {
            return 0;
        }
        // pioneerLevel is clamped to the table length and must be at least 1, since entry
        // pioneerLevel-1 is read. With 50% and a 200 XP gap the result is 100, and integer
        // division truncates.
        pioneerLevel = Mathf.Min(pioneerLevel, xpGainPercentage.Length);
        int required = GameData.Instance.getRequiredXpToLevel(pioneerLevel + 1) - GameData.Instance.getRequiredXpToLevel(pioneerLevel);
        return required * xpGainPercentage[pioneerLevel-1] / 100;
    }

    public int getXpGain()
    {
        return getXpGainAtLevel(GameData.Instance.getPlayerLevel());
    }

    public int getRequiredTokensAtLevel(int level)
    {
        if (requiredTokens.Length == 0)
        {
            return 0;
        }
        if (level > requiredTokens.Length - 1)
        {
            level = requiredTokens.Length - 1;
        }
        int required = 0;
        // Sums entries 0 through level. With [1, 2, 3], level 1 needs 3 tokens and level 10 needs
        // 6.
        for(int i=0; i <= level; i++)
        {
            required += requiredTokens[i];
        }
        return required;
    }
}

public class PriceListConfig : ListConfig<PriceListSpecs, PriceListIds>
{
    void OnValidate()
    {
        for (int i = 0; i < specs.Length; i++)
        {
            var spec = specs[i];
            // prices always matches modifiers in length. A basePrice of 50 with modifiers [1, 2,
            // 4] gives [50, 100, 200].
            spec.prices = new int[spec.modifiers.Length];
            for(int j=0; j<spec.prices.Length; j++)
            {
                spec.prices[j] = spec.basePrice * spec.modifiers[j];
            }
        }
    }
}
