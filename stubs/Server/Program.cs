// Stand-in for the back-office server that the app talks to (the manufacturing system's mobile API).
// One HTTPS endpoint, POST /api/mobile: the body is a JSON object of text values, "Controller" and
// "Function" plain, every other value JSON text (the app's ServiceParameters). The answer is a JSON
// object: "HasError" with "ErrorMessage" on failure, the value under "result" on success. Part
// images are also served as GET /api/mobile/image/{Part_Number_ID}. State comes from data.json and is
// kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Program
    {
        /// <summary>
        /// Settings (command line "--Port 5443", or environment FENDAVIK_SERVER_PORT): Port,
        /// Cert and Key (PEM files, see cert.sh), Data (default: data.json beside the program),
        /// SessionTimeout (seconds without a call before a session expires, default 180).
        /// </summary>
        public static async Task Main(string[] args)
        {
            IConfiguration config = new ConfigurationBuilder()
                .AddEnvironmentVariables("FENDAVIK_SERVER_")
                .AddCommandLine(args)
                .Build();
            string cert = config["Cert"], key = config["Key"];
            if (string.IsNullOrEmpty(cert) || string.IsNullOrEmpty(key))
            {
                Console.Error.WriteLine("Usage: Server --Cert CERT.pem --Key KEY.pem [--Port 5443] [--Data data.json] [--SessionTimeout 180] (run cert.sh first)");
                Environment.Exit(2);
            }
            WebApplication app = Start(int.Parse(config["Port"] ?? "5443"), cert, key, config["Data"],
                int.Parse(config["SessionTimeout"] ?? "180"));
            Console.WriteLine("Listening on " + string.Join(", ", app.Urls));
            await app.WaitForShutdownAsync();
        }

        /// <summary>
        /// Starts the server on 127.0.0.1:port (0 picks a free port; app.Urls tells which) and
        /// returns it running; StopAsync or DisposeAsync ends it.
        /// </summary>
        public static WebApplication Start(int port, string certPemFile, string keyPemFile, string dataFile = null, int sessionTimeoutSeconds = 180)
        {
            X509Certificate2 certificate = X509Certificate2.CreateFromPemFile(certPemFile, keyPemFile);
            BackOffice backOffice = new BackOffice(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json"),
                TimeSpan.FromSeconds(sessionTimeoutSeconds));

            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, o => o.UseHttps(certificate)));
            WebApplication app = builder.Build();
            app.MapPost("/api/mobile", async (HttpContext context) =>
            {
                string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
                JObject answer;
                try
                {
                    answer = backOffice.Handle(JsonConvert.DeserializeObject<Dictionary<string, string>>(body));
                }
                catch (Exception e)
                {
                    answer = new JObject { ["HasError"] = true, ["ErrorMessage"] = "Bad request: " + e.Message };
                }
                return Results.Text(answer.ToString(Formatting.None), "application/json");
            });
            app.MapGet("/api/mobile/image/{id}", (string id) =>
            {
                byte[] image = backOffice.Image(id);
                return image == null ? Results.NotFound() : Results.Bytes(image, "image/png");
            });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }
    }

    class Session
    {
        public string Token, UserName, DataSource, Terminal, Company, AreaGUID;
        public DateTime LastSeen;
        public JObject CurrentRow;
        public Dictionary<int, JObject> Pending = new Dictionary<int, JObject>();
    }

    /// <summary>
    /// The server's state and the answer to each call.
    /// </summary>
    class BackOffice
    {
        const int ZeroQuantityPrompt = 1, Yes = 1, No = 2;
        static readonly JsonSerializerSettings readSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        readonly JObject data;
        readonly List<JObject> inventory;
        readonly byte[] licence;
        readonly TimeSpan sessionTimeout;
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        public BackOffice(string dataFile, TimeSpan sessionTimeout)
        {
            data = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(dataFile), readSettings);
            licence = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), (string)data["LicencePdf"]));
            this.sessionTimeout = sessionTimeout;
            inventory = data["Inventory"].Cast<JObject>().ToList();
            for (int i = 0; i < inventory.Count; i++)
            {
                inventory[i]["ServerRowIndex"] = i;
                inventory[i]["HasImage"] = Image((string)inventory[i]["Part_Number_ID"]) != null;
            }
        }

        public byte[] Image(string partId)
        {
            JToken image = data["Images"][partId ?? ""];
            return image == null ? null : Convert.FromBase64String((string)image);
        }

        public JObject Handle(Dictionary<string, string> request)
        {
            JObject p = new JObject();
            foreach (KeyValuePair<string, string> value in request.Where(x => x.Key != "Controller" && x.Key != "Function"))
            {
                p[value.Key] = JsonConvert.DeserializeObject<JToken>(value.Value, readSettings) ?? JValue.CreateNull();
            }
            lock (sessions)
            {
                foreach (Session expired in sessions.Values.Where(s => DateTime.UtcNow - s.LastSeen > sessionTimeout).ToList())
                {
                    sessions.Remove(expired.Token);
                }
                string function = request["Controller"] + "." + request["Function"];
                switch (function)
                {
                    case "Mobile.VersionCheck":
                        return Ok(new JObject { ["MinAPI"] = data["MinAPI"], ["MaxAPI"] = data["MaxAPI"], ["Build"] = data["Build"] });
                    case "Mobile.GetLoginDataSources":
                        return Ok(data["DataSources"]);
                    case "Mobile.DownloadEula":
                        return Ok(licence);
                    case "Login.Login":
                        return Login(p);
                    case "Login.Logout":
                        sessions.Remove((string)p["SessionToken"] ?? "");
                        return Ok("OK");
                }
                Session session = FindSession(p);
                if (session == null)
                {
                    return Error("Your session has ended. Please log in again.");
                }
                session.LastSeen = DateTime.UtcNow;
                if (function == "Login.Heartbeat")
                {
                    return Ok("OK");
                }
                if (function == "Login.LoginToCompany")
                {
                    return LoginToCompany(session, (string)p["CompanyCode"]);
                }
                if (session.Company == null)
                {
                    return Error("No company is selected.");
                }
                if (function == "InventoryAdjustment.InitializeArea")
                {
                    session.AreaGUID = Guid.NewGuid().ToString();
                    session.Pending.Clear();
                    JObject answer = Ok(DefaultWarehouse(session));
                    answer["MainAreaGUID"] = session.AreaGUID;
                    return answer;
                }
                if (session.AreaGUID == null || (string)p["MainAreaGUID"] != session.AreaGUID)
                {
                    return Error("The inventory adjustment area is not open.");
                }
                return request["Controller"] == "InventoryAdjustment" ? Inventory(session, request["Function"], p) : Error("Unknown function: " + function);
            }
        }

        JObject Login(JObject p)
        {
            string dataSource = (string)p["DataSource"];
            if (data["DataSources"][dataSource ?? ""] == null)
            {
                return Error("Unknown data source: " + dataSource);
            }
            JObject user = User((string)p["UserName"]);
            if (user == null || (string)user["Password"] != (string)p["Password"])
            {
                return Error("Invalid user name or password.");
            }
            string userName = (string)user["UserName"];
            List<Session> live = sessions.Values.Where(s => s.UserName == userName && s.DataSource == dataSource).ToList();
            if (live.Count > 0 && (bool?)p["ForceLogin"] != true)
            {
                return new JObject
                {
                    ["HasError"] = false,
                    ["PromptMessage"] = string.Format("User {0} is already logged in{1}. Log in here and end that session?", userName,
                        string.IsNullOrEmpty(live[0].Terminal) ? "" : " on terminal " + live[0].Terminal)
                };
            }
            live.ForEach(s => sessions.Remove(s.Token));
            Session session = new Session
            {
                Token = Guid.NewGuid().ToString("N"),
                UserName = userName,
                DataSource = dataSource,
                Terminal = (string)p["Terminal"],
                LastSeen = DateTime.UtcNow
            };
            sessions[session.Token] = session;
            JArray companies = new JArray();
            foreach (string code in user["Companies"].Values<string>())
            {
                JObject company = Company(code);
                companies.Add(new JObject
                {
                    ["Code"] = code,
                    ["Name"] = company["Name"],
                    ["IsAvailable"] = company["IsAvailable"],
                    ["IsDefault"] = code == (string)user["DefaultCompany"]
                });
            }
            JObject answer = Ok(session.Token);
            answer["companyList"] = companies;
            return answer;
        }

        JObject LoginToCompany(Session session, string code)
        {
            if (!User(session.UserName)["Companies"].Values<string>().Contains(code))
            {
                return Error("No access to company " + code + ".");
            }
            if (!(bool)Company(code)["IsAvailable"])
            {
                return Error("Company " + code + " is not available.");
            }
            session.Company = code;
            session.AreaGUID = null;
            return Ok(session.Token);
        }

        JObject Inventory(Session session, string function, JObject p)
        {
            switch (function)
            {
                case "GetPrivileges":
                    return Ok(User(session.UserName)["CanAdjustInventory"]);
                case "Search":
                    return Search(session, (string)p["WarehouseCode"], (JObject)p["Filters"]);
                case "GetSingleBin":
                    session.CurrentRow = Rows(session).FirstOrDefault(r => Same(r["Tag_Number"], p["Tag_Number"])
                        && (string.IsNullOrEmpty((string)p["Part_Number_ID"]) || Same(r["Part_Number_ID"], p["Part_Number_ID"])));
                    return Ok(session.CurrentRow);
                case "GetEnums":
                    return Ok(new JObject { ["Material_Location_Code"] = 1, ["Warehouse_Code"] = 2 });
                case "GetDropdownData":
                    return Dropdown(session, (string)p["ComboType"]);
                case "DownloadRepositoryFile":
                    return Ok(Image((string)p["RepositoryID"]));
                case "Validate":
                case "Process":
                    return Adjust(session, function == "Process", p);
                case "Unload":
                    session.Pending.Clear();
                    session.CurrentRow = null;
                    return Ok("OK");
            }
            return Error("Unknown function: " + function);
        }

        JObject Search(Session session, string warehouse, JObject filters)
        {
            IEnumerable<JObject> rows = Rows(session).Where(r => string.IsNullOrEmpty(warehouse) || Same(r["Warehouse_Code"], warehouse));
            foreach (JProperty filter in filters?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                string value = ((string)filter.Value ?? "").Trim();
                if (value.Length == 0)
                {
                    continue;
                }
                // Tags and part ids are scanned whole; the other fields match on any part of the text.
                bool whole = filter.Name == "Tag_Number" || filter.Name == "Part_Number_ID";
                rows = rows.Where(r => r[filter.Name] != null && (whole ? Same(r[filter.Name], value)
                    : r[filter.Name].ToString().IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0));
            }
            List<JObject> found = rows.ToList();
            JObject images = new JObject();
            foreach (string partId in found.Where(r => (bool)r["HasImage"]).Select(r => (string)r["Part_Number_ID"]).Distinct())
            {
                images[partId] = "api/mobile/image/" + partId;
            }
            JObject answer = Ok(new JArray(found));
            answer["AdditionalInfo"] = images;
            return answer;
        }

        JObject Dropdown(Session session, string comboType)
        {
            List<JObject> warehouses = Warehouses(session).ToList();
            IEnumerable<JObject> rows;
            if (comboType == "Material_Location_Code")
            {
                string warehouse = (string)session.CurrentRow?["Warehouse_Code"];
                rows = warehouses.Where(w => warehouse == null || (string)w["Code"] == warehouse)
                    .SelectMany(w => w["Bins"].Values<string>().Select(b => new JObject { ["Material_Location_Code"] = b, ["Warehouse_Code"] = w["Code"] }));
            }
            else if (comboType == "Warehouse_Code")
            {
                rows = warehouses.Select(w => new JObject { ["Warehouse_Code"] = w["Code"], ["Name"] = w["Name"] });
            }
            else
            {
                return Error("Unknown list: " + comboType);
            }
            JObject byRow = new JObject();
            foreach (JObject row in rows)
            {
                byRow[byRow.Count.ToString()] = row;
            }
            return new JObject { ["HasError"] = false, ["data"] = byRow };
        }

        /// <summary>
        /// Validate (a field, or the row before saving) and Process: the pending copy of the row
        /// takes each valid field value; Process writes it into the inventory.
        /// </summary>
        JObject Adjust(Session session, bool process, JObject p)
        {
            int index = (int)p["RowIndex"];
            if (index < 0 || index >= inventory.Count || !Rows(session).Contains(inventory[index]))
            {
                return Error("Unknown inventory row: " + index);
            }
            JObject stored = inventory[index];
            if (!session.Pending.TryGetValue(index, out JObject row))
            {
                row = session.Pending[index] = (JObject)stored.DeepClone();
            }
            string message = process || (bool?)p["IsRowValidation"] == true
                ? CheckRow(stored, row, p["promptAnswers"] as JArray, out JObject prompt)
                : SetField(row, (string)p["Field"], ((string)p["ProposedValue"] ?? "").Trim(), out prompt);
            if (prompt != null)
            {
                return new JObject { ["HasError"] = false, ["HasPrompts"] = true, ["Prompt"] = prompt };
            }
            if (message != null)
            {
                return new JObject { ["HasError"] = false, ["ValidationMessage"] = message };
            }
            if (process)
            {
                stored["Stocking_Quantity"] = stored["Quantity_Posted"] = row["Stocking_Quantity"];
                stored["Reason_Code"] = row["Reason_Code"];
                stored["Material_Location_Code"] = row["Material_Location_Code"];
                session.Pending.Remove(index);
                row = stored;
            }
            return new JObject
            {
                ["HasError"] = false,
                ["GridData"] = new JArray(row.DeepClone()),
                ["Data"] = new JObject { ["json"] = new JObject { [index.ToString()] = row }.ToString(Formatting.None) }
            };
        }

        string SetField(JObject row, string field, string value, out JObject prompt)
        {
            prompt = null;
            switch (field)
            {
                case "Stocking_Quantity":
                    if (!decimal.TryParse(value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out decimal quantity) || quantity < 0)
                    {
                        return "The quantity must be a number that is not negative.";
                    }
                    row[field] = quantity == decimal.Truncate(quantity) ? new JValue((long)quantity) : new JValue(quantity);
                    return null;
                case "Reason_Code":
                    string code = value.ToUpperInvariant();
                    if (data["ReasonCodes"][code] == null)
                    {
                        return "Unknown reason code: " + value;
                    }
                    row[field] = code;
                    return null;
                case "Material_Location_Code":
                    JObject warehouse = (JObject)data["Warehouses"].FirstOrDefault(w => Same(w["Code"], row["Warehouse_Code"]));
                    string bin = warehouse?["Bins"].Values<string>().FirstOrDefault(b => string.Equals(b, value, StringComparison.OrdinalIgnoreCase));
                    if (bin == null)
                    {
                        return "Bin " + value + " is not a bin of warehouse " + row["Warehouse_Code"] + ".";
                    }
                    row[field] = bin;
                    return null;
            }
            return "The field " + field + " cannot be changed.";
        }

        /// <summary>
        /// A changed quantity needs a reason; bringing a bin to zero needs the user's yes.
        /// </summary>
        string CheckRow(JObject stored, JObject row, JArray answers, out JObject prompt)
        {
            prompt = null;
            decimal quantity = (decimal)row["Stocking_Quantity"];
            if (quantity != (decimal)stored["Stocking_Quantity"] && string.IsNullOrEmpty((string)row["Reason_Code"]))
            {
                return "A reason code is needed to change the quantity.";
            }
            if (quantity == 0 && (decimal)stored["Stocking_Quantity"] != 0)
            {
                JToken answer = answers?.LastOrDefault(a => (int)a["PromptID"] == ZeroQuantityPrompt);
                if (answer == null)
                {
                    prompt = new JObject
                    {
                        ["PromptID"] = ZeroQuantityPrompt,
                        ["Message"] = "The new quantity of tag " + row["Tag_Number"] + " is zero, which empties the bin. Continue?",
                        ["Responses"] = new JArray(
                            new JObject { ["ResponseText"] = "Yes", ["ResponseID"] = Yes },
                            new JObject { ["ResponseText"] = "No", ["ResponseID"] = No })
                    };
                    return null;
                }
                if ((int)answer["ResponseID"] != Yes)
                {
                    return "The adjustment was not saved.";
                }
            }
            return null;
        }

        Session FindSession(JObject p)
        {
            sessions.TryGetValue((string)p["SessionToken"] ?? "", out Session session);
            return session != null && session.UserName == (string)User((string)p["UserName"])?["UserName"]
                && session.DataSource == (string)p["DataSource"] ? session : null;
        }

        JObject User(string name)
        {
            return (JObject)data["Users"].FirstOrDefault(u => string.Equals((string)u["UserName"], name, StringComparison.OrdinalIgnoreCase));
        }

        JObject Company(string code)
        {
            return (JObject)data["Companies"].First(c => (string)c["Code"] == code);
        }

        IEnumerable<JObject> Warehouses(Session session)
        {
            return data["Warehouses"].Cast<JObject>().Where(w => (string)w["Company"] == session.Company);
        }

        string DefaultWarehouse(Session session)
        {
            string own = (string)User(session.UserName)["Warehouse"];
            List<string> codes = Warehouses(session).Select(w => (string)w["Code"]).ToList();
            return codes.Contains(own) ? own : codes.FirstOrDefault() ?? "";
        }

        IEnumerable<JObject> Rows(Session session)
        {
            HashSet<string> codes = new HashSet<string>(Warehouses(session).Select(w => (string)w["Code"]));
            return inventory.Where(r => codes.Contains((string)r["Warehouse_Code"]));
        }

        static bool Same(JToken a, JToken b)
        {
            return string.Equals(a?.ToString().Trim(), b?.ToString().Trim(), StringComparison.OrdinalIgnoreCase);
        }

        static JObject Ok(object result)
        {
            return new JObject { ["HasError"] = false, ["result"] = result == null ? JValue.CreateNull() : JToken.FromObject(result) };
        }

        static JObject Error(string message)
        {
            return new JObject { ["HasError"] = true, ["ErrorMessage"] = message };
        }
    }
}
