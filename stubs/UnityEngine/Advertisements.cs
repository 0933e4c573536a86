// Engine stand-in: the one Unity Ads type the game names (UnityEngine.Advertisements); no ad is ever shown.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
