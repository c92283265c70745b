/*
 * Collects the hardware addresses of this machine's non-loopback adapters and compares them with a
 * list kept as lines of a file in the app's persistent data folder. It can also write the current
 * list to that file. Init must run first, because the other calls use the list it builds.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using UnityEngine;
using ZalmeNo;

namespace SolreTec
{
    // This machine's network adapters, kept beside the device key: a changed list means another machine.
    public class MacAddressChecker
    {
        private List<string> _addresses = new List<string>();

        private static string FilePath => System.IO.Path.Combine(Application.persistentDataPath, "settings.mac");

        public void Init()
        {
            // Empty addresses are dropped, and the rest are de-duplicated and sorted, so the same
            // adapters give the same list in any enumeration order.
            _addresses = NetworkInterface.GetAllNetworkInterfaces()
                                         .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                                         .Select(n => n.GetPhysicalAddress().ToString())
                                         .Where(a => a.Length > 0)
                                         .Distinct()
                                         .OrderBy(a => a)
                                         .ToList();
        }

        public bool CheckAdapters()
        {
            // With no saved file yet, the check passes.
            if (!File.Exists(FilePath))
                return true;

            // Blank lines in the file are skipped, so a trailing empty line doesn't count as a
            // change.
            bool same = File.ReadAllLines(FilePath).Where(l => l.Length > 0).SequenceEqual(_addresses);
            if (!same)
                Log.Warn("Network adapters changed");
            return same;
        }

        public void Save()
        {
            File.WriteAllLines(FilePath, _addresses);
        }

        public IEnumerable<string> GetMacAddresses() => _addresses;
    }
}
