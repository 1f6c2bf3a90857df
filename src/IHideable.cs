/// <summary>
/// A galaxy map object that can be hidden.
/// </summary>
public interface IHideable
{
    void SetHidden(bool hide);
}
