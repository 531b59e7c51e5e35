/*
 * Exposes the PDV version as a constant that callers compile in.
 */
namespace PDV.Domain
{
    public static class CurrentVersionPDV
    {
        public const string CurrentVersion = "1.0.5";
    }
}
