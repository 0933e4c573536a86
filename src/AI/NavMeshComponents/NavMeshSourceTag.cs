/*
 * Declares the CollectObjects enum, whose three values are All, Volume and Children.
 */
namespace UnityEngine.AI
{
    public enum CollectObjects { All, Volume, Children }
}
