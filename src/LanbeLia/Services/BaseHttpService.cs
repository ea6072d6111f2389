/*
 * Builds, sends and parses JSON and multipart HTTP requests for derived service classes.
 * Subclasses configure the endpoint, app info, header names and user data through the SetUp
 * methods, then call GetWithResponse, InsertWithResponse, UpdateWithResponse, DeleteWithResponse
 * or the upload helpers with an options dictionary whose url entry is appended to the endpoint.
 * Each request passes through AddHeaders, which stamps the bearer token, API key, app and user
 * headers and any extra params, and then through GetResponseAsync with a 60-second limit. Results
 * come back as Response<T, TError>, with the body read into T or TError by status. GetApiToken
 * fills the AuthToken that AddHeaders reads, reusing the token cached in secure settings until it
 * expires.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using JsonApiSerializer;

using Xamarin.Essentials;
using Xamarin.Forms;

using LanbeLia.Models;
using LanbeLia.Helpers;

namespace LanbeLia.Services
{
    #region Public partial class
    public abstract partial class BaseHttpService{}
    #endregion
    #region Private partial class
    public partial class BaseHttpService
    {
        #region Propertis
        /// <summary>
        /// Keys under which the token, the forced-reload flag and the token expiry are kept in
        /// AppMobileSettings secure storage.
        /// </summary>
        const string ApiToken = "ApiToken";
        const string ReloadToken = "ReloadToken";
        const string TokenExpirationTime = "TokenExpirationTime";

        /// <summary>
        /// Bearer token read by AddHeaders; GetApiToken fills it from secure storage or a fresh
        /// GetToken call, and a blank value means no Authorization header is sent.
        /// </summary>
        protected string AuthToken {get;set;}

        /// <summary>
        /// User headers are added only when these are non-blank, so SetUpUserData with its default
        /// empty arguments sends neither.
        /// </summary>
        bool HasUserName =>
            !string.IsNullOrWhiteSpace(UserName);
        bool HasUserEmail =>
            !string.IsNullOrWhiteSpace(UserEmail);

        bool HasToken => !string.IsNullOrWhiteSpace(AuthToken);

        /// <summary>
        /// Header names used by AddHeaders; SetUpStrings can rename them, and setting any name
        /// other than AuthorizationString to blank drops that header, since AddHeaders checks each
        /// of those names first.
        /// </summary>
        string ApiKeyString = "api-key";
        string AuthorizationString = "Authorization";
        /// <summary>
        /// Format string for the Authorization value; {0} receives AuthToken, so token abc becomes
        /// Bearer abc with the default.
        /// </summary>
        string BearerTokenString = "Bearer {0}";

        string VersionString = "version";

        string BuildString = "build";

        string PlatformString = "plataforma";

        string UserEmailString = "usuariocorreo";

        string UserNameString = "usuarionombre";

        /// <summary>
        /// Values sent with every request; SetUpApi and SetUpAppInfo overwrite them.
        /// </summary>
        string ApiKey = "YOUR_API_KEY";
        string ApiEndPoint;
        string ApiGetTokenPath;
        string Version = "1";
        string Build = "1";
        string Platform = "ios";
        string ApiUser = "YOUR_API_USER";
        string ApiPass = "YOUR_API_PASSWORD";

        string UserName;
        string UserEmail;
        string UserPass;

        /// <summary>
        /// Extra headers added by AddHeaderRequestParam; they persist for this instance's life and
        /// are applied to every later request.
        /// </summary>
        Dictionary<string, string> _headerParams = new Dictionary<string, string>();

        /// <summary>
        /// Seconds allowed per send, used both as HttpClient.Timeout and as a cancellation timer in
        /// GetResponseAsync.
        /// </summary>
        const float _timeout = 60f;
        #endregion
        #region Methods
        /// <summary>
        /// Replaces every header name at once; an argument left out falls back to its default, so a
        /// later call resets names customised by an earlier one.
        /// </summary>
        protected void SetUpStrings(string authorizationString = "Authorization",
                                    string apiKeyString = "api-key",
                                    string bearerTokenString = "Bearer {0}",
                                    string versionString = "version",
                                    string buildString = "build",
                                    string platformString = "plataforma",
                                    string userEmailString = "usuariocorreo",
                                    string userNameString = "usuarionombre")
        {
            AuthorizationString = authorizationString;
            BearerTokenString = bearerTokenString;
            VersionString = versionString;
            BuildString = buildString;
            PlatformString = platformString;
            UserEmailString = userEmailString;
            UserNameString = userNameString;
            ApiKeyString = apiKeyString;
        }

        /// <summary>
        /// Version, build and platform go out as headers on every request; a blank value drops its
        /// header.
        /// </summary>
        protected void SetUpAppInfo(
            string version,
            string build,
            string platform)
        {
            Version = version;
            Build = build;
            Platform = platform;
        }

        /// <summary>
        /// Must run before any request, because ApiEndPoint has no default and GetUri throws while
        /// it is blank.
        /// </summary>
        protected void SetUpApi(string apiKey,
                                string apiEndPoint,
                                string apiGetToken,
                                string apiUser,
                                string apiPass)
        {
            ApiKey = apiKey;
            ApiEndPoint = apiEndPoint;
            ApiUser = apiUser;
            ApiPass = apiPass;
            ApiGetTokenPath = apiGetToken;

        }
        /// <summary>
        /// Arguments default to empty, which switches the user name and email headers off rather
        /// than keeping earlier values.
        /// </summary>
        protected void SetUpUserData(string userName = "",
                                    string userEmail = "",
                                    string userPass = "")
        {
            UserName = userName;
            UserEmail = userEmail;
            UserPass = userPass;

        }

        /// <summary>
        /// Blank keys or values are ignored; an existing key gets its value replaced only when it
        /// differs, e.g. adding (x, 1) then (x, 2) leaves x=2, while (x, 1) twice keeps one entry.
        /// </summary>
        protected void AddHeaderRequestParam(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
                return;

            if (string.IsNullOrWhiteSpace(value))
                return;

            if (_headerParams.ContainsKey(key))
            {
                if (_headerParams[key] != value)
                {
                    _headerParams.Remove(key);
                    _headerParams.Add(key, value);
                }
            }
            else
                _headerParams.Add(key, value);
        }

        #region GetMethods

        /// <summary>
        /// Sends a GET, attaching a JSON body when requestData is given: strings go as-is, other
        /// objects are serialized with nulls omitted.
        /// </summary>
        async Task<HttpResponseMessage> Get(Uri url,
                                            IDictionary<string, string> headers = null,
                                            Object requestData = null,
                                            CancellationToken cancellationToken = default)
        {
            HttpResponseMessage response = null;
            HttpMethod requestMethod = HttpMethod.Get;

            // From ExecuteRequestWithResponse requestData is a JObject, so it is re-serialized
            // here with plain Json.NET settings rather than the JSON:API ones used to build it.
            var json = requestData == null ? null : (requestData is string ? requestData.ToString() : JsonConvert.SerializeObject(requestData,

                                    new JsonSerializerSettings()
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    }));

            using (var request = new HttpRequestMessage(requestMethod, url))
            {
                if (json != null)
                {
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                // Defaults from AddHeaders go in first and caller headers after;
                // TryAddWithoutValidation on a name already present adds a value instead of
                // replacing it.
                AddHeaders(request);

                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                // Null here means the send failed with a non-timeout error inside
                // GetResponseAsync.
                response = await GetResponseAsync(request, cancellationToken);
            }

            return response;
        }
        #endregion GetMetgods
        #region UpdateMethods
        /// <summary>
        /// Same pipeline as Get, but the verb is PUT or, for UpdateHttpMethod.PATCH, a PATCH method
        /// constructed from its name.
        /// </summary>
        async Task<HttpResponseMessage> Update(
                                                Uri url,
                                                IDictionary<string, string> headers = null,
                                                Object requestData = null,
                                                UpdateHttpMethod updateHttpMethod = UpdateHttpMethod.PUT,
                                                CancellationToken cancellationToken = default)
        {
            HttpResponseMessage response = null;
            HttpMethod requestMethod = updateHttpMethod == UpdateHttpMethod.PUT ? HttpMethod.Put : new HttpMethod("PATCH");

            var json = requestData == null ? null : (requestData is string ? requestData.ToString() : JsonConvert.SerializeObject(requestData,
                                    new JsonSerializerSettings()
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    }));

            using (var request = new HttpRequestMessage(requestMethod, url))
            {
                if (json != null)
                {
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                AddHeaders(request);

                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                response = await GetResponseAsync(request, cancellationToken);
            }

            return response;
        }
        #endregion UpdateMethods
        #region DeleteMetods
        /// <summary>
        /// Same pipeline as Get with DELETE; a JSON body is still attached when requestData is
        /// non-null.
        /// </summary>
        async Task<HttpResponseMessage> Delete(
                                                Uri url,
                                                IDictionary<string, string> headers = null,
                                                Object requestData = null,
                                                CancellationToken cancellationToken = default)
        {
            HttpResponseMessage response = null;

            var requestMethod = HttpMethod.Delete;

            var json = requestData == null ? null : (requestData is string ? requestData.ToString() : JsonConvert.SerializeObject(requestData,

                                    new JsonSerializerSettings()
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    }));

            using (var request = new HttpRequestMessage(requestMethod, url))
            {
                if (json != null)
                {
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                AddHeaders(request);

                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                response = await GetResponseAsync(request, cancellationToken);
            }

            return response;
        }
        #endregion
        #region Insert
        /// <summary>
        /// POST variant of the same pipeline, used for RequestMethodType.Insert.
        /// </summary>
        async Task<HttpResponseMessage> Insert(Uri url,
                                                IDictionary<string, string> headers = null,
                                                Object requestData = null,
                                                CancellationToken cancellationToken = default)
        {
            HttpResponseMessage response = null;
            var requestMethod = HttpMethod.Post;

            var json = requestData == null ? null : (requestData is string ? requestData.ToString() : JsonConvert.SerializeObject(requestData,

                                    new JsonSerializerSettings()
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    }));

            using (var request = new HttpRequestMessage(requestMethod, url))
            {
                if (json != null)
                {
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                AddHeaders(request);

                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                response = await GetResponseAsync(request, cancellationToken);
            }

            return response;
        }
        #endregion
        #region AddFileMethods

        /// <summary>
        /// Sends a PATCH multipart form of the requestData pairs plus an optional file part; with
        /// null requestData no content at all is attached, so the file is dropped too.
        /// </summary>
        async Task<HttpResponseMessage> UpdateWithUploadFile(Uri url,
                                IDictionary<string, string> headers = null,
                                IDictionary<string, string> requestData = null,
                                string fileFullPath = null,
                                string fileParameterName = null,
                                CancellationToken cancellationToken = default)
        {
            HttpResponseMessage response = null;
            var requestMethod = new HttpMethod("PATCH");

            using (var request = new HttpRequestMessage(requestMethod, url))
            {
                // Turns off the Expect: 100-continue handshake so the form body is sent straight
                // away.
                request.Headers.ExpectContinue = false;
                if (requestData != null)
                {
                    // Boundary is built from the app package name; its suffix differs from the one
                    // InsertWithUploadFile uses.
                    MultipartFormDataContent form = new MultipartFormDataContent("---" + AppInfo.PackageName + "UpdateImage");

                    foreach (var data in requestData)
                    {
                        form.Add(new StringContent(data.Value), data.Key);
                    }

                    // A file part is added only when both path and part name are non-blank; any
                    // read error is swallowed and the form is sent without the file.
                    if (!string.IsNullOrWhiteSpace(fileFullPath) && !string.IsNullOrWhiteSpace(fileParameterName))
                    {
                        try
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileFullPath);

                            string fileName = fileInfo.Name;

                            // The whole file is loaded into memory before sending.
                            var fileContent = new ByteArrayContent(System.IO.File.ReadAllBytes(fileInfo.FullName));

                            fileContent.Headers.Add("Content-Type", "multipart/form-data");

                            form.Add(fileContent, fileParameterName, fileName);
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    request.Content = form;
                }

                AddHeaders(request);

                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                response = await GetResponseAsync(request, cancellationToken);
            }

            return response;
        }

        /// <summary>
        /// POST twin of UpdateWithUploadFile with its own boundary suffix; the same rules for
        /// requestData and the file part apply.
        /// </summary>
        async Task<HttpResponseMessage> InsertWithUploadFile(Uri url,
                                IDictionary<string, string> headers = null,
                                IDictionary<string, string> requestData = null,
                                string fileFullPath = null,
                                string fileParameterName = null,
                                CancellationToken cancellationToken = default)
        {
            HttpResponseMessage response = null;
            var requestMethod = HttpMethod.Post;

            using (var request = new HttpRequestMessage(requestMethod, url))
            {
                request.Headers.ExpectContinue = false;
                if (requestData != null)
                {
                    MultipartFormDataContent form = new MultipartFormDataContent("---" + AppInfo.PackageName + "InsertImage");

                    foreach (var data in requestData)
                    {
                        form.Add(new StringContent(data.Value), data.Key);
                    }

                    if (!string.IsNullOrWhiteSpace(fileFullPath) && !string.IsNullOrWhiteSpace(fileParameterName))
                    {
                        try
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileFullPath);

                            string fileName = fileInfo.Name;

                            var fileContent = new ByteArrayContent(System.IO.File.ReadAllBytes(fileInfo.FullName));

                            fileContent.Headers.Add("Content-Type", "multipart/form-data");

                            form.Add(fileContent, fileParameterName, fileName);
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    request.Content = form;
                }

                AddHeaders(request);

                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                response = await GetResponseAsync(request, cancellationToken);
            }

            return response;
        }

        #endregion
        #region CommonMethods
        #region  GetResponseMethods
        /// <summary>
        /// Sends through a fresh HttpClient that is disposed after the call, buffering the body
        /// first (ResponseContentRead) so the returned content stays readable.
        /// </summary>
        async Task<HttpResponseMessage> GetResponseAsync(HttpRequestMessage request, CancellationToken cancellationToken = default)
        {
            HttpResponseMessage response = null;

            try
            {
                // Linking the caller's token with a 60-second timer cancels on whichever fires
                // first.
                var timeoutToken = new CancellationTokenSource(TimeSpan.FromSeconds(_timeout)).Token;
                var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutToken);
                cancellationToken = linked.Token;

                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(_timeout);

                    response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException ex)
            {
                // Any cancellation, whether from the timer, client.Timeout or the caller's token,
                // surfaces as LanbeLia.Services.TimeoutException, which this namespace resolves
                // ahead of System.TimeoutException.
                throw new TimeoutException("Timeout");
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
            }
            catch (System.Net.WebException ex)
            {
            }
            catch (Exception ex)
            {

            }

            // Other send failures fall through with response still null, which callers treat as a
            // failed request with a default error.
            return response;
        }
        #endregion
        #region AddHeaderMethods
        /// <summary>
        /// Applies the shared defaults: the bearer Authorization header if none is present and a
        /// token exists, then API key, platform, version, build, user email and name, then every
        /// AddHeaderRequestParam entry; a header with a blank name or value is skipped.
        /// </summary>
        void AddHeaders(HttpRequestMessage request)
        {
            if (request == null)
                return;

            // In the send methods here AddHeaders runs before caller headers are copied, so this
            // check sees only headers already on the request.
            if (!request.Headers.Contains(AuthorizationString) && HasToken)
            {
                request.Headers.TryAddWithoutValidation(AuthorizationString, string.Format(BearerTokenString, AuthToken));
            }
            if (!String.IsNullOrWhiteSpace(ApiKeyString) && !String.IsNullOrWhiteSpace(ApiKey))
            {
                request.Headers.TryAddWithoutValidation(ApiKeyString, ApiKey);
            }
            if (!String.IsNullOrWhiteSpace(PlatformString) && !String.IsNullOrWhiteSpace(Platform))
            {
                request.Headers.TryAddWithoutValidation(PlatformString, Platform);
            }
            if (!String.IsNullOrWhiteSpace(VersionString) && !String.IsNullOrWhiteSpace(Version))
            {
                request.Headers.TryAddWithoutValidation(VersionString, Version);
            }
            if (!String.IsNullOrWhiteSpace(BuildString) && !String.IsNullOrWhiteSpace(Build))
            {
                request.Headers.TryAddWithoutValidation(BuildString, Build);
            }
            if (!String.IsNullOrWhiteSpace(UserEmailString) && HasUserEmail)
            {
                request.Headers.TryAddWithoutValidation(UserEmailString, UserEmail);
            }
            if (!String.IsNullOrWhiteSpace(UserNameString) && HasUserName)
            {
                request.Headers.TryAddWithoutValidation(UserNameString, UserName);
            }
            // Extra params go last, so a param whose name matches a default header adds a second
            // value to it.
            if (_headerParams.Count > 0)
            {
                foreach (var pair in _headerParams)
                    request.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
            }
        }
        #endregion
        #region UploadMethods
        /// <summary>
        /// Posts a multipart form (parameters as fields, optional file) to GetUri(options); options
        /// is also sent as headers and drives response parsing, and the result carries T on a 2xx
        /// status or TError otherwise, including when no response came back.
        /// </summary>
        protected async Task<Response<T, TError>> InsertUploadFileWithResponse<T, TError>(
                        IDictionary<string, string> parameters = null,
                        IDictionary<string, string> options = null,
                        string fileFullPath = null,
                        string fileParamaterKeyName = null)

        {
            if (parameters == null)
                parameters = new Dictionary<string, string>();

            if (options == null)
                options = new Dictionary<string, string>();

            var uri = GetUri(options);
            var response = await InsertWithUploadFile(uri, options, parameters, fileFullPath, fileParamaterKeyName);

            // response is null after a non-timeout failure; the null-conditional keeps that on the
            // error branch, where ReturnErrorResponse yields default.
            if (response?.IsSuccessStatusCode == true)
            {
                return new Response<T, TError>
                {
                    IsSuccess = true,
                    SuccessResponse = await ReturnSucessResponse<T>(response, options),
                    ErrorResponse = default
                };
            }

            return new Response<T, TError>
            {
                IsSuccess = false,
                SuccessResponse = default,
                ErrorResponse = await ReturnErrorResponse<TError>(response, options)
            };

        }

        /// <summary>
        /// PATCH counterpart of InsertUploadFileWithResponse with the same result rules.
        /// </summary>
        protected async Task<Response<T, TError>> UpdateUploadFileWithResponse<T, TError>(
                        IDictionary<string, string> parameters = null,
                        IDictionary<string, string> options = null,
                        string fileFullPath = null,
                        string fileParamaterKeyName = null)

        {

            if (parameters == null)
                parameters = new Dictionary<string, string>();

            if (options == null)
                options = new Dictionary<string, string>();

            var uri = GetUri(options);
            var response = await UpdateWithUploadFile(uri, options, parameters, fileFullPath, fileParamaterKeyName);

            if (response?.IsSuccessStatusCode == true)
            {
                return new Response<T, TError>
                {
                    IsSuccess = true,
                    SuccessResponse = await ReturnSucessResponse<T>(response, options),
                    ErrorResponse = default
                };
            }

            return new Response<T, TError>
            {
                IsSuccess = false,
                SuccessResponse = default,
                ErrorResponse = await ReturnErrorResponse<TError>(response, options)
            };
        }
        #endregion
        #region FormResquestMethods
        /// <summary>
        /// Appends options["url"] to ApiEndPoint with no separator inserted, so an endpoint ending
        /// in / plus url items yields that endpoint followed by items; the joined text must be an
        /// absolute URI and passes through string.Format, so a literal brace in it must be doubled.
        /// </summary>
        Uri GetUri(IDictionary<string, string> options)
        {
            if (string.IsNullOrWhiteSpace(ApiEndPoint))
                throw new Exception("Must be definied the api end point");

            var uri = new Uri(string.Format(ApiEndPoint + (options.ContainsKey("url") ? options["url"].ToString() : string.Empty)));

            return uri;
        }

        /// <summary>
        /// Normalizes a request body to a JObject: strings are parsed as given, other objects are
        /// first serialized with JSON:API settings; any failure, or null input, returns null and so
        /// sends no body.
        /// </summary>
        JObject GetJsonObject(object obj = null)
        {
            JObject result = null;

            if (obj != null)
            {
                string json = string.Empty;

                try
                {
                    if (obj is string)
                    {
                        json = obj as string;
                    }
                    else
                    {
                        json = JsonConvert.SerializeObject(obj, new JsonApiSerializerSettings()
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                    }

                    result = JsonConvert.DeserializeObject<JObject>(json, new JsonApiSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                }
                catch (Exception ex)
                {
                }
            }

            return result;
        }
        #endregion

        #region Responses
        /// <summary>
        /// Reads the body and deserializes it into T unless options sets ConvertJsonToObject to
        /// false (any case); a blank body, that flag or a parse failure returns default. options
        /// must not be null here.
        /// </summary>
        async Task<T> ReturnSucessResponse<T>(HttpResponseMessage response, IDictionary<string, string> options = null)
        {
            string responseText = string.Empty;

            if (response?.Content != null)
                responseText = await response?.Content?.ReadAsStringAsync();

            // A missing key means convert; any value other than false, such as no, still converts.
            var shouldConvert = options.ContainsKey("ConvertJsonToObject") ?
            options["ConvertJsonToObject"].ToLower() != "false" :
            true;

            try
            {
                if (!string.IsNullOrWhiteSpace(responseText))
                {
                    // Plain Json.NET settings are used, not JSON:API ones, so T must match the raw
                    // response shape.
                    return shouldConvert ? JsonConvert.DeserializeObject<T>(responseText, new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    }) : default;
                }
            }
            catch (Exception ex)
            {

            }
            return default;
        }

        /// <summary>
        /// Deserializes a non-blank error body into T, using JSON:API settings when options holds a
        /// useNewApi key and plain settings otherwise; a null response, blank body or failed parse
        /// gives default.
        /// </summary>
        async Task<T> ReturnErrorResponse<T>(HttpResponseMessage response, IDictionary<string, string> options = null)
        {
            T result;
            var hasError = false;
            string responseError = string.Empty;

            if (response?.Content != null)
            {
                responseError = await response?.Content?.ReadAsStringAsync();

                if (!string.IsNullOrWhiteSpace(responseError))
                    hasError = true;
            }

            // Only the key's presence counts: useNewApi=false still selects the JSON:API parser.
            var useNewApi = options?.ContainsKey("useNewApi") ?? false;

            var errorParams = options.ContainsKey("errorParams") ?
            options["errorParams"].ToLower() == "true" :
            false;

            if (hasError)
            {
                try
                {
                    if (useNewApi)
                    {
                        result = JsonConvert.DeserializeObject<T>(responseError, new JsonApiSerializerSettings()
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                        return result;
                    }
                    else
                    {
                        result = JsonConvert.DeserializeObject<T>(responseError, new JsonSerializerSettings()
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    // Fallback after the first parse throws: a plain-JSON attempt, whose failure
                    // is swallowed so the method ends at default.
                    try
                    {
                        return JsonConvert.DeserializeObject<T>(responseError, new JsonSerializerSettings()
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                    }
                    catch (Exception exi)
                    {

                    }
                }
            }

            return default;
        }
        #endregion
        #region ExecuteRequest

        /// <summary>
        /// Core of the four *WithResponse wrappers: maps the request type to a verb, builds the URI
        /// from options, sends options as extra headers and json as the body, then wraps the
        /// outcome.
        /// </summary>
        async Task<Response<T, TError>> ExecuteRequestWithResponse<T, TError>(
                        RequestMethodType requestMethodType,
                        object json = null,
                        IDictionary<string, string> options = null,
                        CancellationToken cancellationToken = default)
        {
            // Missing json and options are replaced so GetJsonObject and GetUri receive non-null
            // input.
            if (json == null)
                json = string.Empty;

            if (options == null)
                options = new Dictionary<string, string>();

            HttpResponseMessage response = null;

            switch (requestMethodType)
            {
                case RequestMethodType.Get:
                    response = await Get(GetUri(options), options, GetJsonObject(json), cancellationToken);
                    break;
                case RequestMethodType.Insert:
                    response = await Insert(GetUri(options), options, GetJsonObject(json), cancellationToken);
                    break;
                case RequestMethodType.Update:
                    // Update always uses PUT here; PATCH is reachable only through Update's
                    // parameter or the upload path.
                    response = await Update(GetUri(options), options, GetJsonObject(json), UpdateHttpMethod.PUT, cancellationToken);
                    break;
                case RequestMethodType.Delete:
                    response = await Delete(GetUri(options), options, GetJsonObject(json), cancellationToken);
                    break;
            }

            // Three outcomes: 2xx parses the body as T; 400 also parses it as T but reports
            // IsSuccess false with no ErrorResponse; anything else, including a null response,
            // parses TError.
            if (response?.IsSuccessStatusCode == true)
            {
                return new Response<T, TError>
                {
                    IsSuccess = true,
                    SuccessResponse = await ReturnSucessResponse<T>(response, options),
                    ErrorResponse = default
                };
            }
            else if (response?.StatusCode == HttpStatusCode.BadRequest)
            {
                // A 400 body is read as the success type T, so callers find its details in
                // SuccessResponse while IsSuccess is false.
                return new Response<T, TError>
                {
                    IsSuccess = false,
                    SuccessResponse = await ReturnSucessResponse<T>(response, options),
                    ErrorResponse = default
                };
            }

            return new Response<T, TError>
            {
                IsSuccess = false,
                SuccessResponse = default,
                ErrorResponse = await ReturnErrorResponse<TError>(response, options)
            };
        }

        /// <summary>
        /// Thin wrappers that pick the request type; options holds url, parsing flags and extra
        /// headers, json the body.
        /// </summary>
        protected async Task<Response<T, TError>> GetWithResponse<T, TError>(IDictionary<string, string> options = null, object json = null, CancellationToken cancellationToken = default)
        {
            return await ExecuteRequestWithResponse<T, TError>(RequestMethodType.Get, json, options, cancellationToken);
        }

        protected async Task<Response<T, TError>> InsertWithResponse<T, TError>(IDictionary<string, string> options = null, object json = null, CancellationToken cancellationToken = default)
        {
            return await ExecuteRequestWithResponse<T, TError>(RequestMethodType.Insert, json, options, cancellationToken);
        }

        protected async Task<Response<T, TError>> UpdateWithResponse<T, TError>(IDictionary<string, string> options = null, object json = null, CancellationToken cancellationToken = default)
        {
            return await ExecuteRequestWithResponse<T, TError>(RequestMethodType.Update, json, options, cancellationToken);
        }

        protected async Task<Response<T, TError>> DeleteWithResponse<T, TError>(IDictionary<string, string> options = null, object json = null, CancellationToken cancellationToken = default)
        {
            return await ExecuteRequestWithResponse<T, TError>(RequestMethodType.Delete, json, options, cancellationToken);
        }

        /// <summary>
        /// Returns the given dictionary itself, not a copy, after adding url to it; for a
        /// Dictionary, Add throws ArgumentException when url is already present.
        /// </summary>
        protected IDictionary<string, string> FormOptions(IDictionary<string, string> options = null, string url = "")
        {
            IDictionary<string, string> rOptions = null;

            if(options == null)
                rOptions = new Dictionary<string, string>();
            else
                rOptions = options;

            if (!string.IsNullOrWhiteSpace(url))
            {
                rOptions.Add("url", url);
            }

            return rOptions;
        }

        /// <summary>
        /// Token and expiry live in secure storage so they outlast this instance; GetApiToken is
        /// their reader.
        /// </summary>
        public void SetTokenValue(string token)
        {
            AppMobileSettings.SetSecureProperty(ApiToken, token);
        }
        public string GetTokenValue()
        {
            return AppMobileSettings.GetSecureProperty(ApiToken, "");
        }

        public void SetTokenExpirationTime(string tokenExpirationTime)
        {
            AppMobileSettings.SetSecureProperty(TokenExpirationTime, tokenExpirationTime);
        }

        /// <summary>
        /// Expiry is kept as round-trip ("O") text; when none is stored the current time is the
        /// fallback, so GetApiToken treats a missing expiry as expiring now.
        /// </summary>
        public string GetTokenExpirationTime()
        {
            return AppMobileSettings.GetSecureProperty(TokenExpirationTime, DateTime.Now.ToString("O"));
        }

        /// <summary>
        /// Returns the cached token, or renews it through GetToken when the reload flag is set, the
        /// token is blank, or the stored expiry won't parse or has passed; a renewed token and its
        /// expiry are written back. Errors are swallowed and the current AuthToken is returned.
        /// </summary>
        protected async Task<string> GetApiToken()
        {
            try
            {
                var shouldLoginAgain = false;

                AuthToken = GetTokenValue();

                // A set ReloadToken flag forces renewal even for a valid token; this method does
                // not clear it.
                shouldLoginAgain = AppMobileSettings.GetSecureProperty(ReloadToken) || string.IsNullOrWhiteSpace(AuthToken);

                if (!shouldLoginAgain)
                {
                    if (DateTime.TryParse(GetTokenExpirationTime(), out DateTime tokenTime)){
                        shouldLoginAgain = DateTime.Now > tokenTime;
                    }
                    else{
                        shouldLoginAgain = true;
                    }
                }

                if (shouldLoginAgain)
                {
                    var authData = await GetToken();

                    // If GetToken returns null the old AuthToken, possibly blank, stays and is
                    // returned.
                    if (authData != null)
                    {
                        AuthToken = authData.Token;
                        SetTokenValue(AuthToken);
                        var time = DateTime.Now;
                        // With GetToken's ExpirationTime of 1, a token fetched at 10:00 is stored
                        // as expiring at 11:00.
                        time = time.AddHours(authData.ExpirationTime);
                        SetTokenExpirationTime(time.ToString("O"));
                    }
                }
            }
            catch (Exception e)
            {
            }
            return AuthToken;
        }

        /// <summary>
        /// Wraps the current user's ID token from AuthFirebaseManager as an AuthenticateResponse
        /// with a one-hour lifetime and mirrors it into AppMobileSettings.IdTokenFirebase; any
        /// exception, including a null Instance making the awaited task null, is logged and null is
        /// returned.
        /// </summary>
        public async Task<AuthenticateResponse> GetToken()
        {
            try{
                var idToken = await AuthFirebaseManager.Instance?.GetCurrentUserIdToken();
                Console.WriteLine("GetCurrent id token");
                AppMobileSettings.IdTokenFirebase = idToken;
                Console.WriteLine("return id token");

                return new AuthenticateResponse{Token = idToken,ExpirationTime = 1,};
            }catch(Exception exc){
                Console.WriteLine(exc.StackTrace);
            }

            return null;
        }
        #endregion

        #endregion
        #endregion

        /// <summary>
        /// Internal request kinds: Insert maps to POST and Update to PUT in
        /// ExecuteRequestWithResponse.
        /// </summary>
        enum RequestMethodType
        {
            Get,
            Insert,
            Update,
            Delete
        }

        /// <summary>
        /// Verb choice for Update; ExecuteRequestWithResponse passes only PUT.
        /// </summary>
        enum UpdateHttpMethod
        {
            PUT,
            PATCH
        }
    }
    #endregion

    /// <summary>
    /// Resolves one shared instance through Xamarin.Forms DependencyService on first access and
    /// caches it in a static field; inside this namespace the name hides
    /// System.Net.Http.HttpClientHandler.
    /// </summary>
    public class HttpClientHandler
    {
        static HttpClientHandler _instance;
        public static HttpClientHandler Instance => _instance ?? (_instance = DependencyService.Get<HttpClientHandler>());
    }
}
