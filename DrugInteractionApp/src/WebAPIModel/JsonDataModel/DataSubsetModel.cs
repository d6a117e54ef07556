/*
 * Declares two flat records with single-letter properties: DataSubsetModel holds two integers,
 * three strings, four DateTime values and one bool, and InteractionDetailSet holds three integers
 * and a bool.
 */
using System;

namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    public class DataSubsetModel
    {
        public int a { get; set; }

        public int b { get; set; }

        public string c { get; set; }

        public string d { get; set; }

        public DateTime e { get; set; }

        public DateTime f { get; set; }

        public string g { get; set; }

        public bool h { get; set; }

        public DateTime i { get; set; }

        public DateTime j { get; set; }
    }

    public class InteractionDetailSet
    {
        public int a { get; set; }

        public int b { get; set; }

        public int c { get; set; }

        public bool d { get; set; }
    }
}
