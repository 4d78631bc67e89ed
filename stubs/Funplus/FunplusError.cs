// Stand-in for the FunPlus platform SDK (namespace Funplus): the error the SDK hands to the
// game's failure callbacks.
namespace Funplus
{
    public class FunplusError
    {
        readonly int code;
        readonly string msg;
        readonly string localizedMsg;

        public FunplusError(int code, string msg, string localizedMsg)
        {
            this.code = code;
            this.msg = msg;
            this.localizedMsg = localizedMsg;
        }

        public string ErrorLocalizedMsg { get { return localizedMsg; } }

        public string GetErrorMsg() { return msg; }

        public string GetErrorLocalizedMsg() { return localizedMsg; }

        public override string ToString()
        {
            return "FunplusError " + code + ": " + msg;
        }
    }
}
