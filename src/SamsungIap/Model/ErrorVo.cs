/*
 * Serializable error record holding a numeric code, a message and extra text. ToString prints all
 * three on one line after an "[ErrorVo] " prefix.
 */
using System;
using System.Linq;
using System.Text;

namespace SamsungIap.Model
{
    [Serializable()]
    public class ErrorVo
    {
        public int mErrorCode;
        public string mErrorString;
        public string mExtraString;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[ErrorVo] ");
            sb.Append("mErrorCode: " + mErrorCode + " ");
            sb.Append("mErrorString: " + mErrorString + " ");
            sb.Append("mExtraString: " + mExtraString + " ");

            return sb.ToString();
        }
    }
}
