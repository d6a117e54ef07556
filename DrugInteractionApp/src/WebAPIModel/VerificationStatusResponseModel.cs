/*
 * Public class carrying only the inherited IsValid and Error fields.
 */
namespace DrugInteractionApp.WebAPIModel
{
    public class VerificationStatusResponseModel : BaseResponseModel
    {
    }
}
