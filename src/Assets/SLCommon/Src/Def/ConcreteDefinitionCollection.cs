using Newtonsoft.Json.Linq;

namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// Одна страница экспорта определений: имя типа и его записи в JSON.
    /// </summary>
    public class ConcreteDefinitionCollection
    {
        public string TypeName;
        public JArray Data;
    }
}
