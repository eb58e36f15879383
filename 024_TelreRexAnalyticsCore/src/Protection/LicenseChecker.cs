/*
 * Checks a license file and returns its body only if the signature verifies. The bytes are
 * gzip-decompressed and read as text with this layout: a fixed header line, a blank line, a Base64
 * signature line, another blank line, then the body. The body's UTF-8 bytes are hashed with SHA-1,
 * and the hash is checked against the signature using the DSA public key in XmlPublicParameters.
 * Every failed check throws, so callers must catch.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace TelreRex.Analytics.Core.Protection
{
    internal static class LicenseChecker
    {
        private static readonly string XmlPublicParameters =
            @"<DSAKeyValue><P>pzNj7U9ciOANU0z5qJ+CBb4a+05JtbOjov0xKRdY3hl5rzBKwdH3Za27uTlPvbbec5lMouanhP2fdLDNjS4EEwrjqRSiGVIKR4LqpfRPzXfICCWY/XG2+2twCOnElyS+COc8QbLQ4sofAx3nmH/dNC57/e8as75pq3py/5J/SS0=</P><Q>+amwIx82xW970s7EwUie3z5XCUc=</Q><G>KtWBAVEP3J42arj2+WenrQtadZrtAQUd5TIGnG0ruSVLA/JB7rwKy0maASORC4k/Hh48uiRCHn9CND4mq/6yU6q+Q6EeNuQn7e6vHo0ZjtIRCRYFjfkJtZB2zujNYd5VTUwVXtBPE4XPJEF+MDEMQQObELS7/nlc6uG++2CjbmQ=</G><Y>Hsalxe7/rtvfz6IkQ8WzlVYzlwANoAuKGWGK8L5o8luaSLAcq+nqhS2TAb56mrc6Qvb/L+ATWOJIYaLtURW/LUQnloZZ12oZjXrwBIU+DUYN5Q1x5otnyToeX1Qym3XBmpC761Tw0CqzRUPUuL17VCAlYH6KC3g1NdMp/IqhjoE=</Y><Seed>Wbd0tJncExzskf2SGqTRKX7YPWQ=</Seed><PgenCounter>Ig==</PgenCounter></DSAKeyValue>";

        public static string GetLicenseText(byte[] licenseBytes)
        {
            byte[] signature;
            string text;

            using (var uncompressedStream = new MemoryStream(licenseBytes))
            using (var compressedStream = new GZipStream(uncompressedStream, CompressionMode.Decompress))
            using (var sr = new StreamReader(compressedStream))
            {
                // ReadLine returns null at the end of the stream, so an empty or truncated stream
                // fails this exact, case-sensitive header match.
                if (sr.ReadLine() != "TelreRex Analytics License")
                {
                    throw new Exception("Not verified!");
                }

                // The separator lines only need to be blank or whitespace; a stream that ends here
                // also passes, because null counts as blank.
                if (!string.IsNullOrWhiteSpace(sr.ReadLine()))
                {
                    throw new Exception("Not verified!");
                }

                var signatureText = sr.ReadLine();
                if (string.IsNullOrWhiteSpace(signatureText))
                {
                    throw new Exception("Not verified!");
                }

                // Throws FormatException if the line is not valid Base64.
                signature = Convert.FromBase64String(signatureText);

                if (!string.IsNullOrWhiteSpace(sr.ReadLine()))
                {
                    throw new Exception("Not verified!");
                }

                text = sr.ReadToEnd();

                if (string.IsNullOrWhiteSpace(signatureText))
                {
                    throw new Exception("Not verified!");
                }
            }

            if (!Verify(text, signature, XmlPublicParameters))
            {
                throw new Exception("Not verified!");
            }

            return text;
        }

        /// <summary>
        /// The signature must cover the SHA-1 hash of exactly the UTF-8 bytes of the body as
        /// decoded here, including any trailing newlines, or verification returns false.
        /// </summary>
        private static bool Verify(string text, byte[] signature, string publicParameters)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            byte[] hash;

            using (var sha = SHA1.Create())
            {
                hash = sha.ComputeHash(data);
            }

            using (var dsa = DSA.Create())
            {
                dsa.FromXmlString(publicParameters);
                return dsa.VerifySignature(hash, signature);
            }
        }
    }
}
