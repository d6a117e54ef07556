/*
 * Holds the outcome of one action: success flag, error text, the next required action and whether
 * verification is needed. SetAction overwrites all four together, defaulting to failure.
 */
namespace DrugInteractionApp
{
	public struct ActionToPerform
	{
		public RequiredAction ActionDetail
		{ 
			get;
			set; 
		}
		public bool IsSuccessful
		{
			get;
			set;
		}
		public string Error
		{
			get;
			set;
		}
		public bool IsVerificationRequired
		{
			get;
			set;
		}

		public void SetAction (bool isSuccessful = false, string error = "", RequiredAction actionDetail = RequiredAction.None, bool isVerificationRequired = false)
		{
			IsSuccessful = isSuccessful;
			Error = error;
			ActionDetail = actionDetail;
			IsVerificationRequired = isVerificationRequired;
		}
	}
}
