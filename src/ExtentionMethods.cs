namespace ExtentionMethods
{
    /// <summary>
    /// The namespace that AttackHandler and CollectibleHandler import; the extension methods they
    /// use live in the global Utils.
    /// </summary>
    internal static class ExtentionMethodsNamespace
    {
    }
}
