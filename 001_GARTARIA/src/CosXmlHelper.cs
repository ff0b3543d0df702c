/*
 * Lazily builds one Tencent Cloud COS client and caches it in a static property. The first
 * GetCosXml call sets a fixed default region, decrypts the stored key pair and wraps it in a
 * credential provider, and later calls return the cached client.
 */
using COSXML;

using COSXML.Auth;

using syralix;

namespace GARTARIA;

public class CosXmlHelper
{
    private static CosXml _cosXml { get; set; }
    public static CosXml GetCosXml()
    {
        if (_cosXml is not null) return _cosXml;

        CosXmlConfig config = new CosXmlConfig.Builder()
                              .SetRegion("ap-chengdu") // 设置一个默认的存储桶地域
                              .Build();  // 创建 CosXmlConfig 对象

        string secretId = AES128.Decryption("<encrypted-secret-id>"); // 永久密钥 SecretId
        string secretKey = AES128.Decryption(""); // 永久密钥 SecretKey
        long durationSecond = 600;  // 临时密钥有效时长，单位是秒
        QCloudCredentialProvider qCloudCredentialProvider =
            new DefaultQCloudCredentialProvider(secretId, secretKey, durationSecond);
        _cosXml = new CosXmlServer(config, qCloudCredentialProvider);
        return _cosXml;
    }
}
