/*
 * Holds the item fields shared by the Samsung IAP value objects. ToString gives a one-line log
 * dump such as "[BaseVo] mItemId: x mItemName: y ...", with a space after each value.
 */
using System;
using System.Linq;
using System.Text;

namespace SamsungIap.Model
{
    [Serializable()]
    public class BaseVo
    {
        public string mItemId;
        public string mItemName;
        /// <summary>
        /// This is the numeric price. mItemPriceString holds a separate text form of it.
        /// </summary>
        public double mItemPrice;
        public string mItemPriceString;
        public string mCurrencyUnit;
        public string mCurrencyCode;
        public string mItemDesc;
        public string mItemImageUrl;
        public string mItemDownloadUrl;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[BaseVo] ");
            sb.Append("mItemId: " + mItemId + " ");
            sb.Append("mItemName: " + mItemName + " ");
            sb.Append("mItemPrice: " + mItemPrice + " ");
            sb.Append("mItemPriceString: " + mItemPriceString + " ");
            sb.Append("mCurrencyUnit: " + mCurrencyUnit + " ");
            sb.Append("mCurrencyCode: " + mCurrencyCode + " ");
            sb.Append("mItemDesc: " + mItemDesc + " ");
            sb.Append("mItemImageUrl: " + mItemImageUrl + " ");
            sb.Append("mItemDownloadUrl: " + mItemDownloadUrl + " ");

            return sb.ToString();
        }
    }
}
