/*
 * Serializable error record with request id, error code and message as strings. ToString joins
 * them into one labelled line for logging.
 */
using System;
using System.Linq;
using System.Text;
namespace IapError
{
	[Serializable]
	public class Error {
		public string requestId;
		public string errorCode;
		public string errorMessage;
		public Error()
		{
		}
		public override string ToString () {
			System.Text.StringBuilder desc = new System.Text.StringBuilder("[Error] ");
			desc.Append ("requestId: "+requestId + " ");
			desc.Append ("errorCode: "+errorCode + " ");
			desc.Append ("errorMessage: " + errorMessage + " ");
			return desc.ToString();
		}
	}
}
