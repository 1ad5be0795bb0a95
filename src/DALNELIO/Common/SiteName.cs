namespace DALNELIO.Common
{
    /// <summary>
    /// The site that a library accessor is made for.
    /// </summary>
    public enum SiteName
    {
        UpdateUserID
    }
}
