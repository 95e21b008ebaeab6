namespace ObnoRo.Common {
    /// <summary>
    /// AccountService builds these through CreateRequest rather than with new.
    /// </summary>
    public class ServiceRequest {
        public string ApiKey { get; set; }
        public string DeviceInfo { get; set; }
        public string User { get; set; }
    }
}
