/*
 * Store pack entries carry a private price string that Unity does not serialize. It stays null
 * until IAPConfig.setPriceString stores it at runtime.
 */
using System;
using UnityEngine;

[Serializable]
public class IAPSpecs : IListItem<IAPIds>
{
    public string storeId;
    public int coins;
    public Sprite icon;
    public Color textColor;
    public SoundIds sound;

    private string _priceString;

    public void setPriceString(string price)
    {
        _priceString = price;
    }

    public string getPriceString()
    {
        return _priceString;
    }
}

public class IAPConfig : ListConfig<IAPSpecs, IAPIds>
{
    public static void setPriceString(string name, string price)
    {
        IAPSpecs[] list = getSpecsList();
        foreach(IAPSpecs item in list)
        {
            // Matches on name, not storeId. Every match is updated, and no match changes nothing.
            if(item.name == name)
            {
                item.setPriceString(price);
            }
        }
    }
}
