/*
 * Stand-in for Tencent.QCloud.Cos.Sdk (COSXML), the client of a cloud store; only the members GARTARIA
 * calls. The cloud object store can't be had, so each object is kept as a file in a folder per bucket
 * under a local folder: the setting COSXML_LOCAL_FOLDER (an environment variable), a temp folder by
 * default. Region and credentials mean nothing to that folder and are not kept.
 */
using System.IO;
using COSXML.Auth;
using COSXML.CosException;
using COSXML.Model.Object;

namespace COSXML
{
    public class CosXmlConfig
    {
        public class Builder
        {
            public Builder SetRegion(string region) => this;

            public CosXmlConfig Build() => new();
        }
    }

    public interface CosXml
    {
        FileInfo PutObject(PutObjectRequest request);

        FileInfo HeadObject(HeadObjectRequest request);
    }

    public class CosXmlServer : CosXml
    {
        private readonly string folder = Environment.GetEnvironmentVariable("COSXML_LOCAL_FOLDER") ?? Path.Combine(Path.GetTempPath(), "cosxml");

        public CosXmlServer(CosXmlConfig config, QCloudCredentialProvider credentialProvider) { }

        /// <summary>
        /// Copies the source file into the bucket's folder under its key, reporting the bytes copied.
        /// </summary>
        public FileInfo PutObject(PutObjectRequest request)
        {
            if (!File.Exists(request.SrcPath))
            {
                throw new CosClientException($"上传文件不存在：{request.SrcPath}");
            }
            var target = ObjectFile(request);
            target.Directory!.Create();
            using (var source = File.OpenRead(request.SrcPath))
            using (var copy = target.Create())
            {
                var buffer = new byte[81920];
                long completed = 0;
                int read;
                while ((read = source.Read(buffer)) > 0)
                {
                    copy.Write(buffer, 0, read);
                    completed += read;
                    request.ProgressCallback?.Invoke(completed, source.Length);
                }
            }
            target.Refresh();
            return target;
        }

        public FileInfo HeadObject(HeadObjectRequest request)
        {
            var target = ObjectFile(request);
            return target.Exists ? target : throw new CosServerException($"对象不存在：{request.Bucket}/{request.Key}");
        }

        private FileInfo ObjectFile(ObjectRequest request) => new(Path.Combine(folder, request.Bucket, request.Key));
    }
}

namespace COSXML.Auth
{
    public abstract class QCloudCredentialProvider { }

    public class DefaultQCloudCredentialProvider : QCloudCredentialProvider
    {
        public DefaultQCloudCredentialProvider(string secretId, string secretKey, long durationSecond) { }
    }
}

namespace COSXML.Model.Object
{
    public abstract class ObjectRequest
    {
        protected ObjectRequest(string bucket, string key)
        {
            Bucket = bucket;
            Key = key;
        }

        public string Bucket { get; }

        public string Key { get; }
    }

    public class PutObjectRequest : ObjectRequest
    {
        public PutObjectRequest(string bucket, string key, string srcPath) : base(bucket, key) => SrcPath = srcPath;

        public string SrcPath { get; }

        internal Action<long, long>? ProgressCallback { get; private set; }

        public void SetCosProgressCallback(Action<long, long> progressCallback) => ProgressCallback = progressCallback;
    }

    public class HeadObjectRequest : ObjectRequest
    {
        public HeadObjectRequest(string bucket, string key) : base(bucket, key) { }
    }
}

namespace COSXML.CosException
{
    public class CosClientException : Exception
    {
        public CosClientException(string message) : base(message) { }
    }

    public class CosServerException : Exception
    {
        public CosServerException(string message) : base(message) { }
    }
}
