/*
 * Checks the service rules through the app's own client, without the phone: the version check,
 * login and forced login, company and area setup, and field and row validation with prompts.
 * Client builds an unconnected manager for one user on terminal SVC. Each test then logs in and
 * selects a company itself before calling anything that needs a session. The calls must come in
 * order: ForceLogin or Login, then LoginToCompany, then InitializeMfgInventoryAdjustmentArea,
 * before a search or validation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using IxreVo;
using Xunit;

namespace FendaVik.Tests
{
    /// <summary>The rules the service rests on, through the app's client as NavigationScreen uses it.</summary>
    [Collection("phone")]
    public class ServiceTests
    {
        readonly ServerFixture server;

        public ServiceTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// The password defaults to the user name plus "123"; every client made here reports
        /// terminal SVC.
        /// </summary>
        internal static MfgAdjustmentServiceManager Client(string address, string user, string password = null, string dataSource = "E2_LIVE")
        {
            var client = new MfgAdjustmentServiceManager();
            client.SetServiceManagerData(new MfgAdjustmentServiceManagerData
                { Server = address, Database = dataSource, UserName = user, Password = password ?? user + "123", Terminal = "SVC" });
            return client;
        }

        [Fact]
        public async Task VersionCheckTellsAnUntrustedOrUnreachableServer()
        {
            Assert.Equal(MobileMfgVersionResult.Ok, await Client(server.Address, "ana").VersionCheck());

            // A second server with a fresh self-signed certificate, which the phone does not trust.
            string cert = Path.GetTempFileName(), key = Path.GetTempFileName();
            // A 2048-bit RSA key signs a certificate valid from a day ago to a day ahead, written
            // as PEM files for the second server.
            using (RSA rsa = RSA.Create(2048))
            using (X509Certificate2 certificate = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)))
            {
                File.WriteAllText(cert, certificate.ExportCertificatePem());
                File.WriteAllText(key, rsa.ExportPkcs8PrivateKeyPem());
            }
            // await using stops the untrusted server once the check is done.
            await using (var untrusted = global::Server.Program.Start(0, cert, key))
                Assert.Equal(MobileMfgVersionResult.CertificateError, await Client(untrusted.Urls.First().Replace("localhost", "127.0.0.1"), "ana").VersionCheck());

            // A free port has no server, so the check ends in Error rather than CertificateError.
            Assert.Equal(MobileMfgVersionResult.Error, await Client("https://127.0.0.1:" + StartAndLoginTests.FreePort(), "ana").VersionCheck());
        }

        [Fact]
        public async Task LoginRefusesBadCredentialsAndAForcedLoginEndsTheOtherSession()
        {
            Assert.Equal("Invalid user name or password.", (await Client(server.Address, "cleo", "wrong").Login())["ErrorMessage"]);
            var first = Client(server.Address, "cleo");
            // The forced login makes sure cleo has a session, whatever earlier runs left.
            await first.ForceLogin();
            var second = Client(server.Address, "cleo");
            // The prompt names terminal SVC because both clients use it.
            Assert.Equal("User cleo is already logged in on terminal SVC. Log in here and end that session?", (await second.Login())["PromptMessage"]);
            Assert.NotNull((await second.ForceLogin())["result"]);
            // The first client's session ended when the second forced its login, so its next call
            // is refused.
            Assert.Equal("Your session has ended. Please log in again.", (await first.LoginToCompany("ACME"))["ErrorMessage"]);

            // Setting up the area before picking a company throws, and the message says why.
            Assert.Equal("No company is selected.", (await Assert.ThrowsAsync<Exception>(() => second.InitializeMfgInventoryAdjustmentArea())).Message);
            await second.LoginToCompany("ACME");
            // The area's setup returns the default warehouse, MAIN.
            Assert.Equal("MAIN", await second.InitializeMfgInventoryAdjustmentArea());
            Assert.False(await second.GetMfgInventoryAdjPrivileges<bool>());
        }

        [Fact]
        public async Task ValidationRefusesBadValuesAndAsksBeforeEmptyingABin()
        {
            var client = Client(server.Address, "ben");
            await client.ForceLogin();
            await client.LoginToCompany("BOLT");
            await client.InitializeMfgInventoryAdjustmentArea();
            var appdata = new AppData { Server = server.Address, WarehouseCode = "BW1" };
            var filters = new Dictionary<string, string> { { "Tag_Number", "T9002" } };
            // T9002 in BW1 gives a single row, and its server index is used for every validation
            // below.
            object row = (await client.SearchInventory(null, filters, appdata)).Single()["ServerRowIndex"];

            // As PartAdjustorPage asks: one field, or the whole row (no field) with the answer to a prompt.
            async Task<ServerResponse<MFGCustomDict>> Validate(string field, string value = "dummy", int answer = 0)
            {
                // A null field makes this a row validation, which is how a save is asked for.
                var values = new Dictionary<string, object> { { "Field", field }, { "IsRowValidation", field == null }, { "RowIndex", row }, { "ProposedValue", value } };
                if (answer != 0)
                    values["promptAnswers"] = new List<PromptAnswer> { new PromptAnswer(1, answer) };
                return await client.Validate<ServerResponse<MFGCustomDict>>(values);
            }

            Assert.Equal("The quantity must be a number that is not negative.", (await Validate("Stocking_Quantity", "-1")).ValidationMessage);
            Assert.Equal("Unknown reason code: LOST", (await Validate("Reason_Code", "LOST")).ValidationMessage);
            Assert.Equal("Bin A-01 is not a bin of warehouse BW1.", (await Validate("Material_Location_Code", "A-01")).ValidationMessage);
            // JSON integers come back as long, hence 0L.
            Assert.Equal(0L, (await Validate("Stocking_Quantity", "0")).GridData[0]["Stocking_Quantity"]);
            Assert.Equal("A reason code is needed to change the quantity.", (await Validate(null)).ValidationMessage);
            await Validate("Reason_Code", "scrap");

            // With the reason set, the row validation asks before emptying the bin, offering
            // responses 1 Yes and 2 No.
            Prompt prompt = (await Validate(null)).Prompt;
            Assert.Equal("1: 1 Yes, 2 No", prompt.PromptID + ": " + string.Join(", ", prompt.Responses.Select(r => r.ResponseID + " " + r.ResponseText)));
            Assert.Equal("The adjustment was not saved.", (await Validate(null, answer: 2)).ValidationMessage);
            // Yes applies the row, and the reason comes back upper-cased.
            Assert.Equal("SCRAP", (await Validate(null, answer: 1)).GridData[0]["Reason_Code"]);

            await client.UnloadInventoryAdjustment();
            // After unloading, the tag reads 2, not the 0 validated above, so the validated row
            // did not reach stock.
            Assert.Equal(2L, (await client.SearchInventory(null, filters, appdata)).Single()["Stocking_Quantity"]);
        }
    }
}
