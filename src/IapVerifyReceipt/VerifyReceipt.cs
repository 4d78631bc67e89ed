/*
 * Serializable receipt verification result with an integer status, detail, message, count and a
 * list of Product entries. ToString builds one labelled line and appends each product's own
 * description when the list is not null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace IapVerifyReceipt
{
	[Serializable]
	public class VerifyReceipt
	{
		public int status;
		public string detail;
		public string message;
		public int count;
		public List<Product> product;
		public VerifyReceipt()
		{
		}
		public override string ToString () {
			System.Text.StringBuilder desc = new System.Text.StringBuilder("[VerifyReceipt] ");
			desc.Append ("status: "+status + " ");
			desc.Append ("detail: "+detail + " ");
			desc.Append ("message: " + message + " ");
			desc.Append ("count: " + count + " ");
			if (product != null) {
				foreach (Product p in product) {
					desc.Append (p.ToString());
				}
			}
			return desc.ToString();
		}
	}
}
