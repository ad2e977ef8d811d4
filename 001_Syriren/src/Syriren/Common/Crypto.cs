namespace Syriren.Common
{   
    using Syriren.Audio;
    using Android.Content;
    using Android.Views;
    
    public static class Crypto
    {
        /// <summary>
        /// Magical method to get a crypto key. Its much better than hard-coding it as you can pull it together in x number of ways.
        /// </summary>
        public static byte[] GetCryptoKey()
        {
            return new byte[] { Cryptable[43], Cryptable[243], Cryptable[199], Cryptable[1], Cryptable[200], Cryptable[123], Cryptable[101], Cryptable[87] };
        }

        public static byte[] Cryptable = new byte[256];
    };
}
