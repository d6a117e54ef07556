/*
 * Flat record pairing an integer a with a string b.
 */
namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    public class CategorySet
    {
        public int a { get; set; }

        public string b { get; set; }
    }
}
