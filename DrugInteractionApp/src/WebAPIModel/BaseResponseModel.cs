/*
 * Abstract base giving each response model an IsValid flag and Error text.
 */
namespace DrugInteractionApp.WebAPIModel
{
    public abstract class BaseResponseModel
    {
        public bool IsValid { get; set; }

        public string Error { get; set; }
    }
}
