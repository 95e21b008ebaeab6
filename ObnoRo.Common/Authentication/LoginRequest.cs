/*
 * Body of the authentication/login call, sent with the shared fields.
 */
namespace ObnoRo.Common.Authentication {
    public class LoginRequest : ServiceRequest {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
