using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace IslandGeneration
{
    /// <summary>
    /// Объект острова, состояние которого восстанавливается из сохранения.
    /// </summary>
    public interface IIslandObject
    {
        void SetState(int index, int sphere, string id, string dropId, IslandObject state);
    }
}
