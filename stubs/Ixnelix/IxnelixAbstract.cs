// Stand-in for the Ixnelix platform SDK (namespace Ixnelix.Abstract): the base of the game's
// per-store payment wrappers. The game hands wrappers of this base and of the FunPlus one to the
// same places (CustomDefine.PaymentWrapper), so this one derives from the FunPlus base.
namespace Ixnelix.Abstract
{
    public abstract class BasePaymentWrapper : Funplus.Abstract.BasePaymentWrapper
    {
    }
}
