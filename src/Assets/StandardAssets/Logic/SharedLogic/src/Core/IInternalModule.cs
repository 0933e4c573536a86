namespace SharedLogic.Core
{
    /// <summary>
    /// То, чем ядро управляет в модуле: состояние и его сериализация.
    /// </summary>
    public interface IInternalModule
    {
        void SetState(byte[] state);

        void MakeDefaultState();

        void AfterStateSetted();

        void BeforeGetState();

        byte[] GetSerializedState();
    }
}
