/// <summary>
/// An object that draws an outline while the panorama button is held.
/// </summary>
public interface IHighlightObject
{
    void SetOutline(bool state);
}
