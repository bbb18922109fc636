namespace Assets.PeltaLor.listner
{
    /// <summary>
    /// Told the outcome of each purchase, restore or subscription check, with the store's
    /// product id.
    /// </summary>
    public interface PurchaseListner
    {
        void PurchaseResult(bool success, string productId);
    }
}
