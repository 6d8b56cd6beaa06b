/*
 * xUnit tests that run GarreDor.Common against a live PostgreSQL database. The constructor points
 * GlobalVariables at it. Helpers build parameter lists, fetch a function's first table, or run raw
 * SQL for one value to check what the functions stored. Each test uses fixed keys, separate years,
 * conflict-tolerant inserts or unique names, so a rerun on the same database finds the state it
 * expects.
 */
namespace GarreDor.Common.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using GarreDor.Common;
    using Npgsql;
    using Xunit;
    using KeyValuePair = GarreDor.Common.KeyValuePair;

    /// <summary>
    /// GarreDor.Common against the local database that db/setup.sh loads. One class, so the tests
    /// run one after another; each can run again on the same database.
    /// </summary>
    public class CommonTests
    {
        public CommonTests()
        {
            GlobalVariables.ConnectionString = "Host=localhost;Username=detailgrid;Password=detailgrid;Database=detailgrid";
        }

        private static List<KeyValuePair> Parameters(params object[] namesAndValues)
        {
            List<KeyValuePair> cmds = new List<KeyValuePair>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                cmds.Add(new KeyValuePair((string) namesAndValues[i], namesAndValues[i + 1]));
            }
            return cmds;
        }

        private static DataTable Rows(string procedureName, params object[] namesAndValues)
        {
            return new DatabaseUtil().ExecuteDataSetProcedure(procedureName, Parameters(namesAndValues), false).Tables[0];
        }

        private static object Scalar(string sql, object value = null)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(GlobalVariables.ConnectionString))
            {
                connection.Open();
                NpgsqlCommand command = new NpgsqlCommand(sql, connection);
                command.Parameters.AddWithValue("value", value ?? DBNull.Value);
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void SaveOfferIsReadBackByGetOfferAndReplacedByALaterSave()
        {
            // The dates use dd/MM/yyyy, the default GlobalVariables.DateFormat, which GetDate
            // reads exactly.
            OfferData data = new OfferData { BatchCode = 2, ProductCode = 1, CompanyCode = 1, Basedon = "B", off1Qty = "10", off1Free = "1", off2Qty = "0", off2Free = "0", off1disc = "2.5", off2disc = "0", frmDate = "01/02/2026", todate = "28/02/2026", BlnActive = true };
            new SaveData(1).SaveOffer(data);
            data.off1Qty = "12";
            data.todate = "31/03/2026";
            // Second save with the same batch, product and basis. The assertions expect a single
            // row holding the later quantity and end date.
            new SaveData(1).SaveOffer(data);

            DataTable offer = Rows("GetOffer", "@off_batchid", 2, "@off_prodCode", 1, "@Off_Basedon", "B");
            DataRow row = Assert.Single(offer.Rows.Cast<DataRow>());
            // The expected text shows quantities stored with two decimals, so "12" reads back as
            // "12.00".
            Assert.Equal("12.00", row["off_offer1qty"].ToString());
            Assert.Equal("1.00", row["off_offer1fqty"].ToString());
            Assert.Equal("2.50", row["off_offer1Dis"].ToString());
            // The date columns are read back through GetDate, which handles the DataRow's
            // culture-dependent ToString text.
            Assert.Equal(new DateTime(2026, 2, 1), DateTime.Parse(CommonUtil.GetDate(row["off_Fromdt"].ToString())));
            Assert.Equal(new DateTime(2026, 3, 31), DateTime.Parse(CommonUtil.GetDate(row["off_todt"].ToString())));
        }

        [Fact]
        public void SaveProdRateUpdatesTheBatchAndRecordsOpeningStockOnlyWhenAsked()
        {
            // Runs once without and once with the opening-stock flag, each on its own year. That
            // way 2030 expects no OpeningStock row and 2031 expects exactly one, whatever earlier
            // runs left.
            foreach (string insertOpening in new string[] { "0", "1" })
            {
                int tranYear = insertOpening == "1" ? 2031 : 2030;
                // Boxing a bool? that has a value gives a plain bool, so the argument goes as
                // boolean false.
                bool? allowSales = false;
                new DatabaseUtil().ExecuteNonQueryProcedure("dbo.SaveProdRate", Parameters("@batchid", 2, "@mrp", 16.00m, "@Srate", 13.25m, "@Prate", 11.00m, "@allowsales", allowSales, "@godownid", "1", "@PTR", 12.50m, "@PTS", 12.00m, "@SalDisc", 1.50m, "@blockedQty", 5m, "@tranyear", tranYear, "@companycode", 1, "@SystemName", "TEST", "@Userid", 7, "@InsertOPening", insertOpening));
                // count(*) returns bigint, which is why the expected values are the longs 1L and
                // 0L.
                Assert.Equal(insertOpening == "1" ? 1L : 0L, Scalar("SELECT count(*) FROM dbo.OpeningStock WHERE Op_BatchId = 2 AND Op_TranYear = @value", tranYear));
            }

            DataRow batch = Rows("getBatchDtl", "@batchid", 2).Rows[0];
            Assert.Equal("13.25", batch["Bat_salerate"].ToString());
            Assert.Equal("1", batch["Bat_Godownid"].ToString());
            Assert.Equal("False", batch["bat_allowsales"].ToString());
            Assert.Equal("5.00", batch["Bat_blockedQty"].ToString());
            // Concatenating in SQL turns the numeric and integer columns into text, so one string
            // checks four fields of the 2031 row.
            Assert.Equal("50.00|13.25|7|TEST", Scalar("SELECT Op_Qty || '|' || Op_SaleRate || '|' || Op_UserId || '|' || Op_SystemName FROM dbo.OpeningStock WHERE Op_BatchId = 2 AND Op_TranYear = 2031"));
        }

        [Fact]
        public void UpdateMastersauditDtlStoresTheAuditTableRows()
        {
            // A fresh GUID makes the Variables value unique, so the lookup below matches only this
            // run's row.
            string variable = "Test" + Guid.NewGuid().ToString("N");
            DataTable audit = DataClass.CreateMasterAuditTable();
            DataRow dr = audit.NewRow();
            dr["CompanyID"] = 1;
            dr["MenuCode"] = "102";
            dr["MasterCode"] = 1;
            dr["Variables"] = variable;
            dr["OldValue"] = "False";
            // The audit table's columns are untyped strings, so DataRow stores these values as
            // text. That is why true later reads "True".
            dr["NewValue"] = (bool?) true;
            dr["UserID"] = 7;
            dr["systemName"] = "TEST";
            dr["RefOldValue"] = 1;
            dr["RefNewValue"] = "B001";
            dr["Action"] = "Edit";
            dr["EntryFrom"] = "102";
            audit.Rows.Add(dr);
            // The null transaction takes the overload's own-connection path.
            new DatabaseUtil().ExecuteNonQueryProcedure("dbo.UpdateMastersauditDtl", null, Parameters("@TranDt", audit, "@companyid", 1));

            Assert.Equal("1|False|True|7|B001", Scalar("SELECT CompanyID || '|' || OldValue || '|' || NewValue || '|' || UserID || '|' || RefNewValue FROM dbo.MastersAudit WHERE Variables = @value", variable));
        }

        [Fact]
        public void GetGodownMastListsAllGodownsForZeroAndOneForItsCode()
        {
            // "0" lists every godown of company 1, two in the test data, while a real code picks
            // out just one.
            Assert.Equal(2, Rows("getGodownMast", "@GodownID", "0", "@companyid", 1).Rows.Count);
            DataRow godown = Assert.Single(Rows("getGodownMast", "@GodownID", "2", "@companyid", 1).Rows.Cast<DataRow>());
            Assert.Equal("Second Godown", godown["Godown_Name"]);
        }

        [Fact]
        public void ConfigurationYearEndAndFreezeAreReadFromTheDatabase()
        {
            Assert.Equal("1", GlobalVariables.GetConfiguration("AllowEditofferprodmast"));
            Assert.Equal("", GlobalVariables.GetConfiguration("NoSuchKey"));

            // ON CONFLICT DO NOTHING lets reruns add the fixture rows without a key clash.
            Scalar("INSERT INTO dbo.YearEnd VALUES (2001, true) ON CONFLICT DO NOTHING");
            Scalar("INSERT INTO dbo.TransFreeze VALUES (9, 9) ON CONFLICT DO NOTHING");
            Assert.True(CommonUtil.IsYearEndComplated(2001, false, false));
            Assert.False(CommonUtil.IsYearEndComplated(DateTime.Today.Year, false, false));
            // Transactionsfreeze returns true only when not frozen, so false means the 9/9 freeze
            // was found.
            Assert.False(CommonUtil.Transactionsfreeze(9, 9, false));
            Assert.True(CommonUtil.Transactionsfreeze(1, 0, false));
        }

        [Fact]
        public void GetDateAndConvertersReadTheTextTheScreensHold()
        {
            Assert.Equal(new DateTime(2026, 2, 1), DateTime.Parse(CommonUtil.GetDate("01/02/2026")));
            // A DateTime's current-culture ToString is the text a database date shows in a
            // DataRow. GetDate reads it through its TryParse fallback.
            Assert.Equal(new DateTime(2026, 2, 13), DateTime.Parse(CommonUtil.GetDate(new DateTime(2026, 2, 13).ToString())));
            Assert.Equal(0m, CommonUtil.ConvertToDecimal(""));
            Assert.Equal(0m, CommonUtil.ConvertToDecimal("abc"));
            // "100.00" parses as decimal 100, and the cast then truncates, so "12.9" would give
            // 12.
            Assert.Equal(100, CommonUtil.ConvertToInt("100.00"));
        }

        [Fact]
        public void SaveBatchSerialReplacesTheListWithTheRowsThatAreNotBlank()
        {
            // Two saves on batch 1: the second list should replace the first. Its " " and ""
            // entries should be dropped, leaving only SN-1 and SN-2.
            foreach (string[] serialNos in new string[][] { new string[] { "SN-9", "SN-8" }, new string[] { "SN-1", " ", "SN-2", "" } })
            {
                DataTable serials = new DataTable();
                serials.Columns.Add("SerialNo");
                foreach (string serialNo in serialNos)
                {
                    serials.Rows.Add(serialNo);
                }
                new DatabaseUtil().ExecuteNonQueryProcedure("dbo.SaveBatchSerial", Parameters("@batchid", 1, "@serials", serials));
            }

            DataTable stored = Rows("GetBatchSerial", "@batchid", 1);
            Assert.Equal(new string[] { "SN-1", "SN-2" }, stored.Rows.Cast<DataRow>().Select(row => row["SerialNo"].ToString()));
        }
    }
}
