/*
 * Formats one price row of a brand as text with HTML bold tags, as used for the entries of
 * BrandInfoViewModel.Prices.
 */
using DrugInteractionApp.DAL;

namespace DrugInteractionApp.ViewModel
{
    public class PriceViewModel
    {
        public string BrandExtension { get; set; }
        public string DosageForm { get; set; }
        public string DosageFormExtension { get; set; }
        public string Strength { get; set; }
        public string PackSize { get; set; }
        public decimal RetailPrice { get; set; }
        public string Currency { get; set; }



        public override string ToString()
        {
            var retialPrice = RetailPrice.ToString();
            var currency = Currency;
            // A zero price is shown as a dash with the currency dropped, so no currency is printed
            // next to a zero amount.
            if (RetailPrice == decimal.Zero)
            {
                retialPrice = "  -  ";
                currency = "";
            }
            return string.Format("{0} <b>{1}</b> {2} {3}: {4}: {5} {6}",
                this.BrandExtension, this.DosageForm, this.DosageFormExtension, this.Strength,
                this.PackSize, currency, retialPrice);
        }
    }
}
