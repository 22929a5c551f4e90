namespace CoreKit.Config
{
    /// <summary>
    /// Privacy policy regions; None means that no policy is shown.
    /// </summary>
    public enum PrivacyPolicyKind
    {
        ChinaMainland,

        // ReSharper disable once InconsistentNaming
        None
    }
}
