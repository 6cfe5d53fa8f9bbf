// Stand-in for the Tapjoy SDK's TapjoyUnity.TapjoyRuntimeCallbacks (base of TapjoyCallbacksSample).
namespace TapjoyUnity
{
    public abstract class TapjoyRuntimeCallbacks
    {
        public abstract string GetFyberUserId();
    }
}
