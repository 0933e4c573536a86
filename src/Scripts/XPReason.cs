namespace Core.Stats
{
    /// <summary>
    /// За что начисляется опыт.
    /// </summary>
    public enum XPReason
    {
    }
}
