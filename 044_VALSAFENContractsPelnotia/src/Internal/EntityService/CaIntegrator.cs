namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    /// <summary>
    /// all variables required to make an integrator request to CA
    /// </summary>
    public class CaIntegrator
    {
        /// <summary>
        /// ID of the integrator
        /// </summary>
        public int CloudAllyIntegratorID { get; set; }
        /// <summary>
        /// Credentials and trial length used for integrator requests; holds secrets in plain
        /// strings.
        /// </summary>
        public int EntityID { get; set; }
        public string PartnerID { get; set; }
        public string PartnerPassword { get; set; }
        public string PartnerEmail { get; set; }
        public int TrialDays { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }
}
