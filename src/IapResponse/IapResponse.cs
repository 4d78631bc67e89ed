/*
 * Serializable data classes for a receipt response: Response holds a Result, and Result holds
 * status fields and a list of Product entries. Every class has an empty constructor and public
 * fields, so they can be filled by field-based deserialization. Each ToString builds a labelled
 * one-line description and nests the inner objects' ToString output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace IapResponse
{
	[Serializable]
	public class Status
	{
		public string code;
		public string message;
		public Status()
		{
		}
		public override string ToString () {
			System.Text.StringBuilder desc = new System.Text.StringBuilder("[Status] ");
			desc.Append ("code: "+code + " ");
			desc.Append ("message: " + message + " ");
			return desc.ToString();
		}
	}

	[Serializable]
	public class Result
	{
		public string message;
		public string code;
		public string txid;
		public string receipt;
		public int count;

		public List<Product> product;

		public Result()
		{
		}
		public override string ToString () {
			System.Text.StringBuilder desc = new System.Text.StringBuilder ("[Result] ");
			desc.Append ("message: " + message + " ");
			desc.Append ("code: " + code + " ");
			desc.Append ("txid: " + txid + " ");
			desc.Append ("receipt: " + receipt + " ");
			desc.Append ("count: " + count + " ");
			// A null product list is skipped, and each entry adds its own ToString text with no
			// separator.
			if (product != null) {
				foreach (Product p in product) {
					desc.Append (p.ToString());
				}
			}
			return desc.ToString();
		}
	}

	[Serializable]
	public class Response
	{
		public string api_version;
		public string identifier;
		public string method;

		public Result result;

		public Response()
		{
		}
		public override string ToString () {
			System.Text.StringBuilder desc = new System.Text.StringBuilder("[Response] ");
			desc.Append ("api_version: "+ api_version + " ");
			desc.Append ("identifier: "+ identifier + " ");
			desc.Append ("method: "+ method + " ");
			// A null result is left out of the description.
			if (result != null) { 
				desc.Append (" " + result.ToString ());
			}
			return 	desc.ToString();
		}
	}



}
