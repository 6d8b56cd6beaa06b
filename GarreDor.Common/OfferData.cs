namespace GarreDor.Common
{
    /// <summary>
    /// A batch offer as OfferWindow hands it on. Quantities and discounts are decimal text, the
    /// dates are text in GlobalVariables.DateFormat.
    /// </summary>
    public class OfferData
    {
        public int BatchCode { get; set; }

        public int ProductCode { get; set; }

        public int CompanyCode { get; set; }

        public string off1Qty { get; set; }

        public string off1Free { get; set; }

        public string off2Qty { get; set; }

        public string off2Free { get; set; }

        public string off1disc { get; set; }

        public string off2disc { get; set; }

        public string frmDate { get; set; }

        public string todate { get; set; }

        public string Basedon { get; set; }

        public bool BlnActive { get; set; }
    }
}
