/*
 * Serializable purchase result that extends BaseVo with the payment and purchase ids, purchase
 * date, a verify URL and a raw JSON copy. ToString lists the base fields and then these, on one
 * line.
 */
using System;
using System.Linq;
using System.Text;

namespace SamsungIap.Model
{
    [Serializable()]
    public class PurchaseVo : BaseVo
    {
        // required.
        public string mPaymentId;
        public string mPurchaseId;
        public string mPurchaseDate;
        /// <summary>
        /// The verify URL is a plain string field printed in the log dump.
        /// </summary>
        public string mVerifyUrl;
		// save json string for library version management
		public string mJsonString;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[PurchaseVo] ");
            sb.Append("mItemId: " + mItemId + " ");
            sb.Append("mItemName: " + mItemName + " ");
            sb.Append("mItemPrice: " + mItemPrice + " ");
            sb.Append("mItemPriceString: " + mItemPriceString + " ");
            sb.Append("mCurrencyUnit: " + mCurrencyUnit + " ");
            sb.Append("mCurrencyCode: " + mCurrencyCode + " ");
            sb.Append("mItemDesc: " + mItemDesc + " ");
            sb.Append("mItemImageUrl: " + mItemImageUrl + " ");
            sb.Append("mItemDownloadUrl: " + mItemDownloadUrl + " ");
            sb.Append("mPaymentId: " + mPaymentId + " ");
            sb.Append("mPurchaseId: " + mPurchaseId + " ");
            sb.Append("mPurchaseDate: " + mPurchaseDate + " ");
            sb.Append("mVerifyUrl: " + mVerifyUrl + " ");
			sb.Append("mJsonString: " + mJsonString + " ");

            return sb.ToString();
        }

    }
}
