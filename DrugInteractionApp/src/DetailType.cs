/*
 * Two detail kinds: brand information and prescribed information.
 */
namespace DrugInteractionApp
{         
    public enum DetailType
    {
        BrandInfo,
        PrescribedInfo
    }
}
