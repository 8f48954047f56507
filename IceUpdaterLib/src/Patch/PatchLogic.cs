/*
 * Static helpers that install and patch ICE web application files on disk; no state is kept
 * between calls. PatchFiles rewrites key=value lines in each file an IceConfig lists, creating
 * opencds.properties from its sample first, and hands each property to PatchParameterIntoText.
 * CopyAllFiles empties the target of files through DeleteAllFiles before copying a tree.
 * GetUpdatersInPath and FindMostRecentVersion locate version files and pick the greatest.
 * PerformArbitraryStringReplacement swaps text blocks in target files using paired .in and .out
 * files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using IceUpdaterLib.Tomcat;
using IceUpdaterLib.Backup;
using IceUpdaterLib.Common;
using IceUpdaterLib.IceObjects;
using System.Xml.Serialization;
using Ionic.Zip;

namespace IceUpdaterLib.Patch
{
    public static class PatchLogic
    {

        public const string IcePatchFolder = "opencds-ice";
        public const string IcePropertiesFile = "opencds.properties";
        public const string IcePropertiesTemplateFile = "opencds.properties.sample";
        public const string UpdatersFolderName = "Updaters";
        public const string BackupFolderName = "Backups";


        public static void PatchFiles(string targetFolder, IceConfig config)
        {
            //Make sure opencds.properties exists - make a copy of sample propties file if not
            string propertiesPath = Path.Combine(targetFolder, IcePropertiesFile);
            string templatePath = Path.Combine(targetFolder, IcePropertiesTemplateFile);
            if (!File.Exists(propertiesPath) && File.Exists(templatePath))
                File.Copy(templatePath, propertiesPath);

            //Perform the file patcing
            foreach (IceFileDefinition fileDefinition in config.FileDefinitions)
            {
                string filePath = Path.Combine(targetFolder, fileDefinition.RelativePath);
                // A missing listed file stops the run with a bare FileNotFoundException, and files
                // earlier in the list have already been written.
                if (!File.Exists(filePath))
                    throw new FileNotFoundException();

                string originalFileText = File.ReadAllText(filePath);
                // Every \r is dropped before splitting on \n, so a CRLF file never equals the
                // rejoined text below and is rewritten with LF endings even when no property
                // changed.
                List<string> fileText = originalFileText
                    .Replace("\r", "")
                    .Split('\n')
                    .ToList();

                foreach (IceProperty parameter in fileDefinition.IceProperties)
                    PatchParameterIntoText(parameter, fileText);

                string newText = string.Join("\n", fileText);
                if (newText == originalFileText)
                    continue; //no change

                File.WriteAllText(filePath, newText);

            }
        }

        public static void CopyIceFiles(string updaterPath, ITomcatPathProvider pathProvider)
        {

            //do the copy
            string destinationRoot = pathProvider.GetIceInstallPath();
            // CopyAllFiles deletes the files already under the install path first, so only the
            // updater's files remain, though old folders stay in place.
            CopyAllFiles(updaterPath, destinationRoot);
        }


        public static void CopyAllFiles(string source, string target)
        {

            DirectoryInfo dir = new DirectoryInfo(source);
            if (Directory.Exists(target))
                DeleteAllFiles(new DirectoryInfo(target));

            foreach (FileInfo f in dir.EnumerateFiles("*", SearchOption.AllDirectories))
            {
                string destinationPath = f.FullName.Replace(source, target);
                string destinationDir = Path.GetDirectoryName(destinationPath);
                if (!Directory.Exists(destinationDir))
                    Directory.CreateDirectory(destinationDir);

                f.CopyTo(destinationPath, true);

            }



        }

        /// <summary>
        /// Writes the folder's contents as a zip at archivePath, replacing any file there.
        /// </summary>
        public static void CreateWebArchive(string sourceFolder, string archivePath)
        {
            using (ZipFile archive = new ZipFile())
            {
                archive.AddDirectory(sourceFolder);
                archive.Save(archivePath);
            }
        }

        public static void DeleteAllFiles(string directory)
        {
            DeleteAllFiles(new DirectoryInfo(directory));
        }

        /// <summary>
        /// Deletes every file in the tree, subfolders included, but leaves all folders in place; an
        /// empty tree does nothing.
        /// </summary>
        public static void DeleteAllFiles(DirectoryInfo dir)
        {
            var iceFiles = dir.EnumerateFiles("*", SearchOption.AllDirectories);


            foreach (FileInfo f in iceFiles)
                f.Delete();

        }

        /// <summary>
        /// A blank value is skipped for an optional property and throws for a required one.
        /// Otherwise the first line starting exactly with Name= is replaced by the serialized text,
        /// later duplicates stay, and with no match the text is appended. No spaces are allowed:
        /// for km.threads, "km.threads=4" is replaced, but "km.threads = 4" is not matched and a
        /// second entry is added.
        /// </summary>
        private static void PatchParameterIntoText(IceProperty parameter, List<string> fileText)
        {
            if (string.IsNullOrWhiteSpace(parameter.Value))
            {
                if (parameter.IsOptional)
                    return; //no value to patch into the file without any characters in it
                else
                    throw new InvalidOperationException("Parameter '" + parameter.Name + "' is required but does not have a value assigned.");
            }


            for (int i = 0; i < fileText.Count; i++)
            {
                var line = fileText[i];
                if (line.StartsWith(parameter.Name + "="))
                {
                    //We have a match - overwrite with the new parameter
                    fileText[i] = parameter.GetSerializableText();
                    return;
                }
            }

            //If we got here, we did not find the parameter - append the new value to the end
            fileText.Add(parameter.GetSerializableText());

        }

        /// <summary>
        /// Copies each file to the same relative place under targetDir with overwrite, deleting
        /// nothing already there; C:\s\a\b.txt from C:\s becomes a\b.txt after removing the source
        /// path and trimming separators.
        /// </summary>
        public static void CopyDirectoryContents(string sourceDir, string targetDir)
        {

            var dir = new DirectoryInfo(sourceDir);
            var files = dir.GetFiles("*", SearchOption.AllDirectories);
            foreach (var fileInfo in files)
            {
                string relativePath = fileInfo.FullName
                    .Replace(dir.FullName, "")
                    .Trim(Path.DirectorySeparatorChar);

                string targetPath = Path.Combine(targetDir, relativePath);
                string targetFolder = Path.GetDirectoryName(targetPath);

                if (!Directory.Exists(targetFolder))
                    Directory.CreateDirectory(targetFolder);


                fileInfo.CopyTo(targetPath, true);


            }
        }

        /// <summary>
        /// Expects at least one version file under basePath, since FindMostRecentVersion gives null
        /// when there is none.
        /// </summary>
        private static string FindNewestUpdaterInPath(string basePath)
        {
            var updaters = GetUpdatersInPath(basePath);
            var newestUpdater = FindMostRecentVersion(updaters);
            return Path.GetDirectoryName(newestUpdater.VersionFilePath);
        }

        /// <summary>
        /// A missing folder gives an empty list. The Select is lazy, so IceVersion.FromFile parses
        /// each file only when the result is enumerated, and again on each later enumeration.
        /// </summary>
        public static IEnumerable<IceVersion> GetUpdatersInPath(string path)
        {
            DirectoryInfo baseDir = new DirectoryInfo(path);
            if (!baseDir.Exists)
                return new List<IceVersion>(); //path doesnt exist - would have already yelled during setup

            var files = baseDir.GetFiles(IceVersion.IceVersionFileName, SearchOption.AllDirectories);
            return files.Select(x => IceVersion.FromFile(x.FullName));
        }

        /// <summary>
        /// Null or empty input gives null; otherwise IceVersion's own ordering sorts the copy and
        /// the greatest is returned. Count and ToArray each enumerate the input, so a lazy sequence
        /// is parsed twice.
        /// </summary>
        public static IceVersion FindMostRecentVersion(IEnumerable<IceVersion> updaters)
        {
            if (updaters == null || updaters.Count() == 0)
                return null;

            IceVersion[] sorted = updaters.ToArray();
            Array.Sort(sorted);
            return sorted.Last();
        }

        /// <summary>
        /// Each *.in file names a target at the same relative path without .in; every occurrence of
        /// its text there becomes the .out file's text. Root C:\r, file C:\r\WEB-INF\web.xml.in and
        /// targetFolder C:\ice give C:\ice\WEB-INF\web.xml and C:\r\WEB-INF\web.xml.out. A missing
        /// target, missing .out or absent text throws, leaving earlier files changed.
        /// </summary>
        public static void PerformArbitraryStringReplacement(
            string replaceRoot,
            string targetFolder)
        {
            var inFiles = Directory
                .EnumerateFiles(replaceRoot, "*.in", SearchOption.AllDirectories);

            foreach (string inPath in inFiles)
            {

                //Determine our target path if we are replacing this file
                int inIndex = inPath.LastIndexOf(".in");
                string targetPath = targetFolder + inPath.Substring(0, inIndex)
                    .Substring(replaceRoot.Length);

                //Make sure the target exists - this would be fairly programmer error
                if (!File.Exists(targetPath))
                    throw new FileNotFoundException("Cannot locate target file: '" + targetPath + "'");

                //Make sure we have a paired .out file
                string outPath = inPath.Substring(0, inIndex) + ".out" + inPath.Substring(inIndex + ".in".Length);
                if (!File.Exists(outPath))
                    throw new FileNotFoundException("Missing .out file for .in file '" + inPath + "'");


                //Now do the replacing
                string inText = File.ReadAllText(inPath);
                string targetText = File.ReadAllText(targetPath);
                if (targetText.IndexOf(inText) == -1)
                    throw new Exception("Could not locate .in file '" + inPath + "' contents in target file '" + targetPath + "'.");

                string replacement = File.ReadAllText(outPath);
                string newText = targetText.Replace(inText, replacement);

                File.WriteAllText(targetPath, newText);

            }

        }


    }
}
