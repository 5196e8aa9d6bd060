using MileRex.Model.Shared.External.SystemIOCompression.Compression;

namespace MileRex.Model.Shared.Helpers
{
    public static class ArchiveHelper
    {
        /// <summary>
        /// Extracts one entry of a zip archive into targetDirectory. A self-extracting .exe is a zip
        /// with a stub in front, so it is read the same way.
        /// </summary>
        /// <param name="archive">The opened archive, handed to the caller; null when the file is no archive</param>
        /// <returns>False when the file is missing, is no archive or lacks the entry</returns>
        public static bool ExtractFileNew(string archiveFileName, string entryName, string targetDirectory, out ZipArchive archive, bool overwrite)
        {
            archive = null;
            if (!File.Exists(archiveFileName))
                return false;
            System.IO.Compression.ZipArchiveEntry entry;
            try
            {
                archive = new ZipArchive(File.OpenRead(archiveFileName));
                entry = archive.Entries.FirstOrDefault(m => string.Equals(m.FullName, entryName, StringComparison.OrdinalIgnoreCase));
            }
            catch (InvalidDataException)
            {
                archive?.Dispose();
                archive = null;
                return false;
            }

            if (entry == null)
                return false;
            Directory.CreateDirectory(targetDirectory);
            System.IO.Compression.ZipFileExtensions.ExtractToFile(entry, Path.Combine(targetDirectory, entryName), overwrite);
            return true;
        }
    }
}
