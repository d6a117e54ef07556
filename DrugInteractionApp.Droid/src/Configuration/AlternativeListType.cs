namespace DrugInteractionApp.Configuration
{
    /// <summary>
    /// Which list SearchBarAndAlternatives shows: a content title's brands, or a brand's alternatives by content,
    /// drug category or therapeutic category.
    /// </summary>
    public enum AlternativeListType
    {
        Brands,
        ContentAlternatives,
        DrugCategory,
        TherapeuticCategory
    }
}
