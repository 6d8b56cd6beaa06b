/*
 * Turns an OfferData's screen text into typed arguments and stores them through dbo.SaveOffer on a
 * fresh connection. Quantities and discounts become decimals, the dates become DateOnly values,
 * and the active flag goes as a boolean.
 */
namespace GarreDor.Common
{
    using System;
    using System.Collections.Generic;

    public class SaveData
    {
        /// <summary>
        /// Every caller passes mode 1; it changes nothing.
        /// </summary>
        public SaveData(int mode)
        {
        }

        /// <summary>
        /// Stores the offer through dbo.SaveOffer, replacing the one of the same batch, product
        /// and basis.
        /// </summary>
        public void SaveOffer(OfferData data)
        {
            List<KeyValuePair> cmds = new List<KeyValuePair>();
            cmds.Add(new KeyValuePair("@batchid", data.BatchCode));
            cmds.Add(new KeyValuePair("@prodcode", data.ProductCode));
            cmds.Add(new KeyValuePair("@companycode", data.CompanyCode));
            cmds.Add(new KeyValuePair("@basedon", data.Basedon));
            // Blank or unreadable quantity and discount text is sent as 0 instead of being
            // rejected.
            cmds.Add(new KeyValuePair("@offer1qty", CommonUtil.ConvertToDecimal(data.off1Qty)));
            cmds.Add(new KeyValuePair("@offer1fqty", CommonUtil.ConvertToDecimal(data.off1Free)));
            cmds.Add(new KeyValuePair("@offer2qty", CommonUtil.ConvertToDecimal(data.off2Qty)));
            cmds.Add(new KeyValuePair("@offer2fqty", CommonUtil.ConvertToDecimal(data.off2Free)));
            cmds.Add(new KeyValuePair("@offer1dis", CommonUtil.ConvertToDecimal(data.off1disc)));
            cmds.Add(new KeyValuePair("@offer2dis", CommonUtil.ConvertToDecimal(data.off2disc)));
            // GetDate rewrites dd/MM/yyyy text as yyyy-MM-dd, so DateTime.Parse reads it in any
            // culture. For example, "01/02/2026" becomes 1 February 2026. Text GetDate can't read
            // reaches DateTime.Parse unchanged, and blank text throws FormatException there.
            cmds.Add(new KeyValuePair("@fromdt", DateOnly.FromDateTime(DateTime.Parse(CommonUtil.GetDate(data.frmDate)))));
            cmds.Add(new KeyValuePair("@todt", DateOnly.FromDateTime(DateTime.Parse(CommonUtil.GetDate(data.todate)))));
            cmds.Add(new KeyValuePair("@active", data.BlnActive));
            new DatabaseUtil().ExecuteNonQueryProcedure("SaveOffer", cmds);
        }
    }
}
