using System;

namespace IapResponse
{
	/// <summary>
	/// One product of the store's product list: its id, its name and its price in won.
	/// </summary>
	[Serializable]
	public class Product
	{
		public string id;
		public string name;
		public double price;

		public Product()
		{
		}

		public override string ToString () {
			System.Text.StringBuilder desc = new System.Text.StringBuilder("[Product] ");
			desc.Append ("id: " + id + " ");
			desc.Append ("name: " + name + " ");
			desc.Append ("price: " + price + " ");
			return desc.ToString();
		}
	}
}
