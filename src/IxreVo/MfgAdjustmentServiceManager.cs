using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace IxreVo
{
    /// <summary>
    /// The inventory adjustment calls. Those that pages hand to NavigationScreen.TryCatch take
    /// their arguments as params object[].
    /// </summary>
    public class MfgAdjustmentServiceManager : MFGServiceManager
    {
        const string Controller = "InventoryAdjustment";

        /// <summary>
        /// The server's work area for this session, opened by InitializeMfgInventoryAdjustmentArea.
        /// </summary>
        string mainAreaGUID;

        /// <summary>
        /// Opens the adjustment work area; answers the user's default warehouse code.
        /// </summary>
        public async Task<string> InitializeMfgInventoryAdjustmentArea(params object[] args)
        {
            JObject response = await Post(Controller, "InitializeArea");
            string warehouseCode = Result<string>(response);
            mainAreaGUID = (string)response["MainAreaGUID"];
            return warehouseCode;
        }

        public async Task<T> GetMfgInventoryAdjPrivileges<T>(params object[] args)
        {
            return Result<T>(await Post(Controller, "GetPrivileges", Area()));
        }

        /// <summary>
        /// args: the search values (the page's, already among the filters), the filters (field
        /// name to value) and the AppData, whose warehouse limits the search and which keeps the
        /// work area and the rows' additional information.
        /// </summary>
        public async Task<List<MFGCustomDict>> SearchInventory(params object[] args)
        {
            AppData appdata = (AppData)args[2];
            Dictionary<string, object> values = Area();
            values["Filters"] = args[1];
            values["WarehouseCode"] = appdata.WarehouseCode;
            JObject response = await Post(Controller, "Search", values);
            List<MFGCustomDict> rows = Result<List<MFGCustomDict>>(response) ?? new List<MFGCustomDict>();
            appdata.mainAreaGUID = mainAreaGUID;
            appdata.AdditionalInfo = response["AdditionalInfo"]?.ToObject<Dictionary<string, string>>();
            AddAdditionalInfo(appdata, rows, appdata.AdditionalInfo);
            return rows;
        }

        /// <summary>
        /// args[0]: "MainAreaGUID", "Tag_Number", "Part_Number_ID", "Order_Material_ID". Answers
        /// the bin as it is now, or null when it is gone.
        /// </summary>
        public async Task<MFGCustomDict> GetSingleBinData(params object[] args)
        {
            Dictionary<string, object> values = ((Dictionary<string, string>)args[0]).ToDictionary(x => x.Key, x => (object)x.Value);
            values["MainAreaGUID"] = mainAreaGUID;
            return Result<MFGCustomDict>(await Post(Controller, "GetSingleBin", values));
        }

        /// <summary>
        /// The names of the drop-down lists the server serves, with their numbers.
        /// </summary>
        public async Task<Dictionary<string, int>> GetEnums()
        {
            return Result<Dictionary<string, int>>(await Post(Controller, "GetEnums", Area()));
        }

        /// <summary>
        /// Answers "data": the rows of the drop-down list, keyed by row.
        /// </summary>
        public async Task<Dictionary<string, object>> GetDropdownData(string comboType, string filter)
        {
            Dictionary<string, object> values = Area();
            values["ComboType"] = comboType;
            values["Filter"] = filter;
            JObject response = await Post(Controller, "GetDropdownData", values);
            Result<object>(response);
            return response.ToObject<Dictionary<string, object>>();
        }

        /// <summary>
        /// args[0]: the repository id (the part's Part_Number_ID). Answers the file, or null when
        /// there is none.
        /// </summary>
        public async Task<T> DownloadRepositoryFile<T>(params object[] args)
        {
            Dictionary<string, object> values = Area();
            values["RepositoryID"] = args[0];
            return Result<T>(await Post(Controller, "DownloadRepositoryFile", values));
        }

        /// <summary>
        /// args[0]: the validation parameters (Field, IsRowValidation, RowIndex, HeaderTable,
        /// ProposedValue and any promptAnswers).
        /// </summary>
        public Task<T> Validate<T>(params object[] args)
        {
            return Adjust<T>("Validate", args);
        }

        /// <summary>
        /// Applies the validated change of the row; args as for Validate.
        /// </summary>
        public Task<T> Process<T>(params object[] args)
        {
            return Adjust<T>("Process", args);
        }

        /// <summary>
        /// Drops the pending change of the work area.
        /// </summary>
        public async Task<ServerResponse<MFGCustomDict>> UnloadInventoryAdjustment(params object[] args)
        {
            return (await Post(Controller, "Unload", Area())).ToObject<ServerResponse<MFGCustomDict>>();
        }

        /// <summary>
        /// Gives each row its ImageUrl: the server address joined to the image path that the
        /// additional information holds for the row's Part_Number_ID ("" when there is none).
        /// </summary>
        public static void AddAdditionalInfo(AppData appdata, List<MFGCustomDict> rows, Dictionary<string, string> additionalInfo)
        {
            foreach (MFGCustomDict row in rows)
            {
                string path = null;
                if (additionalInfo != null && row.ContainsKey("Part_Number_ID") && row["Part_Number_ID"] != null)
                {
                    additionalInfo.TryGetValue(row["Part_Number_ID"].ToString(), out path);
                }
                row["ImageUrl"] = string.IsNullOrEmpty(path) ? "" : appdata.Server.Trim().TrimEnd('/') + "/" + path.TrimStart('/');
            }
        }

        async Task<T> Adjust<T>(string function, object[] args)
        {
            Dictionary<string, object> values = Area();
            foreach (KeyValuePair<string, object> value in (IDictionary<string, object>)args[0])
            {
                values[value.Key] = value.Value;
            }
            return (await Post(Controller, function, values)).ToObject<T>();
        }

        Dictionary<string, object> Area()
        {
            return new Dictionary<string, object> { { "MainAreaGUID", mainAreaGUID } };
        }
    }
}
