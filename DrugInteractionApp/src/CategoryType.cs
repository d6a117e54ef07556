/*
 * Names the category kinds an entry can belong to, from Brand and Generic through Company,
 * Miscellaneous and UnIdentified.
 */
namespace DrugInteractionApp
{
    public enum CategoryType
    {
        Brand,
        Generic,
        GenericSynonym,
        TherapeuticCategory,
        ContentTitle,
        ContentTitleSynonym,
        DrugCategory,
        Company,
        Miscellaneous,
        UnIdentified
    }
}
