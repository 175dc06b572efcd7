namespace SdkIntegration.Store
{
    // ReSharper disable once IdentifierTypo
    public delegate void StorePurchaseResult(bool success);
}
