/*
 * Holds the sign-in result: user id, email, subscription type and expiry, and the full-data flag.
 */
using System;

namespace DrugInteractionApp
{
	public class LogInResponseModel
	{

		public string Email{ get; set; }

		public int UserId { get; set; }

		public string SubscriptionType { get; set; }

		public DateTime SubscriptionExpiry { get; set; }

		public bool IsFullDataSubscribed { get; set; }
	}
}
