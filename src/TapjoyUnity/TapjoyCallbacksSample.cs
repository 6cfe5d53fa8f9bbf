/*
 * Returns an empty user ID to the Tapjoy runtime callbacks.
 */
using UnityEngine;

namespace TapjoyUnity
{
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
        public override string GetFyberUserId ()
        {
            return string.Empty;
        }
    }
}
