/*
 * Checks that the support modules listed in a packed settings string are present and unchanged in
 * the working folder, and ends the process otherwise. GetSupportModules decodes the list.
 * CheckSupportModules first looks for missing files, then compares a CRC16 of each file's SHA-256
 * hash with the listed value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ItpCore.Bo.Core;
using ItpCore.Services;

namespace ItpApiShared
{
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once InconsistentNaming
    internal class ItpSecurityService
    {
        private static readonly SHA256Managed Sha256 = new SHA256Managed();
        private static Thread _threadCheckConsistency;
        private readonly string _workingFolder;

        public ItpSecurityService(string workingFolder)
        {
            _workingFolder = workingFolder;
        }

        public SupportModuleData[] GetSupportModules()
        {
            if (string.IsNullOrEmpty(LibrarySettings.ItpSupportModulesBundleString))
            {
                return new SupportModuleData[0];
            }

            // The setting is Base64 text whose bytes, read with the default encoding, hold
            // ';'-separated entries of the form filename*hexvalue; empty entries are dropped.
            byte[] data = Convert.FromBase64String(LibrarySettings.ItpSupportModulesBundleString);
            string[] items = Encoding .Default.GetString(data).Split(new []{';'}, StringSplitOptions.RemoveEmptyEntries);
            List<SupportModuleData> result = new List<SupportModuleData>();
            foreach (string i in items)
            {
                string[] fields = i.Split(new[] {'*'});
                string filename = fields[0];
                // For an entry 'a.dll*1F2E' the name is 'a.dll' and the value is 0x1F2E = 7982. An
                // entry without '*' or with non-hex text throws.
                int crc = int.Parse(fields[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                result.Add(new SupportModuleData(filename, crc));
            }
            return result.ToArray();
        }

        public void CheckSupportModules()
        {
            IEnumerable<SupportModuleData> supportModules = GetSupportModules();
            StringBuilder sb = new StringBuilder();
            foreach (SupportModuleData support in supportModules)
            {
                // Only names that contain 'uninstall' after their first character skip the
                // presence check; the hash pass below still includes them.
                if (support.Filename.IndexOf("uninstall", StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    continue;
                }
                if (!File.Exists(Path.Combine(_workingFolder, support.Filename)))
                {
                    sb.AppendLine(support.Filename);
                }
            }
            if (sb.Length > 0)
            {
                // Exits with code 0 without reporting the collected names; sb serves only as a
                // flag that something was missing.
                Environment.Exit(0);
            }
            foreach (SupportModuleData support in supportModules)
            {
                // A listed value of zero means the file's hash is not checked.
                if (support.Crc == 0)
                {
                    continue;
                }
                int fileCrc = Crc16.Calculate(GetHashSha256(Path.Combine(_workingFolder, support.Filename)));
                if (support.Crc != fileCrc)
                {
                    sb.AppendLine(support.Filename);
                }
            }
            if (sb.Length > 0)
            {
                Environment.Exit(0);
            }
        }

        private static byte[] GetHashSha256(string filePathName)
        {
            if (!File.Exists(filePathName))
            {
                return null;
            }
            byte[] fileBytes = File.ReadAllBytes(filePathName);
            return Sha256.ComputeHash(fileBytes);
        }
    }
}
