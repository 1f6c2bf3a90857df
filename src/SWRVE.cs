using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The game's front to the Swrve SDK (SwrveComponent.Instance.SDK): analytics events, the player's
/// user attributes and the remote-config user resources. Without a SwrveComponent events are
/// dropped and every resource attribute is its default.
/// </summary>
public static class SWRVE
{
    /// <summary>
    /// The payload of one event, as the strings Swrve sends.
    /// </summary>
    public class EventBuilder
    {
        private readonly Dictionary<string, string> _payload = new Dictionary<string, string>();

        /// <summary>
        /// Sets a parameter; a key added again keeps the last value.
        /// </summary>
        public EventBuilder AddParam(string key, object value)
        {
            _payload[key] = value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
            return this;
        }

        public Dictionary<string, string> Build()
        {
            return new Dictionary<string, string>(_payload);
        }
    }

    public static void SendEvent(string eventName, EventBuilder eventParams = null)
    {
        SwrveSDK sdk = getSDK();
        if (sdk != null)
        {
            sdk.NamedEvent(eventName, eventParams == null ? null : eventParams.Build());
        }
    }

    /// <summary>
    /// Sends the player's progress from GameData as user attributes.
    /// </summary>
    public static void SendUserAttributes()
    {
        SwrveSDK sdk = getSDK();
        GameData data = GameData.Instance;
        if (sdk == null || data == null)
        {
            return;
        }
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes["playerLevel"] = data.getPlayerLevel().ToString(CultureInfo.InvariantCulture);
        attributes["xp"] = data.getPlayerXp().ToString(CultureInfo.InvariantCulture);
        attributes["coins"] = data.getCoins().ToString(CultureInfo.InvariantCulture);
        attributes["crystals"] = data.getCrystals().ToString(CultureInfo.InvariantCulture);
        attributes["rankPoints"] = data.getPlayerRankPoints().ToString(CultureInfo.InvariantCulture);
        attributes["highestCompletedLevel"] = data.getHighestCompletedLevel().ToString(CultureInfo.InvariantCulture);
        attributes["missions"] = data.getTotalMissionNo().ToString(CultureInfo.InvariantCulture);
        attributes["spentCoins"] = data.getSpendCoins().ToString(CultureInfo.InvariantCulture);
        sdk.UserUpdate(attributes);
    }

    /// <summary>
    /// The attribute of a user resource converted to the default's type, or the default when the
    /// SDK, the resource or the attribute is missing or the value does not convert.
    /// </summary>
    public static T GetResourceAttribute<T>(string resource, string attribute, T defaultValue)
    {
        SwrveSDK sdk = getSDK();
        if (sdk == null || sdk.ResourceManager == null)
        {
            return defaultValue;
        }
        return sdk.ResourceManager.GetResourceAttribute(resource, attribute, defaultValue);
    }

    private static SwrveSDK getSDK()
    {
        SwrveComponent component = SwrveComponent.Instance;
        return component == null ? null : component.SDK;
    }
}
