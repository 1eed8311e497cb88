/*
 * Zip helpers over System.IO.Compression. IsZipFile checks the four-byte signature, ZipFiles
 * writes a flat archive whose entries are named by file name alone, and UnZipFile extracts
 * everything flat, dropping entry folders. Both ZipFiles and UnZipFile overwrite their targets.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Utils
{
    public static class ZipUtil
    {
        /// <summary>
        /// 按文件头(PK\x03\x04)判断是否为 zip 文件。
        /// </summary>
        public static bool IsZipFile(string path)
        {
            byte[] header = new byte[4];
            // FileShare.ReadWrite lets the check read a file that another process still has open
            // for writing.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // A file shorter than four bytes cannot carry the signature.
                if (stream.Read(header, 0, 4) < 4)
                {
                    return false;
                }
            }
            return header[0] == 0x50 && header[1] == 0x4B && header[2] == 0x03 && header[3] == 0x04;
        }

        /// <summary>
        /// 把文件按文件名打包到 zipPath（重新写入）；同名的文件只打包第一个。level 为 0-9。
        /// </summary>
        public static void ZipFiles(List<string> filePaths, string zipPath, int level)
        {
            // Levels map to three settings: 0 or below gives NoCompression, 9 or above gives
            // SmallestSize, and 1 through 8 all give Optimal, so levels 5 and 8 compress alike.
            CompressionLevel compressionLevel = level <= 0 ? CompressionLevel.NoCompression
                : level >= 9 ? CompressionLevel.SmallestSize : CompressionLevel.Optimal;
            HashSet<string> names = new HashSet<string>();
            using (FileStream stream = new FileStream(zipPath, FileMode.Create, FileAccess.Write))
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                foreach (string filePath in filePaths)
                {
                    string name = Path.GetFileName(filePath);
                    // Add returns false for a repeat, so with c:\a\x.txt and then d:\b\x.txt only
                    // the first becomes entry x.txt. The comparison is case-sensitive, so X.TXT
                    // would still be added.
                    if (names.Add(name))
                    {
                        archive.CreateEntryFromFile(filePath, name, compressionLevel);
                    }
                }
            }
        }

        /// <summary>
        /// 把所有条目平铺解压到 targetDir，已有的同名文件被覆盖。
        /// </summary>
        public static void UnZipFile(string zipPath, string targetDir)
        {
            Directory.CreateDirectory(targetDir);
            using (ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Entries with an empty Name are folder entries and are skipped. Other entries
                    // lose their folder path, so same-named files from different folders overwrite
                    // one another and the last one wins.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        continue;
                    }
                    entry.ExtractToFile(Path.Combine(targetDir, entry.Name), true);
                }
            }
        }
    }
}
