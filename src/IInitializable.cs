/// <summary>
/// An object that is set up by an explicit Init call.
/// </summary>
public interface IInitializable
{
    void Init();
}
