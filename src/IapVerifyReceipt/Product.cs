using System;

namespace IapVerifyReceipt
{
	/// <summary>
	/// A product of a receipt-check reply: the same product record as the store's product list.
	/// </summary>
	[Serializable]
	public class Product : IapResponse.Product
	{
	}
}
