/*
 * Plain record of one interaction between two generics identified by integer ids. It holds
 * severity, effect, mechanism, management, reference and extra text.
 */
namespace DrugInteractionApp
{
    class InteractionModel
    {
        //properties
        public int InteractionMasterId { get; set; }
        public string Severity { get; set; }
        public string Effect { get; set; }
        public string Mechanism { get; set; }
        public string Management { get; set; }
        public string BookReference { get; set; }
        public string AdditionalInfo { get; set; }
        public int FirstGeneric { get; set; }
        public int SecondGeneric { get; set; }
    }
}
