/*
 * Flat record of four integer properties named a, b, c and d.
 */
namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    public class BrandGenericSet
    {
        public int a { get; set; }
        public int b { get; set; }
        public int c { get; set; }
        public int d { get; set; }
    }
}
