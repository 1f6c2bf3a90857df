/// <summary>
/// An object of the galaxy map, placed by its sector, system and planet indices.
/// </summary>
public interface IGalaxyObject : IZoomable
{
    int SectorIndex { get; }
    int SystemIndex { get; }
    int PlanetIndex { get; }
    IGalaxyObject ParentGalaxyObject { get; }
}
