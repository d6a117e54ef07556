/*
 * Internal class adding nothing to the inherited IsValid and Error fields.
 */
namespace DrugInteractionApp.WebAPIModel
{
    class SubmitVerificationResponseModel : BaseResponseModel
    {
    }
}
