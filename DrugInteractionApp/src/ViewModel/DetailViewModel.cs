/*
 * Shared base for the brand and prescribed-information detail views. It holds the ids of a drug's
 * content, therapeutic category, drug category and item category, resolves their display names
 * lazily from CategoryViewModel lists, and formats dosage and prescription text. Subclasses set
 * the ids first, then call SetDosageDetail and SetPrescription. These fill DosageDetail and the
 * three parallel lists PrescribedInfoHeaders, PrescribedInfoDetail and HeaderColours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrugInteractionApp.DAL;

namespace DrugInteractionApp.ViewModel
{
    public class DetailViewModel
    {
        private string _contentTitle;
        private string _therapeuticCategory;
        private string _drugCategory;

        protected DetailViewModel()
        {
            // The lists start empty so SetPrescription can insert into them.
            PrescribedInfoDetail = new List<string>();
            PrescribedInfoHeaders = new List<string>();
            HeaderColours = new List<string>();
        }

        public DetailType Type { get; set; }
        public string Title { get; set; }
        public int ContentId { get; set; }
        public string Content
        {
            get
            {
                // An empty result is not treated as cached, so a failed lookup is tried again on
                // the next read. A value set through the setter is returned as is.
                if (string.IsNullOrEmpty(_contentTitle))
                {
                    if (ContentId == 0)
                        _contentTitle = string.Empty;
                    else
                    {
                        var value = CategoryViewModel.ContentTitles.FirstOrDefault(x => x.Id == ContentId);
                        _contentTitle = value == null ? string.Empty : value.Name;
                    }
                }
                return _contentTitle;
            }
            set { _contentTitle = value; }
        }
        public int TherapeuticCategoryId { get; set; }
        public string TherapeuticCategory
        {
            get
            {
                if (string.IsNullOrEmpty(_therapeuticCategory))
                {
                    // Unlike Content there is no zero check, so id 0 is looked up like any other
                    // id.
                    var value = CategoryViewModel.TherapeuticCategories.FirstOrDefault(x => x.Id == TherapeuticCategoryId);
                    _therapeuticCategory = value == null ? string.Empty : value.Name;
                }
                return _therapeuticCategory;
            }
            set { _therapeuticCategory = value; }
        }
        public int ItemCategoryId { get; set; }
        public int DrugCategoryId { get; set; }
        public string DrugCategory
        {
            get
            {
                // Ids 0 and -1 mean no category and always give an empty name, even after a value
                // was assigned through the setter.
                if (DrugCategoryId == 0 || DrugCategoryId == -1)
                    _drugCategory = string.Empty;
                else if (string.IsNullOrEmpty(_drugCategory))
                {
                    var value = CategoryViewModel.DrugCategories.FirstOrDefault(x => x.Id == DrugCategoryId);
                    _drugCategory = value == null ? string.Empty : value.Name;
                }
                return _drugCategory;
            }
            set { _drugCategory = value; }
        }
        public string DosageDetail { get; set; }
        public List<string> PrescribedInfoHeaders { get; set; }
        public List<string> PrescribedInfoDetail { get; set; }
        public List<string> HeaderColours { get; set; }

        #region Functions
        public void SetPrescription()
        {
            var prescription = Prescription.GetPrescriptionInfo(ItemCategoryId);
            prescription = prescription == null ? new List<PrescriptionInfo>() : prescription;
            // The three lists stay index-aligned: entry i of each belongs to the same prescription
            // section. Inserting at i puts these entries ahead of anything already present, in
            // their original order.
            for (int i = 0; i < prescription.Count; i++)
            {
                PrescribedInfoHeaders.Insert(i, prescription[i].TypeName);
                PrescribedInfoDetail.Insert(i, prescription[i].PrescriptionText);
                //Convert Color code from integer to hex
                var colour = string.Format("{0:X}", prescription[i].TypeColour);
                colour = colour.Length < 6 ? colour.PadLeft(6, '0') : colour;
                HeaderColours.Insert(i, string.Format("#{0}", colour));
            }
        }

        public void SetDosageDetail(List<DosageWithStrengthModel> dosageWithStrength)
        {
            var subDosageDetail = new List<string>();

            if (dosageWithStrength != null)
            {
                // Groups appear in the order their dosage form first occurs. Within a group, null
                // strengths are dropped and the rest are sorted and de-duplicated. For Tablet with
                // 500 mg and 250 mg plus a Syrup with no strength, the result is "<b>Tablet</b>
                // 250 mg; 500 mg; <b>Syrup</b> ."
                foreach (var form in (from x in dosageWithStrength.Distinct()
                                      group x by x.DosageForm))
                {
                    var formType = form.Key;
                    var strayingths = (from x in form.AsEnumerable()
                                       where x.Strength != null
                                       select x.Strength)
                                      .Select(x => x).OrderBy(x => x).ToArray();
                    var subString = (strayingths == null || strayingths.Length == 0) ? string.Empty : string.Join("; ", strayingths.Distinct().ToArray());
                    formType = string.Format("<b>{0}</b> {1}", formType, subString);
                    subDosageDetail.Add(formType);
                }
                // Every non-null input ends with a full stop, so an empty list yields just "."
                // while null input gives an empty string.
                DosageDetail = string.Join("; ", subDosageDetail) + ".";
            }
            else
                this.DosageDetail = "";
        }

        private float GetPotency(string strength)
        {
            int x = 0;

            for (; x < strength.Length; x++)
            {
                if (!(char.IsNumber(strength, x) || strength[x] == '.' || strength[x] == '/'))
                    break;
            }

            return float.Parse(strength.Substring(0, x));
        }

        #endregion

        public string ExtractBrandName()
        {
            if (this.Title != null && this.Title!="" )
            {
                // Returns the text before the first "||", trimmed, so "Brand A || Maker" gives
                // "Brand A". Without the separator the whole title is returned untrimmed.
                var index = this.Title.IndexOf("||");
                if (index == -1)
                    return this.Title;
                return this.Title.Substring(0, index).Trim();
            }
            else
            {
                return "";
            }
        }
    }
}
