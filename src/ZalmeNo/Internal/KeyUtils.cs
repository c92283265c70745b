/*
 * Keeps a per-device key in a file under the persistent data path and creates a random one on
 * first use. Keys are written as uppercase hex without separators, and reading also accepts the
 * older dashed GUID text. A missing file, an empty first line or a parse error all yield null,
 * which GetOrGenerateDeviceKey turns into a new 16-byte key.
 */
using System;
using System.IO;
using System.Linq;
using Google.Protobuf;
using UnityEngine;

namespace ZalmeNo.Internal
{
    public static class KeyUtils
    {
        private static string DeviceKeyFilePath
        {
            get { return System.IO.Path.Combine(Application.persistentDataPath, "settings.device_id"); }
        }

        public static byte[] GetOrGenerateDeviceKey()
        {
            byte[] result = GetDeviceKey();
            if (result == null)
            {
                result = Guid.NewGuid().ToByteArray();
                SetDeviceKey(result);
            }

            return result;
        }

        public static byte[] GetDeviceKey()
        {
            if (!File.Exists(DeviceKeyFilePath))
            {
                return null;
            }

            using (var reader = new StreamReader(DeviceKeyFilePath))
            {
                byte[] bytes;

                try
                {
                    string line = reader.ReadLine();
                    
                    if (string.IsNullOrEmpty(line))
                    {
                        return null;
                    }
                    //Change stored format Guid saved as string to hex string
                    if (line.Contains("-")) //this is guid as string convert it to new format
                    {
                        // A dash marks the older GUID text. The bytes come from Guid.ToByteArray,
                        // and the file is not rewritten here.
                        bytes = Guid.Parse(line).ToByteArray();
                        Log.Debug("Convert token to new format from " + DeviceKeyFilePath);
                        Log.Debug("LOAD TOKEN");
                        return bytes;
                    }
                    else //this is hex string format
                    {
                        // Any exception here, such as from an odd-length hex line, is logged by
                        // the catch below and yields null.
                        bytes = StringToByteArray(line);
                        Log.Debug("LOAD TOKEN from " + DeviceKeyFilePath);
                        return bytes;
                    }
                    
                }
                catch (Exception e)
                {
                    Log.Error("Fail to read token:" + e.Message + "\n" + e.StackTrace);
                    return null;
                }
            }
        }
        
        public static byte[] SetDeviceKey(byte[] key)
        {
            if (key == null)
            {
                // A null key deletes the stored file, so the next GetOrGenerateDeviceKey creates a
                // fresh key.
                if (File.Exists(DeviceKeyFilePath))
                {
                    File.Delete(DeviceKeyFilePath);
                }
            }
            else
            {
                using (var writer = new StreamWriter(DeviceKeyFilePath))
                {
                    Log.Debug("Save token to " + DeviceKeyFilePath);
                    // BitConverter gives "0A-1F" style text; removing the dashes leaves "0A1F",
                    // the form StringToByteArray reads back.
                    writer.Write(BitConverter.ToString(key).Replace("-", ""));
                }
            }

            return key;
        }

        public static void RemoveDeviceKey()
        {
            if (File.Exists(DeviceKeyFilePath))
            {
                Log.Warn("REMOVE DEVICE KEY");
                File.Delete(DeviceKeyFilePath);
            }
        }

        public static byte[] StringToByteArray(string hex) {
            // Takes every even index and parses the two hex digits there, so "0A1F" gives 0x0A and
            // 0x1F. An odd length makes the last Substring throw.
            return Enumerable.Range(0, hex.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                .ToArray();
        }
        
        public static string ToKeyString(this ByteString bytes)
        {
            // Produces the same uppercase, dashless hex used in the key file.
            return BitConverter.ToString(bytes.ToByteArray()).Replace("-", "");
        }
    }
}
