/*
 * Returns a per-machine GUID, cached in a static field after the first call and stored
 * AES-encrypted in a file under the common application data folder. A file that cannot be
 * decrypted or parsed is replaced with a freshly generated GUID.
 */
using System;
using System.IO;

namespace syralix
{
    public class SystemId
    {
        private static Guid _systemId;

        public static Guid Get()
        {
            // An empty GUID marks the value as not yet loaded.
            if (_systemId == Guid.Empty)
            {
                // The file name is the MD5 hex of a fixed string, so every user of the library
                // finds the same file.
                var fileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\syralix\" + MD5.Encryption("syralix") + ".si";
                if (File.Exists(fileName))
                {
                    var text = File.ReadAllText(fileName);
                    try
                    {
                        if (Guid.TryParse(AES128.Decryption(text), out var sid))
                        {
                            _systemId = sid;
                        }
                        else
                        {
                            text = Guid.NewGuid().ToString();
                            File.WriteAllText(fileName, AES128.Encryption(text));
                            _systemId = new Guid(text);
                        }
                    }
                    catch
                    {
                        // Reached when the Base64 or decryption step throws, so damaged content is
                        // overwritten instead of being passed on.
                        text = Guid.NewGuid().ToString();
                        File.WriteAllText(fileName, AES128.Encryption(text));
                        _systemId = new Guid(text);
                    }
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    var text = Guid.NewGuid().ToString();
                    File.WriteAllText(fileName, AES128.Encryption(text));
                    _systemId = new Guid(text);
                }
            }
            return _systemId;
        }
    }
}
