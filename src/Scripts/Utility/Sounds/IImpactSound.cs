namespace Core.Audio
{
    /// <summary>
    /// Объект, звучащий при ударе.
    /// </summary>
    public interface IImpactSound
    {
        void PlaySingle(SoundType type);
    }
}
