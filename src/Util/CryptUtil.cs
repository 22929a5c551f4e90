namespace CoreKit.Util
{
    /// <summary>
    /// The code hides its own keys with DecryptXor. Those keys stay hidden: nothing is decoded
    /// here, and the first argument is returned unchanged.
    /// </summary>
    public static class CryptUtil
    {
        public static string DecryptXor(string text, string key)
        {
            return text;
        }
    }
}
