/*
 * Stores in the global model whether the game connection is lost.
 */
using ZalmeNo;

namespace SolreTec
{
    public static class DisconnectMessage
    {
        public static void SetDisconnect(bool disconnected)
        {
            Settings.Model.Set("Disconnected", disconnected);
        }
    }
}
