/*
 * Computes MD5 digests of a file on disk, an open stream, or a slice of a byte array, and returns
 * each as an uppercase hexadecimal string. All three overloads hash with MD5CryptoServiceProvider
 * and pass the 16-byte digest to ByteArrayToHexString, so every result is 32 characters long.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace galroTia
{
    public static class MD5Helper
    {
        //文件
        public static string CretaeMD5(string fileName)
        {
            string md5Str = string.Empty;
            try
            {
                // FileShare.Read lets other readers open the file while it is hashed; a missing
                // file or a write lock raises an exception that is rethrown to the caller.
                using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

                    byte[] bytes = md5.ComputeHash(fs);

                    md5Str = ByteArrayToHexString(bytes);
                }
            }
            catch (Exception ex)
            {
                // Rethrowing with throw ex resets the stack trace; the stream is closed by then.
                throw ex;
            }
            return md5Str;
        }
        //流
        public static string CretaeMD5(Stream stream)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            // Hashing starts at the stream's current position and reads to its end, so a partly
            // read stream yields the digest of its remainder only.
            byte[] bytes = md5.ComputeHash(stream);

            string md5Str = ByteArrayToHexString(bytes);
            return md5Str;
        }
        //数组
        public static string CretaeMD5(byte[] buffer, int offset, int count)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            byte[] bytes = md5.ComputeHash(buffer, offset, count);

            string md5Str = ByteArrayToHexString(bytes);
            return md5Str;
        }

        private static string ByteArrayToHexString(byte[] values)
        {
            StringBuilder s = new StringBuilder();

            foreach (byte value in values)
            {
                // X2 gives two uppercase digits per byte, so 0x0A becomes "0A" rather than "A".
                s.AppendFormat("{0:X2}", value);
            }
            return s.ToString();
        }
    }
}
