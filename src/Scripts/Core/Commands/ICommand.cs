namespace Core.Commands
{
    /// <summary>
    /// Команда, которую можно выполнить и отменить.
    /// </summary>
    public interface ICommand
    {
        void Execute();
        void Undo();
    }
}
