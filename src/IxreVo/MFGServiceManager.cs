using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// Talks to the back-office server: every call posts a ServiceParameters collection (plus the
    /// session's data source, user and token) as one JSON object to {server}/api/mobile and reads
    /// one JSON object back. A failed call answers "HasError": true with an "ErrorMessage"; a
    /// successful one carries its value under "result".
    /// </summary>
    public class MFGServiceManager
    {
        public const string Endpoint = "/api/mobile";
        public const MobileMfgAPIVersions LatestAPIVersion = MobileMfgAPIVersions.V1;

        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly JsonSerializerSettings readSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        protected MFGSMData data = new MFGSMData();

        /// <summary>
        /// The API version both sides speak: the newest this app knows until a version check
        /// settles it.
        /// </summary>
        public MobileMfgAPIVersions APIVersion { get; private set; } = LatestAPIVersion;

        public void SetServiceManagerData(MFGSMData data)
        {
            this.data = data;
        }

        public static string GetVersionCheckError(MobileMfgVersionResult result)
        {
            switch (result)
            {
                case MobileMfgVersionResult.CertificateError:
                    return Languages.ProblemWithCertificate;
                case MobileMfgVersionResult.Fail:
                    return string.Format("{0} ({1}, {2}-{3})", Languages.ErrorContactingServer,
                        GetProperty("CurrentAPI"), GetProperty("ShopAPIMin"), GetProperty("ShopAPIMax"));
                default:
                    return Languages.ErrorContactingServer;
            }
        }

        /// <summary>
        /// Asks the server for the API versions it supports and picks the newest one both sides
        /// know. An untrusted certificate gives CertificateError, any other failure Error.
        /// </summary>
        public async Task<MobileMfgVersionResult> VersionCheck()
        {
            try
            {
                JObject range = Result<JObject>(await Post("Mobile", "VersionCheck"));
                int min = (int)range["MinAPI"];
                int max = (int)range["MaxAPI"];
                SetProperty("ShopAPIMin", min.ToString());
                SetProperty("ShopAPIMax", max.ToString());
                SetProperty("ShopBuild", (string)range["Build"]);
                if ((int)LatestAPIVersion < min || max < (int)MobileMfgAPIVersions.V0)
                {
                    return MobileMfgVersionResult.Fail;
                }
                APIVersion = (MobileMfgAPIVersions)Math.Min((int)LatestAPIVersion, max);
                SetProperty("CurrentAPI", "API: " + (int)APIVersion);
                return MobileMfgVersionResult.Ok;
            }
            catch (Exception e)
            {
                for (Exception inner = e; inner != null; inner = inner.InnerException)
                {
                    if (inner is AuthenticationException)
                    {
                        return MobileMfgVersionResult.CertificateError;
                    }
                }
                return MobileMfgVersionResult.Error;
            }
        }

        public async Task<Dictionary<string, string>> GetLoginDataSources()
        {
            return Result<Dictionary<string, string>>(await Post("Mobile", "GetLoginDataSources"));
        }

        public async Task<Stream> DownloadEulaPDF()
        {
            byte[] pdf = Result<byte[]>(await Post("Mobile", "DownloadEula"));
            return pdf == null ? null : new MemoryStream(pdf);
        }

        /// <summary>
        /// Answers "result" (the session token) and "companyList", or "PromptMessage" when the
        /// user already has a session, or "ErrorMessage".
        /// </summary>
        public Task<Dictionary<string, object>> Login()
        {
            return Login(false);
        }

        /// <summary>
        /// Logs in even when the user has a session elsewhere, which ends that session.
        /// </summary>
        public Task<Dictionary<string, object>> ForceLogin()
        {
            return Login(true);
        }

        async Task<Dictionary<string, object>> Login(bool force)
        {
            JObject response = await Post("Login", "Login", new Dictionary<string, object>
            {
                { "Password", data.Password },
                { "Terminal", (data as MfgAdjustmentServiceManagerData)?.Terminal },
                { "ForceLogin", force }
            });
            KeepSessionToken(response);
            return response.ToObject<Dictionary<string, object>>();
        }

        public async Task<Dictionary<string, string>> LoginToCompany(string companyCode)
        {
            JObject response = await Post("Login", "LoginToCompany", new Dictionary<string, object> { { "CompanyCode", companyCode } });
            KeepSessionToken(response);
            return response.Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.Null ? null : p.Value.ToString());
        }

        /// <summary>
        /// Ends the session on the server, if there is one; a server that cannot be reached is
        /// left as it is (its session expires).
        /// </summary>
        public async Task Logout()
        {
            if (string.IsNullOrEmpty(data?.SessionToken) || string.IsNullOrWhiteSpace(data.Server))
            {
                return;
            }
            try
            {
                await Post("Login", "Logout");
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Logout: " + e.Message);
            }
            data.SessionToken = null;
        }

        /// <summary>
        /// The heartbeat: keeps the session alive. A failure is left to the next call to report.
        /// </summary>
        public async Task TimeoutRefresh()
        {
            if (string.IsNullOrEmpty(data?.SessionToken))
            {
                return;
            }
            try
            {
                Result<string>(await Post("Login", "Heartbeat"));
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Heartbeat: " + e.Message);
            }
        }

        protected async Task<JObject> Post(string controller, string function, IDictionary<string, object> values = null)
        {
            if (data == null || string.IsNullOrWhiteSpace(data.Server))
            {
                throw new InvalidOperationException("No server address is set.");
            }
            ServiceParameters parameters = new ServiceParameters(controller, function);
            if (values != null)
            {
                foreach (KeyValuePair<string, object> value in values)
                {
                    parameters.Add(value.Key, value.Value);
                }
            }
            parameters.Add("DataSource", data.Database);
            parameters.Add("UserName", data.UserName);
            parameters.Add("SessionToken", data.SessionToken);
            string body = JsonConvert.SerializeObject(parameters.ParameterCollection);
            using (StringContent content = new StringContent(body, Encoding.UTF8, "application/json"))
            using (HttpResponseMessage response = await client.PostAsync(data.Server.Trim().TrimEnd('/') + Endpoint, content))
            {
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<JObject>(await response.Content.ReadAsStringAsync(), readSettings);
            }
        }

        /// <summary>
        /// The "result" of a response, or an exception with its ErrorMessage.
        /// </summary>
        protected static T Result<T>(JObject response)
        {
            string error = (string)response["ErrorMessage"];
            if (!string.IsNullOrEmpty(error))
            {
                throw new Exception(error);
            }
            JToken result = response["result"];
            return result == null || result.Type == JTokenType.Null ? default(T) : result.ToObject<T>();
        }

        void KeepSessionToken(JObject response)
        {
            string token = (string)response["result"];
            if (!string.IsNullOrEmpty(token))
            {
                data.SessionToken = token;
            }
        }

        static string GetProperty(string key)
        {
            object value = null;
            Application.Current?.Properties.TryGetValue(key, out value);
            return value as string;
        }

        static void SetProperty(string key, string value)
        {
            if (Application.Current != null)
            {
                Application.Current.Properties[key] = value;
            }
        }
    }
}
