namespace Core.Building
{
    /// <summary>
    /// Тип якоря, на который ставится мебель (задаётся в инспекторе).
    /// </summary>
    public enum FurnAnchorType : byte
    {
    }
}
