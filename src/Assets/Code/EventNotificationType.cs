/// <summary>
/// Уведомления о событиях игры.
/// </summary>
public enum EventNotificationType
{
    EnergyRecovery,
    EndTravel,
    FoodChest
}
