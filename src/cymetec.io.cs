namespace cymetec.io
{
    /// <summary>
    /// The namespace that the ObjectiveKillEnemy, ObjectivePickUpItem and ObjectiveReachTarget
    /// files import; they use none of its types.
    /// </summary>
    internal static class CymetecIoNamespace
    {
    }
}
