/*
 * Serializable verification result. Unlike the other value objects it does not extend BaseVo, and
 * it keeps the payment amount as a string. ToString gives a one-line log form.
 */
using System;
using System.Linq;
using System.Text;


namespace SamsungIap.Model
{
    [Serializable()]
    public class VerificationVo
    {
        public string mItemId;
        public string mItemName;
        public string mItemDesc;
        public string mPurchaseDate;
        public string mPaymentId;
        public string mPaymentAmount;
        public string mStatus;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[VerificationVo] ");
            sb.Append("mItemId: " + mItemId + " ");
            sb.Append("mItemName: " + mItemName + " ");
            sb.Append("mItemDesc: " + mItemDesc + " ");
            sb.Append("mPurchaseDate: " + mPurchaseDate + " ");
            sb.Append("mPaymentId: " + mPaymentId + " ");
            sb.Append("mPaymentAmount: " + mPaymentAmount + " ");
            sb.Append("mStatus: " + mStatus + " ");

            return sb.ToString();
        }
    }
}
