/*
 * Plain data rows for drug interaction screens, each class carrying static lists that act as
 * shared storage between callers. Each class has two constructors that fill different groups of
 * properties, so an instance holds either interaction details or tab check-state data. The unused
 * properties keep their defaults.
 */
using System.Collections.Generic;

namespace DrugInteractionApp.Droid
{
    public class DrugInteractChildList
    {
        /// <summary>
        /// Static and not initialised here, so these stay null until some caller assigns them.
        /// </summary>
        public static List<DrugInteractChildList> listInteractionMaster;
        public static List<DrugInteractChildList> listDrugGeneric;

        /// <summary>
        /// Detail row with severity, effect, management, mechanism and the parent index; omitted
        /// arguments get fixed placeholder text and index 0.
        /// </summary>
        public DrugInteractChildList(string severity = "Noseverity", string effect = "Noeffects", string managemnt = "acb", string mechanism = "Mechanism", int parentindex = 0)
        {
            Severity = severity;
            Effect = effect;
            Management = managemnt;
            Mechanism = mechanism;
            ParentIndex = parentindex;
        }
        /// <summary>
        /// Tab row holding a check flag, a generic name and a parent index; the detail properties
        /// stay null and ParentIndex stays 0.
        /// </summary>
        public DrugInteractChildList(bool ischeckchildgeneric, string childgeneric, int firsttabparentindex)
        {
            isCheckChildGeneric = ischeckchildgeneric;
            tabChildGeneric = childgeneric;
            frsttabParentIndex = firsttabparentindex;
        }
        public bool isCheckChildGeneric { get; set; }
        public string tabChildGeneric { get; set; }
        public int frsttabParentIndex { get; set; }
        public int ParentIndex { get; set; }
        public string Mechanism { get; set; }
        public string Severity { get; set; }
        public string Effect { get; set; }
        public string Management { get; set; }
    }

    public class DrugInteractHeaderList
    {
        public static List<DrugInteractHeaderList> headerlisttab;
        public static List<DrugInteractHeaderList> headerlist;
        /// <summary>
        /// A string first argument selects this constructor, a bool first argument the one below.
        /// </summary>
        public DrugInteractHeaderList(string headerfirst = "Temporary Id", string headersecond = "NoInteraction")
        {
            exheaderFirst = headerfirst;
            exheaderSecond = headersecond;
        }

        public DrugInteractHeaderList(bool isCheckheader=false, string tabHeader="Temporary Value")
        {
            isCheckHeadertab = isCheckheader;
            headertab = tabHeader;
        }
        public bool isCheckHeadertab { get; set; }
        public string headertab { get; set; }
        public string exheaderFirst { get; set; }
        public string exheaderSecond { get; set; }

    }
}
