// Stand-in for the maker's licence crypto library (Dec.Enc), which is not to be had.
// It decrypts and encrypts nothing: every call refuses, so no licence key passes the check.
using System;

namespace Dec
{
    public class Enc
    {
        public string DesDecrypt(string cipherText)
        {
            throw new NotSupportedException("Dec.Enc stand-in: licence decryption is not available");
        }

        public string DesEncrypt(string plainText)
        {
            throw new NotSupportedException("Dec.Enc stand-in: licence encryption is not available");
        }
    }
}
