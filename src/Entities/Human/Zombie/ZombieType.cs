    /// <summary>
    /// Enumerates three zombie variants, numbered 0 to 2 in declaration order.
    /// </summary>
    public enum ZombieType
    {
        A,
        B,
        C,
    }
