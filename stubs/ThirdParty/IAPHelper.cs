// Stands in for the game's bridge to the platform store's billing (IAPHelper, over a native store plugin): no store is
// there, so billing answers unpaid: purchases are never allowed and no purchase is ever committed.
public class IAPHelper
{
    public static IAPHelper inst;

    /// <summary>Always false: the store never allows a purchase.</summary>
    public bool AllowIAP
    {
        get { return false; }
    }

    /// <summary>Makes the one helper; later calls keep it.</summary>
    public static void Create()
    {
        if (inst == null)
        {
            inst = new IAPHelper();
        }
    }

    /// <summary>Asks the store whether purchases are allowed: no store answers, so AllowIAP stays false.</summary>
    public void Request_IAPFlag()
    {
    }

    /// <summary>Commits a purchase to the store: there is no store, so nothing is committed.</summary>
    public void Request_CommitIAP(string productId)
    {
    }
}
