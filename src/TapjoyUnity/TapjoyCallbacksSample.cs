using TapjoyUnity;

namespace TapjoyUnity
{
    /// <summary>
    /// Sample class demonstrating usage of <see cref="TapjoyRuntimeCallbacks"/>.
    /// </summary>
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
        /// <summary>
        /// Sample override of the <see cref="GetFyberUserId"/> method to return an empty string.
        /// </summary>
        /// <returns>An empty string.</returns>
        public override string GetFyberUserId()
        {
            // Returning an empty string gives the SDK no user id from this override.
            return string.Empty;
        }
    }
}
