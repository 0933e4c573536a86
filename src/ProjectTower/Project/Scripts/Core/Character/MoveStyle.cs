namespace Core.Character
{
    /// <summary>
    /// Стиль передвижения персонажа.
    /// </summary>
    public enum MoveStyle
    {
        None,
        Walk,
        Run,
        Crouch
    }
}
