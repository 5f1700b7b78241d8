namespace DorveLio
{
    /// <summary>
    /// Constants of this product.
    /// </summary>
    public static class DorveLioDefinition
    {
        /// <summary>
        /// The licence type that this product requests.
        /// </summary>
        public const string LicenceRequestType = "IxrivoClick";
    }
}
