// Stand-in for the Swrve Unity SDK's SDK object, resource manager and resources (not Swrve): user resources (remote config)
// come from a local JSON file named by the SWRVE_RESOURCES_FILE environment variable (none: no resources, so the game's
// defaults apply); events and user attributes go to the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public class SwrveSDK
{
    /// <summary>The environment variable holding the path of the user resources file.</summary>
    public const string ResourcesFileSetting = "SWRVE_RESOURCES_FILE";

    private readonly SwrveResourceManager _resourceManager = new SwrveResourceManager();

    public bool Initialised { get; private set; }

    /// <summary>The user resources; its UserResources stay null until the SDK is initialised.</summary>
    public SwrveResourceManager ResourceManager
    {
        get { return _resourceManager; }
    }

    internal void Init()
    {
        if (Initialised)
        {
            return;
        }
        _resourceManager.UserResources = ReadResources(Environment.GetEnvironmentVariable(ResourcesFileSetting));
        Initialised = true;
        Debug.Log("Swrve: initialised, " + _resourceManager.UserResources.Count + " user resources");
    }

    /// <summary>Logs a named event with its payload.</summary>
    public void NamedEvent(string name, Dictionary<string, string> payload = null)
    {
        Debug.Log("Swrve event: " + name + Format(payload));
    }

    /// <summary>Logs the user attributes.</summary>
    public void UserUpdate(Dictionary<string, string> attributes)
    {
        Debug.Log("Swrve user update:" + Format(attributes));
    }

    private static string Format(Dictionary<string, string> values)
    {
        if (values == null || values.Count == 0)
        {
            return "";
        }
        return " {" + string.Join(", ", values.Select(v => v.Key + "=" + v.Value)) + "}";
    }

    // Reads {"Resource": {"attribute": value, ...}, ...} or Swrve's list form [{"uid": "Resource", "attribute": value}, ...].
    private static Dictionary<string, SwrveResource> ReadResources(string path)
    {
        Dictionary<string, SwrveResource> resources = new Dictionary<string, SwrveResource>();
        if (string.IsNullOrEmpty(path))
        {
            return resources;
        }
        try
        {
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
            {
                JsonElement root = document.RootElement;
                IEnumerable<KeyValuePair<string, JsonElement>> entries = root.ValueKind == JsonValueKind.Array
                    ? root.EnumerateArray().Select(e => new KeyValuePair<string, JsonElement>(e.GetProperty("uid").GetString(), e))
                    : root.EnumerateObject().Select(p => new KeyValuePair<string, JsonElement>(p.Name, p.Value));
                foreach (KeyValuePair<string, JsonElement> entry in entries)
                {
                    Dictionary<string, string> attributes = new Dictionary<string, string>();
                    foreach (JsonProperty attribute in entry.Value.EnumerateObject())
                    {
                        attributes[attribute.Name] = attribute.Value.ValueKind == JsonValueKind.String ? attribute.Value.GetString() : attribute.Value.GetRawText();
                    }
                    resources[entry.Key] = new SwrveResource(attributes);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Swrve: could not read the user resources from " + path + ": " + e.Message);
        }
        return resources;
    }
}

public class SwrveResourceManager
{
    /// <summary>The user resources by name; null until the SDK is initialised.</summary>
    public Dictionary<string, SwrveResource> UserResources { get; internal set; }

    private SwrveResource GetResource(string resourceId)
    {
        SwrveResource resource;
        return UserResources != null && UserResources.TryGetValue(resourceId, out resource) ? resource : null;
    }

    /// <summary>An attribute of a resource, or the default when the resource or the attribute is missing.</summary>
    public T GetResourceAttribute<T>(string resourceId, string attributeName, T defaultValue)
    {
        SwrveResource resource = GetResource(resourceId);
        return resource != null ? resource.GetAttribute(attributeName, defaultValue) : defaultValue;
    }
}

public class SwrveResource
{
    private readonly Dictionary<string, string> _attributes;

    internal SwrveResource(Dictionary<string, string> attributes)
    {
        _attributes = attributes;
    }

    /// <summary>The attribute converted to T, or the default when missing or not convertible.</summary>
    internal T GetAttribute<T>(string attributeName, T defaultValue)
    {
        string text;
        if (!_attributes.TryGetValue(attributeName, out text))
        {
            return defaultValue;
        }
        try
        {
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }
}
