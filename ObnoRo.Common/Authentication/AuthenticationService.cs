/*
 * Sends a username and password, with the shared API key, device info and user, to the server's
 * authentication/login endpoint. It returns the server's reply, or an error response with Success
 * false.
 */
using System;
using System.Threading.Tasks;

namespace ObnoRo.Common.Authentication {
    public class AuthenticationService : ServiceBase {
        public AuthenticationService(IContextInfoProvider contextInfo) : base(contextInfo) { }

        public async Task<LoginResponse> Login(string server, string username, string password) {
            var request = CreateRequest<LoginRequest>();
            request.Username = username;
            request.Password = password;
            return await PostAsync<LoginResponse>(server, "authentication/login", request);
        }
    }
}
