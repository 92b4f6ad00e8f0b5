/*
 * Sends JSON requests over HTTP to the service at the configured ServiceUrl. Every public call
 * passes through CreateRequest, which resolves the relative path against ServiceUrl and adds a
 * Bearer header when a token is given. The Post, Put, Delete and Check calls report success as a
 * bool and never throw for an HTTP error status. GetAsync, GetAllAsync and PostImageAsync throw
 * for an error status. LoginAsync returns an empty LoginUser for an error status. Network failures
 * propagate from every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using EvnoTor.Routes.Mobile.DependencyServices;
using EvnoTor.Routes.Mobile.WebServiceClient.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.WebServiceClient
{
    /// <summary>
    /// JSON over HTTP to the service at the configured ServiceUrl; the token goes as a Bearer
    /// authorization.
    /// </summary>
    public class WebServiceClient : IWebServiceClient
    {
        /// <summary>
        /// Static, so all WebServiceClient instances share one HttpClient and its connections, even
        /// though the factory creates a new client for each caller.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Looked up on each request, not cached, so each request resolves against the ServiceUrl
        /// of the configuration service registered at that moment.
        /// </summary>
        private static string ServiceUrl => DependencyService.Get<IConfigurationService>().ServiceUrl;

        public async Task<LoginUser> LoginAsync(LoginUser user)
        {
            // Sent with an empty token, so the request has no Authorization header.
            var response = await SendAsync(HttpMethod.Post, "Account/Login", user, "");
            // On a failed status the caller gets a LoginUser with every field null, Token
            // included, so a missing token signals a failed sign-in.
            return response.IsSuccessStatusCode
                ? JsonConvert.DeserializeObject<LoginUser>(await response.Content.ReadAsStringAsync())
                : new LoginUser();
        }

        public async Task<bool> PostAsync(string uri, object data, string token = "") =>
            (await SendAsync(HttpMethod.Post, uri, data, token)).IsSuccessStatusCode;

        /// <summary>
        /// The element type is turned into a list type at runtime: passing ClientViewModel
        /// deserializes the body as List&lt;ClientViewModel&gt;.
        /// </summary>
        public async Task<IEnumerable> GetAllAsync(string uri, Type type, string token = "") =>
            (IEnumerable)await GetAsync(uri, typeof(List<>).MakeGenericType(type), token);

        public async Task<object> GetAsync(string uri, Type type, string token = "")
        {
            var response = await SendAsync(HttpMethod.Get, uri, null, token);
            // Throws HttpRequestException for a non-success status, unlike the bool-returning
            // calls.
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync(), type);
        }

        public async Task<bool> PutAsync(string uri, object data, string token = "") =>
            (await SendAsync(HttpMethod.Put, uri, data, token)).IsSuccessStatusCode;

        public async Task<bool> DeleteAsync(string uri, string token = "") =>
            (await SendAsync(HttpMethod.Delete, uri, null, token)).IsSuccessStatusCode;

        /// <summary>
        /// Same request as PostAsync: a POST whose status decides the result.
        /// </summary>
        public Task<bool> CheckAsync(string uri, object data, string token = "") => PostAsync(uri, data, token);

        public async Task<string> PostImageAsync(string uri, Stream image, string fileName, string token = "")
        {
            // Sends the stream as a multipart form field named "file" under the given file name;
            // the body of the reply is returned as text.
            var content = new MultipartFormDataContent { { new StreamContent(image), "file", fileName } };
            var response = await Http.SendAsync(CreateRequest(HttpMethod.Post, uri, content, token));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Returns the raw response, so the caller can read the status and the body itself.
        /// </summary>
        public Task<HttpResponseMessage> PostAndReturnMessageAsync(string uri, object data, string token = "") =>
            SendAsync(HttpMethod.Post, uri, data, token);

        private Task<HttpResponseMessage> SendAsync(HttpMethod method, string uri, object data, string token)
        {
            // A null data object sends no body at all, as GET and DELETE do here; any other object
            // is sent as UTF-8 JSON.
            var content = data == null ? null : new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            return Http.SendAsync(CreateRequest(method, uri, content, token));
        }

        private static HttpRequestMessage CreateRequest(HttpMethod method, string uri, HttpContent content, string token)
        {
            // The Uri(base, relative) rule drops the last path segment of a base without a
            // trailing slash: a base ending in /api/ gives …/api/Account/Login, while …/api gives
            // …/Account/Login.
            var request = new HttpRequestMessage(method, new Uri(new Uri(ServiceUrl), uri)) { Content = content };
            // A null or empty token sends no Authorization header, so anonymous calls simply leave
            // the token out.
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return request;
        }
    }
}
