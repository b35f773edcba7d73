/*
 * Wraps Aliyun OSS access for the scanner. Static settings hold the endpoint, credentials and
 * bucket, and the two factory methods build an OssClient from them. The put, get and exists
 * helpers take that client and always address the bucket in bucketName. Every helper swallows
 * exceptions and reports failure as null, false or an empty string, so callers must check return
 * values. DeAESStr turns a hex string into bytes and hands them to DeAES, which derives an AES key
 * from a pass phrase and decrypts the bytes to UTF-8 text.
 */
using System;
using System.Text;
using System.IO;
using Aliyun.OSS;
using System.Windows.Forms;

namespace HTTPScan
{
    /// <summary>
    /// All members are static, so a setting changed at runtime affects every later client and call.
    /// </summary>
    class aloss
    {
        /// <summary>
        /// Public endpoint; newossclient always uses it, and newossclientEx uses it only when
        /// innerendpoint is empty.
        /// </summary>
        public static String endpoint = "oss-cn-qingdao.aliyuncs.com";
        /// <summary>
        /// newossclientEx prefers this one whenever it is not empty; an empty string falls back to
        /// endpoint.
        /// </summary>
        public static String innerendpoint = "oss-cn-qingdao.aliyuncs.com";
        public static String accessKeyId = "YOUR_ACCESS_KEY_ID";
        public static String accessKeySecret = "YOUR_ACCESS_KEY_SECRET";
        //用于上传的秘钥
        public static String accessKeySecretm = "";
        public static String bucketName = "your-bucket-name";
        //文件放置目录
        public static String ossprename = "Examimg";
        public static String sfwqlx = "1";
        public static Aliyun.OSS.OssClient oclient = null;
        //创建ossclient
        public static Aliyun.OSS.OssClient newossclient()
        {
            // Any constructor exception yields null, so a caller must test for null before passing
            // the client to the helpers below.
            try
            {
                Aliyun.OSS.OssClient client = new Aliyun.OSS.OssClient(endpoint, accessKeyId, accessKeySecret);
                return client;
            }catch
            {
                return null;
            }
            
        }

        //创建oss上传下载session
        public static Aliyun.OSS.OssClient newossclientEx()
        {
            Aliyun.OSS.OssClient client = null;
            try
            {
                if (innerendpoint == "")
                {
                    client = new Aliyun.OSS.OssClient(endpoint, accessKeyId, accessKeySecret);
                }
                else
                {
                    client = new Aliyun.OSS.OssClient(innerendpoint, accessKeyId, accessKeySecret);
                }
            }
            catch
            {
                return null;
            }
            return client;
        }

        /// <summary>
        /// Uploads the local file at localFilename under key objectName in bucketName. It returns
        /// true only when PutObject returns without throwing; any exception, OSS or otherwise,
        /// becomes false.
        /// </summary>
        public static bool ossputfile(Aliyun.OSS.OssClient client,String objectName, String localFilename)
        {
            try
            {
                client.PutObject(bucketName, objectName, localFilename);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Streams the object into downloadFilename, creating or truncating it, in chunks of up to
        /// 4096 bytes. Any failure yields false, and a partly written file may then remain on disk.
        /// </summary>
        public static bool ossgetfile(Aliyun.OSS.OssClient client,String objectName, String downloadFilename)
        {
            try
            {
                OssObject obj = client.GetObject(bucketName, objectName);
                using (Stream requestStream = obj.Content)
                {
                    using (FileStream fs = File.Open(downloadFilename, FileMode.Create))
                    {
                        int length = 4096;
                        byte[] buf = new byte[length];
                        // Copies until Read returns 0; that final pass writes zero bytes, so
                        // nothing extra reaches the file.
                        do
                        {
                            length = requestStream.Read(buf, 0, length);
                            fs.Write(buf, 0, length);
                        } while (length != 0);
                        fs.Close();
                    }
                }
                return true;
            }
            catch (Aliyun.OSS.Common.OssException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        //判断oss中文件是否存在
        public static bool ossfileExist(Aliyun.OSS.OssClient client,String objectName)
        {
            // Any exception also returns false, so a network or credential failure looks the same
            // as a missing object.
            try
            {
                Boolean exist = client.DoesObjectExist(bucketName, objectName);
                return exist;
            }
            catch (Aliyun.OSS.Common.OssException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the key with a SHA1PRNG seeded by the ASCII bytes of key and a 128-bit AES
        /// KeyGenerator drawing from it. Seeded before first use, that generator's output depends
        /// only on the seed, so one pass phrase gives one 16-byte key. Content is then decrypted as
        /// AES-ECB with PKCS7 padding and read as UTF-8; bad padding throws here.
        /// </summary>
        public static String DeAES(byte[] content, String key)
        {
            javax.crypto.KeyGenerator keygen = javax.crypto.KeyGenerator.getInstance("AES");
            java.security.SecureRandom random = java.security.SecureRandom.getInstance("SHA1PRNG");
            random.setSeed(System.Text.Encoding.ASCII.GetBytes(key));
            keygen.init(128, random);
            javax.crypto.SecretKey original_key = keygen.generateKey();
            byte[] raw = ((java.security.Key)original_key).getEncoded();
            using (var rijndaelManaged = new System.Security.Cryptography.AesCryptoServiceProvider{ Key = raw, Mode = System.Security.Cryptography.CipherMode.ECB, Padding = System.Security.Cryptography.PaddingMode.PKCS7 })
            using (var transform = rijndaelManaged.CreateDecryptor())
            {
                var resultArray = content;
                var result = transform.TransformFinalBlock(resultArray, 0, resultArray.Length);
                rijndaelManaged.Clear();
                return System.Text.Encoding.UTF8.GetString(result);
            }
        }

        public static string DeAESStr(String str, String key)
        {
            // Decodes two hex digits per byte, high digit first: "4A" gives 4*16+10 = 74. An odd
            // trailing character is ignored because Length/2 rounds down. A non-hex character
            // throws from int.Parse, outside the try below.
            var bytes = new Byte[str.Length / 2];
            for (var index = 0; index < str.Length / 2; index++)
            {
                var byteChar1 = int.Parse(str.Substring(index * 2, 1), System.Globalization.NumberStyles.HexNumber);
                var byteChar2 = int.Parse(str.Substring(index * 2 + 1, 1), System.Globalization.NumberStyles.HexNumber);
                bytes[index] = (byte)((byteChar1 * 16) + byteChar2);
            }
            // Only decryption errors are turned into an empty string.
            try
            {
                return DeAES(bytes, key);
            }
            catch
            {
                return "";
            }
        }
    }
}
