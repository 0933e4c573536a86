namespace Core.Audio
{
    /// <summary>
    /// Звук объекта: попадание по нему или добыча из него.
    /// </summary>
    public enum SoundType
    {
        Hited,
        Extract
    }
}
