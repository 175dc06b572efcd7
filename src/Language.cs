/// <summary>
/// Supported UI languages; Empty is value 0, the value of an unset field.
/// </summary>
public enum Language
{
    Empty,
    Portuguese,
    English
}
