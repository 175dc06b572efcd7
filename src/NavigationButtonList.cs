using System;

/// <summary>
/// The navigation buttons of menu T, listed so tutorials can lock and focus them one by one.
/// </summary>
[Serializable]
public abstract class NavigationButtonList<T> where T : Menu
{
    public abstract NavigationButtonEntry[] entries { get; }
}
