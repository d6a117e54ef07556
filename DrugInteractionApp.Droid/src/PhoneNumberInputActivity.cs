using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Widget;
using PhoneNumbers;
using PhoneNumberUtility;
using PhoneNumberUtility.Helpers;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// A screen that takes a phone number with its country: the layout holds the phoneNumber box and the
    /// countrySpinner picker.
    /// </summary>
    public class PhoneNumberInputActivity : BaseActivity
    {
        private Spinner countrySpinner;

        private List<CountryModel> countries;

        public string PhoneNumber { get; set; }

        public EditText PhNumEditText { get; set; }

        /// <summary>
        /// Finds the number box and the country picker of the layout set. The picker starts on the SIM's
        /// country, and a number handed on in the "PhoneNumber" extra fills the box.
        /// </summary>
        protected void SetViewsReferences()
        {
            PhNumEditText = FindViewById<EditText>(Resource.Id.phoneNumber);
            countrySpinner = FindViewById<Spinner>(Resource.Id.countrySpinner);
            countries = CountryList.GetCountries();
            countrySpinner.Adapter = new ArrayAdapter<CountryModel>(this, Resource.Layout.CustomSpinner, Resource.Id.lblListItem, countries);
            string phoneNumber = Intent.GetStringExtra("PhoneNumber");
            string simCountry = null;
            try
            {
                // A number handed on in international form keeps its own country.
                simCountry = phoneNumber != null && phoneNumber.StartsWith("+") ? PhoneNumberUtil.GetInstance().GetRegionCodeForNumber(PhoneNumberUtil.GetInstance().Parse(phoneNumber, null)) : GetCountryCode();
            }
            catch (Exception)
            {
                // No SIM: the user picks the country.
            }
            int simCountryPosition = countries.FindIndex(x => x.ISOCode == simCountry);
            if (simCountryPosition >= 0)
            {
                countrySpinner.SetSelection(simCountryPosition);
            }
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                PhNumEditText.Text = phoneNumber;
            }
        }

        /// <summary>
        /// Checks the typed number against the picked country; a valid one comes back in international form.
        /// </summary>
        protected Task<PhoneValidationResult> ValidatePhoneNumber()
        {
            int position = countrySpinner.SelectedItemPosition;
            CountryModel country = position >= 0 && position < countries.Count ? countries[position] : null;
            return new InputValidator().ValidatePhoneNumberFormat(PhNumEditText.Text, country);
        }
    }
}
