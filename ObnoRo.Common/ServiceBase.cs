/*
 * Shared plumbing for the HTTP services. CreateRequest stamps every request with the API key,
 * device info and user. PostAsync sends the request as JSON inside a form field and deserializes
 * the reply into the requested type. Failures are not thrown: each comes back as a response with
 * Success false and Error set, so callers must check Success. EnsureEmptyCollection lets callers
 * replace null lists after a call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net;

namespace ObnoRo.Common {
    public abstract class ServiceBase {
        /// <summary>
        /// Source of the per-request credentials, assigned only in the constructor.
        /// </summary>
        IContextInfoProvider contextInfoProvider;

        public ServiceBase(IContextInfoProvider contextInfoProvider) {
            this.contextInfoProvider = contextInfoProvider;
        }

        protected async Task<TServiceResponse> PostAsync<TServiceResponse>(string server, string requestUri, ServiceRequest request) where TServiceResponse : ServiceResponse {
            try {
                // A new client is made and disposed for each call, so no settings carry over
                // between requests.
                using var client = new HttpClient();
                // When OBNORO_SERVICE_URL is set, it replaces the default template. In both cases
                // {0} takes the server name. The trailing slash keeps relative paths such as
                // accounts/list appended after api/ rather than replacing its last segment. A
                // malformed result throws and falls to the general catch.
                client.BaseAddress = new Uri(string.Format(Environment.GetEnvironmentVariable("OBNORO_SERVICE_URL") ?? "https://{0}.servicehost.example/api/", server));

                // A null request is sent as an empty r value.
                string requestJson = request != null ? JsonConvert.SerializeObject(request) : string.Empty;               
                // The JSON travels as a single form field named r, not as a JSON body.
                var content = new FormUrlEncodedContent(new[] {
    		        new KeyValuePair<string, string>("r", requestJson)
    	        });                
                
                using var response = await client.PostAsync(requestUri, content);

                // The body is read whatever the HTTP status code is.
                string responseJson = await response.Content.ReadAsStringAsync();
                
                var serializerSettings = new JsonSerializerSettings();
                // Dates in the reply are converted to local time.
                serializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Local;

                // Text that isn't valid JSON throws here and becomes an error response through the
                // general catch.
                return JsonConvert.DeserializeObject<TServiceResponse>(responseJson, serializerSettings);
            } catch (WebException ex) {
				// A DNS lookup failure gets a fixed message. Every other status passes on the
				// exception's own message.
				if (ex.Status == WebExceptionStatus.NameResolutionFailure){
                	return CreateErrorResponse<TServiceResponse>("The server does not exist. Please contact your supplier for the correct server name.");
				}            
                return CreateErrorResponse<TServiceResponse>(ex.Message);
            } catch (HttpRequestException ex) when (ex.HttpRequestError == HttpRequestError.NameResolutionError) {
                return CreateErrorResponse<TServiceResponse>("The server does not exist. Please contact your supplier for the correct server name.");
            } catch (Exception ex) {
                return CreateErrorResponse<TServiceResponse>(ex.Message);
            }
        }

        /// <summary>
        /// Uses Activator, so T needs a public parameterless constructor. Its other properties keep
        /// the defaults that constructor gives them.
        /// </summary>
        private T CreateErrorResponse<T>(string errorMessage) where T : ServiceResponse {
            var response = Activator.CreateInstance<T>();
            response.Success = false;
            response.Error = errorMessage;
            return response;
        }

        /// <summary>
        /// Request-specific properties are left for the caller to fill. The provider is queried on
        /// every call, so a changed key or user applies to the next request.
        /// </summary>
        protected TServiceRequest CreateRequest<TServiceRequest>() where TServiceRequest : ServiceRequest, new() {
            var request = new TServiceRequest();
            request.ApiKey = contextInfoProvider.GetApiKey();
            request.DeviceInfo = contextInfoProvider.GetDeviceInfo();
            request.User = contextInfoProvider.GetUser();
            return request;
        }

        /// <summary>
        /// Returns the same instance when it isn't null.
        /// </summary>
        protected IEnumerable<T> EnsureEmptyCollection<T>(IEnumerable<T> collection) {
            return collection ?? Enumerable.Empty<T>();
        }
    }
}
