using System;
using System.Net;
using System.Net.Http;

namespace DrugInteractionApp
{
	public class HttpValidator
	{
		/// <summary>
		/// Only these five codes count as server errors; a 4xx such as 404 falls through to the
		/// connection message.
		/// </summary>
		public bool IsServerError(HttpStatusCode statusCode)
		{
			if (statusCode == HttpStatusCode.InternalServerError ||
				statusCode == HttpStatusCode.NotImplemented ||
				statusCode == HttpStatusCode.ServiceUnavailable ||
				statusCode == HttpStatusCode.HttpVersionNotSupported ||
				statusCode == HttpStatusCode.MethodNotAllowed)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The main message is the server-error text; otherwise the connection text. Both end with
		/// the "Details" text when an error is given.
		/// </summary>
		public string GetError(string error, bool isMainMessage = false)
		{
			string msg = string.IsNullOrEmpty(error)? "": string.Format ("{0}Details:{0}{1}", Environment.NewLine, error);

			if (isMainMessage)
			{
				return string.Format ("Request can't be processed at the moment.{0}Please Try Later.{1}",Environment.NewLine, msg);
			}

			return string.Format ("Internet connection failed.{0}Make sure you are connected to Internet.{1}",Environment.NewLine, msg);
		}
	}
}
