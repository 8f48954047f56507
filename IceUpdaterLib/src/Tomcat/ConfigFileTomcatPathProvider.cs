/*
 * Finds the Tomcat folder and derives the webapps and ICE paths from it. TryGetTomcatPath tries,
 * in order, the cached path, a tomcat.path file beside the application, and a one-time scan of
 * Apache Software Foundation folders under Program Files, caching what it finds. Only
 * SetTomcatPath writes the file, so a scanned path is not saved. The cache and scanned flag
 * persist across calls on the instance.
 */
using System;
using System.IO;
using System.Linq;
using IceUpdaterLib.Common;

namespace IceUpdaterLib.Tomcat
{
    public class ConfigFileTomcatPathProvider : ITomcatPathProvider
    {
        private const string ConfigFileName = "tomcat.path";

        private const string WebappsPath = "webapps";
        private const string IcePath = @"webapps\opencds-ice";

        private string ConfigFilePath => FilePaths.PathRelativeToApp(ConfigFileName);

        /// <summary>
        /// Set before scanning, so a scan runs at most once per instance even when it finds
        /// nothing.
        /// </summary>
        private bool scanned = false;

        private bool CachedPathExists { get; set; }
        private string _cachedTomcatPath = null;
        /// <summary>
        /// Assigning also records whether the folder exists at that moment; the check is not
        /// repeated on later reads.
        /// </summary>
        private string CachedTomcatPath
        {
            get { return _cachedTomcatPath; }
            set
            {
                _cachedTomcatPath = value;
                CachedPathExists = Directory.Exists(value);
            }
        }

        /// <summary>
        /// Throws for a folder that does not exist; otherwise caches it and stores it as the whole
        /// text of the config file.
        /// </summary>
        public void SetTomcatPath(string newPath)
        {
            if (!Directory.Exists(newPath))
                throw new DirectoryNotFoundException("Directory does not exist: '" + newPath + "'");

            CachedTomcatPath = newPath;
            File.WriteAllText(ConfigFilePath, newPath);

        }

        private bool TryGetPathConfigContents(out string configContents)
        {
            if (!File.Exists(ConfigFilePath))
            {
                configContents = null;
                return false;
            }
            // The whole file text is used as the path without trimming, so the file must hold only
            // the path.
            configContents = File.ReadAllText(ConfigFilePath);
            return true;
        }

        public bool TryGetTomcatPath(out string tomcatPath)
        {


            if (CachedPathExists)
            {
                tomcatPath = CachedTomcatPath;
                return true;
            }



            string configContents;
            if (TryGetPathConfigContents(out configContents))
            {
                if (Directory.Exists(configContents))
                {
                    CachedTomcatPath = configContents;
                    tomcatPath = configContents;
                    return true;
                }
            }

            string scannedContents;
            if (ScanForTomcat(out scannedContents))
            {
                CachedTomcatPath = scannedContents;
                tomcatPath = CachedTomcatPath;
                return true;
            }

            tomcatPath = null;
            return false;


        }


        public string GetTomcatPath()
        {
            string path;
            if (TryGetTomcatPath(out path))
            {
                return path;
            }
            return null;
        }

        public string GetWebappsPath()
        {
            string tomcatPath = GetTomcatPath();
            if (string.IsNullOrEmpty(tomcatPath))
            {
                return null;
            }
            return Path.Combine(tomcatPath, WebappsPath);

        }
        public string GetIceInstallPath()
        {
            string tomcatPath = GetTomcatPath();
            if (string.IsNullOrEmpty(tomcatPath))
            {
                return null;
            }
            return Path.Combine(tomcatPath, IcePath);

        }

        private bool ScanForTomcat(out string tomcatPath)
        {
            if (scanned)
            {
                tomcatPath = null;
                return false;
            }
            scanned = true;

            // These paths have no drive letter, so they resolve against the root of the current
            // drive.
            string foundPath = getNewestTomcatSubdir(@"\Program Files\Apache Software Foundation");
            if (foundPath != null)
            {
                tomcatPath = foundPath;
                return true;
            }
            string x86Path = getNewestTomcatSubdir(@"\Program Files (x86)\Apache Software Foundation");
            if (x86Path != null)
            {
                tomcatPath = x86Path;
                return true;
            }

            tomcatPath = null;
            return false;

        }

        /// <summary>
        /// Considers subfolders whose names start with TOMCAT in any case; with several, the most
        /// recently created wins, so a Tomcat9 folder created before tomcat8.5 loses.
        /// </summary>
        private string getNewestTomcatSubdir(string dir)
        {
            if (!Directory.Exists(dir))
                return null;
            DirectoryInfo info = new DirectoryInfo(dir);
            var tomcatDirs = info
                .GetDirectories()
                .Where((x) => x.Name.ToUpper().StartsWith("TOMCAT"))
                .ToArray();
            if (tomcatDirs.Length > 1)
            {
                return tomcatDirs
                    .OrderByDescending((x) => x.CreationTime)
                    .First()
                    .FullName;

            }

            if (tomcatDirs.Length == 1)
            {
                return tomcatDirs[0].FullName;
            }
            return null;

        }
    }
}
