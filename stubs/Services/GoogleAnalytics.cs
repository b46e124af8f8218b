// Stands in for Stan's Assets Google Analytics (SA.Analytics.Google), which is absent: every call does nothing.
namespace SA.Analytics.Google
{
    public static class Manager
    {
        private static readonly Client client = new Client();

        public static Client Client { get { return client; } }

        public static void StartTracking()
        {
        }
    }

    public class Client
    {
        public void SendEventHit(string category, string action, string label = null, int value = -1, bool interactionHit = true)
        {
        }

        public void SetCustomDimension(int index, string value)
        {
        }

        public void SendSocialHit(string action, string network, string target)
        {
        }
    }
}
