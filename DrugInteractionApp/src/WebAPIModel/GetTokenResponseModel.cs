/*
 * Token id text with an optional expiry; ExpiryDate may be null.
 */
using System;
namespace DrugInteractionApp.WebAPIModel
{
    public class GetTokenResponseModel:BaseResponseModel
    {
        public string TokenId { get; set; }

        public DateTime? ExpiryDate { get; set; }
    }
}
