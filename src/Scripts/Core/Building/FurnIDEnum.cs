namespace Core.Building
{
    /// <summary>
    /// Мебель: имя значения = id предмета и имя префаба в Resources/Furnitures.
    /// </summary>
    public enum FurnIDEnum : byte
    {
        furniture_box_wood,
        furniture_campfire,
        furniture_sawmill
    }
}
