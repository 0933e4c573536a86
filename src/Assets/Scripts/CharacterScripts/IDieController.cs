namespace Core.Character
{
    /// <summary>
    /// Смерть персонажа.
    /// </summary>
    public interface IDieController
    {
        void Die();
        void DieWithDestroy(float delaySeconds);
    }
}
