namespace Assets.PeltaLor.support
{
    /// <summary>
    /// What the shop is buying: a gold pack, a prop, or the sale bundle.
    /// </summary>
    public enum PURCHASE_TYPE
    {
        Gold,
        Prop,
        Bundle,
    }
}
