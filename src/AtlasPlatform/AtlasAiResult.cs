/*
 * Plain value type holding the result of one Atlas AI question, with its credit counts.
 */
namespace AtlasPlatform
{
    public struct AtlasAiResult
    {
        public bool Success;
        public string Reply;
        public int CreditsUsed;
        public int CreditsLeft;
        public string Error;
    }
}
