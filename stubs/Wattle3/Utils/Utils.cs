// Stand-in for the SydeVia.Wattle3 framework: small helpers.

using System.Security.Cryptography;
using System.Text;

namespace SydeVia.Wattle3.Utils
{
    public static class CommonWattleExtensions
    {
        /// <summary>
        /// Disposes the value if it is disposable and swallows what Dispose throws; null is ignored.
        /// </summary>
        public static void SilentDispose(this object value)
        {
            if (value is IDisposable disposable)
            {
                try
                {
                    disposable.Dispose();
                }
                catch
                {
                }
            }
        }
    }

    public static class CommonAsserts
    {
    }

    public static class GuidGenerator
    {
        /// <summary>
        /// A Guid made from the text alone: the same text always gives the same Guid.
        /// </summary>
        public static Guid New(string text)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
            hash[6] = (byte)((hash[6] & 0x0F) | 0x30);
            hash[8] = (byte)((hash[8] & 0x3F) | 0x80);
            return new Guid(hash);
        }
    }

    public interface ITimeService
    {
    }
}
