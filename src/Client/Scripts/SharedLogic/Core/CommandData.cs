using MessagePack;

namespace SharedLogic.Core
{
    //контейнер исполняемой команды
    [MessagePackObject]
    public struct CommandData
    {
        /// <summary>
        /// Игрок, который отправил данную команду
        /// </summary>
        [Key(0)]
        public long PlayerId;
        /// <summary>
        /// Идентификатор команды
        /// </summary>
        [Key(1)]
        public ushort CommandId;
        /// <summary>
        /// Номер команды
        /// </summary>
        [Key(2)]
        public long CommandNumber;
        /// <summary>
        /// Входящие параметры для данной команды (сериализованные)
        /// </summary>
        [Key(3)]
        public byte[] Params;
    }
}
