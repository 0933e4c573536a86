/*
 * Kinds of notification; Default is 0, so an unset value means Default.
 */
namespace UI
{
    public enum NotifType
    {
        Default,
        Small,
        Big,
        QuestCompleted
    }
}
