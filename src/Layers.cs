/// <summary>
/// Physics layer numbers, as the project's layers are set up (LayerMask.NameToLayer gives the same).
/// </summary>
public enum Layers
{
    Gun = 13,
    Controlpoint = 14,
    Proximity = 15
}
