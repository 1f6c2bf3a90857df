/// <summary>
/// An element that a HorizontalBrowser steps through (ProgressIndicatorElement).
/// </summary>
public interface IBrowsableElement
{
    string CustomTag { get; set; }

    void SetBrowsable(bool enabled);
    bool IsBrowsable();
    void SetLabel(string text);
    void Blink();
    void StopBlinking();
}
