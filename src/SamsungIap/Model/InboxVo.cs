/*
 * Serializable inbox record that extends BaseVo with the entry type, payment and purchase ids,
 * purchase date, subscription end date and a raw JSON copy. Its ToString writes out the base
 * fields itself rather than calling BaseVo's version, so a field added to BaseVo must also be
 * added here to appear in the log.
 */
using System;
using System.Linq;
using System.Text;

namespace SamsungIap.Model
{
    // SamsungIAP INBOX
    [Serializable()]
    public class InboxVo : BaseVo
    {
        // required.
        public string mType; // "subscription": Subscription Inbox, "item": Non-consumable item Inbox, "consumable": Consumable item Inbox
        /// <summary>
        /// The payment id and purchase id are separate string fields, and both are printed in the
        /// log dump.
        /// </summary>
        public string mPaymentId;
        public string mPurchaseId;
        public string mPurchaseDate;
        // for subscription inbox
        public string mSubscriptionEndDate;
        // save json string for library version management
        public string mJsonString;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[InboxVo] ");
            sb.Append("mItemId: " + mItemId + " ");
            sb.Append("mItemName: " + mItemName + " ");
            sb.Append("mItemPrice: " + mItemPrice + " ");
            sb.Append("mItemPriceString: " + mItemPriceString + " ");
            sb.Append("mCurrencyUnit: " + mCurrencyUnit + " ");
            sb.Append("mCurrencyCode: " + mCurrencyCode + " ");
            sb.Append("mItemDesc: " + mItemDesc + " ");
            sb.Append("mItemImageUrl: " + mItemImageUrl + " ");
            sb.Append("mItemDownloadUrl: " + mItemDownloadUrl + " ");
            sb.Append("mType: " + mType + " ");
            sb.Append("mPaymentId: " + mPaymentId + " ");
            sb.Append("mPurchaseId: " + mPurchaseId + " ");
            sb.Append("mPurchaseDate: " + mPurchaseDate + " ");
            sb.Append("mJsonString: " + mJsonString + " ");

            return sb.ToString();
        }
    }
}
