/// <summary>
/// A component that returns to its initial state when its pooled object is reused.
/// </summary>
public interface IResetable
{
    void reset();
}
