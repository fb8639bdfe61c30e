// Stand-in for the host's branding settings: it holds none, so every lookup gives its default.
namespace UC.Common.Branding
{
    public class Branding
    {
        public static Branding Current { get; } = new Branding();

        public string TryGetStringOrDefault(string key, string defaultValue)
        {
            return defaultValue;
        }
    }
}
