namespace PAT815
{
    /// <summary>
    /// Konfiguracja miernika: model, do którego należą procedury (nazwa trafia do MeterMerge.MET_Name).
    /// </summary>
    internal static class xmlConfiguration
    {
        internal enum PAT8XX
        {
            PAT815,
            PAT805,
            PAT806
        }
    }
}
