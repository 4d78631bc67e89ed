/*
 * Serializable catalog item that extends BaseVo with its type, the subscription duration unit and
 * multiplier, and a raw JSON copy. Like InboxVo, its ToString repeats the base fields itself, so a
 * change to BaseVo needs mirroring here.
 */
using System;
using System.Linq;
using System.Text;

namespace SamsungIap.Model
{
    [Serializable()]
    public class ItemVo : BaseVo
    {
        // required.
        public string mType;  // "subscription": Subscription item, "item": Non-consumable item, "consumable": Consumable item
        // for subscription item
        public string mSubscriptionDurationUnit;
        /// <summary>
        /// The multiplier is kept as a string, so any arithmetic on it needs parsing first.
        /// </summary>
        public string mSubscriptionDurationMultiplier;
		// save json string for library version management
		public string mJsonString;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[ItemVo] ");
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
            sb.Append("mSubscriptionDurationUnit: " + mSubscriptionDurationUnit + " ");
            sb.Append("mSubscriptionDurationMultiplier: " + mSubscriptionDurationMultiplier + " ");
			sb.Append("mJsonString: " + mJsonString + " ");


            return sb.ToString();
        }
    }
}
