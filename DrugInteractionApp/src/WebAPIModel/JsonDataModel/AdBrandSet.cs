/*
 * Flat record of five single-letter properties: integer a, string b, and integers c, d and e.
 */
namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    public class AdBrandSet
    {
        public int a { get; set; }
        public string b { get; set; }
        public int c { get; set; }
        public int d { get; set; }
        public int e { get; set; }
    }
}
