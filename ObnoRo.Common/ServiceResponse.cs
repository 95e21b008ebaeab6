namespace ObnoRo.Common {
    /// <summary>
    /// Base of every response; carries the outcome flag and the error text.
    /// </summary>
    public class ServiceResponse {
        public bool Success { get; set; }
        public string Error { get; set; }
    }
}
