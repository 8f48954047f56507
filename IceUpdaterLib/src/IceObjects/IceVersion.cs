/*
 * Holds a four-part version number, read from a version string or from a history file, and orders
 * versions part by part. FromFile takes the text after the first "ICE version" in the file. The
 * string constructor strips non-digits from each dot-separated part, drops parts left empty and
 * fills up to four fields, leaving any missing field at 0. The given string is kept for display,
 * and comparison uses only the numeric fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace IceUpdaterLib.IceObjects {
    public class IceVersion : IComparable<IceVersion> {
        public const string IceVersionFileName = "README.HISTORY";

        /// <summary>
        /// A dot does not match a newline, so the capture runs to the end of its line and can
        /// include a trailing carriage return.
        /// </summary>
        private static readonly Regex FileVersionRegex = new Regex(@"ICE version (.*)", RegexOptions.Multiline | RegexOptions.Compiled);

        public string VersionFilePath { get; private set; }
        private string _versionNumberFromFile;

        /// <summary>
        /// This is the folder that holds the version file.
        /// </summary>
        public string UpdaterIceFolderPath => Path.GetDirectoryName(VersionFilePath);

        public int MajorVersion { get; }
        public int MinorVersion { get; }
        public int MajorRevision { get; }
        public int MinorRevision { get; }
        public int[] VersionNumbers { get; }

        /// <summary>
        /// Returns the text read from the file when the string constructor was used; otherwise the
        /// four numbers joined with dots.
        /// </summary>
        public string VersionNumberString { get { return _versionNumberFromFile ?? $"{MajorVersion}.{MinorVersion}.{MajorRevision}.{MinorRevision}"; } }

        public IceVersion(string versionString, string versionFilePath) {
            _versionNumberFromFile = versionString;
            VersionFilePath = versionFilePath;

            // For example "v1.2-beta.x.10" splits into v1, 2-beta, x and 10, becomes 1, 2, an
            // empty part and 10, drops the empty part and yields 1, 2, 10, 0; any part beyond the
            // fourth is ignored.
            var splitVersionNums = versionString.Split('.').Select(x => RemoveNonNumeric(x).Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
            if (splitVersionNums.Length > 0) MajorVersion = int.Parse(splitVersionNums[0]);
            if (splitVersionNums.Length > 1) MinorVersion = int.Parse(splitVersionNums[1]);
            if (splitVersionNums.Length > 2) MajorRevision = int.Parse(splitVersionNums[2]);
            if (splitVersionNums.Length > 3) MinorRevision = int.Parse(splitVersionNums[3]);

            VersionNumbers = new[] { MajorVersion, MinorVersion, MajorRevision, MinorRevision };
        }

        /// <summary>
        /// No version string is stored here, so VersionNumberString is built from the four numbers.
        /// </summary>
        public IceVersion(int majorVersion, int minorVersion, int majorRevision, int minorRevision, string versionFilePath) {
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
            MajorRevision = majorRevision;
            MinorRevision = minorRevision;
            VersionNumbers = new[] { MajorVersion, MinorVersion, MajorRevision, MinorRevision };

            VersionFilePath = versionFilePath;
        }

        public static IceVersion FromFile(string versionFilePath) {
            var text = File.ReadAllText(versionFilePath);
            var regexMatch = FileVersionRegex.Match(text);
            // A failed match has length 0, while any successful match contains at least the
            // prefix.
            if (regexMatch.Length == 0) throw new InvalidOperationException($"File at '{versionFilePath}' does not contain an ICE version number");

            // Only the text after the "ICE version" prefix is kept, without a line's trailing
            // carriage return, so "ICE version 1.2.3" yields "1.2.3".
            var versionNum = regexMatch.Groups[1].Value.Trim();
            return new IceVersion(versionNum, versionFilePath);
        }

        private static string RemoveNonNumeric(string input) {
            var builder = new StringBuilder();

            foreach (var c in input) {
                if (char.IsNumber(c)) builder.Append(c);
            }

            return builder.ToString();
        }

        public int CompareTo(IceVersion other) {
            var len = Math.Min(VersionNumbers.Length, other.VersionNumbers.Length);

            for (int i = 0; i < len; i++) {
                if (VersionNumbers[i] > other.VersionNumbers[i]) return 1;
                if (VersionNumbers[i] < other.VersionNumbers[i]) return -1;
            }

            if (VersionNumbers.Length > other.VersionNumbers.Length) return 1;
            else if (other.VersionNumbers.Length > VersionNumbers.Length) return -1;
            else return 0;
        }
    }
}
