/*
 * Plain shape carrying a single CategoryId, with no table attribute.
 */
#region


#endregion

namespace DrugInteractionApp.DAL
{
    public class TheraBrandModel
    {
        public int CategoryId { get; set; }
    }
}
