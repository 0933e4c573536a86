// Stands in for the DevToDev analytics SDK (DevToDev): its receipt check always refuses, so no purchase is ever
// verified through the stand-in.
using System;

namespace DevToDev
{
    public enum ReceiptVerificationStatus
    {
        NotVerified,
        Verified,
        TestVerification
    }

    public static class AntiCheat
    {
        /// <summary>Answers NotVerified, whatever the receipt.</summary>
        public static void VerifyReceipt(string receiptJson, string signature, string publicKey, Action<ReceiptVerificationStatus> callback)
        {
            callback?.Invoke(ReceiptVerificationStatus.NotVerified);
        }
    }
}
