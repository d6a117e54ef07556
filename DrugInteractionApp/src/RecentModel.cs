/*
 * Record of a recently used category, with its id, name, type and timestamp.
 */
using System;

namespace DrugInteractionApp
{
    class RecentModel
    {
        public DateTime RecentTimeStamp { get; set; }
        public int RecentID { get; set; }
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string CategoryType { get; set; }
    }
}
