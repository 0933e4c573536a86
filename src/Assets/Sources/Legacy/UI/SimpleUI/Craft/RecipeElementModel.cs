using ConcreteSharedLogic.src.Items;

namespace SimpleUI.Craft
{
    /// <summary>
    /// Один ингредиент рецепта: предмет, сколько нужно и сколько есть у игрока.
    /// </summary>
    public class RecipeElementModel
    {
        public GameItem Item { get; set; }
        public int NeededCount { get; set; }
        public int OwnedCount { get; set; }
    }
}
