namespace Effects
{
    /// <summary>
    /// Тип эффекта: имя префаба в Resources/Effects.
    /// </summary>
    public enum EffectType
    {
        AnimalHit,
        StoneHit,
        TreeHit
    }
}
