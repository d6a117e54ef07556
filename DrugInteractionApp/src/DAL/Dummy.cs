/*
 * Plain shape with one GenericId property and no table attribute.
 */
#region

using SQLite.Net;


#endregion

namespace DrugInteractionApp.DAL
{
    internal class Dummy
    {
        public int GenericId { get; set; }
    }
}
