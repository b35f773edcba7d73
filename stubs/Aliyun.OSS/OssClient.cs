// Stands for the Aliyun OSS .NET SDK (Aliyun.OSS): objects kept in a local folder oss/<bucket>/ beside the program.
using System;
using System.IO;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private readonly string root;

        /// <summary>
        /// The endpoint and both keys are ignored here; the SDK's client sends signed requests to
        /// that endpoint, while this one only fixes a local root folder.
        /// </summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "oss");
        }

        private string ObjectPath(string bucketName, string key)
        {
            return Path.Combine(root, bucketName, key.Replace('\\', '/'));
        }

        public void PutObject(string bucketName, string key, string fileToUpload)
        {
            string path = ObjectPath(bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(fileToUpload, path, true);
        }

        public OssObject GetObject(string bucketName, string key)
        {
            string path = ObjectPath(bucketName, key);
            if (!File.Exists(path))
                throw new Common.OssException("NoSuchKey: " + key);
            return new OssObject { Content = File.OpenRead(path) };
        }

        public bool DoesObjectExist(string bucketName, string key)
        {
            return File.Exists(ObjectPath(bucketName, key));
        }
    }

    public class OssObject
    {
        public Stream Content { get; set; }
    }
}

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public OssException(string message) : base(message) { }
    }
}
