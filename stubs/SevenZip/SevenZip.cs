// Stand-in for the 7-Zip archive library (SevenZipSharp's SevenZipExtractor and SevenZipCompressor),
// with the members the project calls. The archives are made and read by the 7z command (p7zip-full).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SevenZip
{
    public enum CompressionLevel { None, Fast, Low, Normal, High, Ultra }
    public enum OutArchiveFormat { SevenZip, Zip }
    public enum CompressionMethod { Copy, Deflate, Lzma, Lzma2 }
    public enum CompressionMode { Create, Append }

    public class SevenZipException : Exception
    {
        public SevenZipException(string message) : base(message) { }
    }

    internal static class SevenZipCommand
    {
        /// <summary>Runs 7z with the arguments; its standard output goes to output when given.</summary>
        public static int Run(string workingDir, IEnumerable<string> args, Stream output, out string text)
        {
            var psi = new ProcessStartInfo("7z")
            {
                Arguments = string.Join(" ", args.Select(a => "\"" + a.Replace("\"", "\\\"") + "\"")),
                WorkingDirectory = workingDir ?? Environment.CurrentDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var p = Process.Start(psi))
            {
                var errors = p.StandardError.ReadToEndAsync();
                if (output != null)
                {
                    p.StandardOutput.BaseStream.CopyTo(output);
                    text = string.Empty;
                }
                else text = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                text += errors.Result;
                return p.ExitCode;
            }
        }

        public static string TempFile()
        {
            return Path.Combine(Path.GetTempPath(), "sevenzip-" + Guid.NewGuid().ToString("N") + ".7z");
        }
    }

    public class SevenZipCompressor
    {
        public CompressionLevel CompressionLevel { get; set; }
        public OutArchiveFormat ArchiveFormat { get; set; }
        public CompressionMethod CompressionMethod { get; set; }
        /// <summary>
        /// CompressFiles never reads this, so Append still packs the files into a new archive
        /// written to the stream, where SevenZipSharp in Append mode adds them to the archive
        /// already there.
        /// </summary>
        public CompressionMode CompressionMode { get; set; }

        /// <summary>Packs the files into the stream, named by their paths below the folder they share.</summary>
        public void CompressFiles(Stream archiveStream, params string[] fileFullNames)
        {
            if (fileFullNames.Length == 0) throw new SevenZipException("No files to compress");
            var root = Path.GetDirectoryName(Path.GetFullPath(fileFullNames[0]));
            foreach (var f in fileFullNames.Select(Path.GetFullPath))
                while (!f.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                    root = Path.GetDirectoryName(root);
            var names = fileFullNames.Select(f => Path.GetFullPath(f).Substring(root.Length + 1));
            var level = new Dictionary<CompressionLevel, int> { { CompressionLevel.None, 0 }, { CompressionLevel.Fast, 1 }, { CompressionLevel.Low, 3 }, { CompressionLevel.Normal, 5 }, { CompressionLevel.High, 7 }, { CompressionLevel.Ultra, 9 } }[CompressionLevel];
            var method = CompressionMethod == CompressionMethod.Lzma2 ? "LZMA2" : CompressionMethod == CompressionMethod.Copy ? "Copy" : CompressionMethod == CompressionMethod.Deflate ? "Deflate" : "LZMA";
            var tmp = SevenZipCommand.TempFile();
            try
            {
                string text;
                var args = new[] { "a", "-t" + (ArchiveFormat == OutArchiveFormat.Zip ? "zip" : "7z"), "-mx=" + level, "-m0=" + method, tmp, "--" }.Concat(names);
                if (SevenZipCommand.Run(root, args, null, out text) != 0) throw new SevenZipException(text);
                using (var f = File.OpenRead(tmp)) f.CopyTo(archiveStream);
            }
            finally
            {
                if (File.Exists(tmp)) File.Delete(tmp);
            }
        }
    }

    public class SevenZipExtractor : IDisposable
    {
        private readonly string archive = SevenZipCommand.TempFile();

        public SevenZipExtractor(Stream archiveStream)
        {
            archiveStream.Position = 0;
            using (var f = File.Create(archive)) archiveStream.CopyTo(f);
        }

        /// <summary>True if the archive is whole (7z t).</summary>
        public bool Check()
        {
            string text;
            return SevenZipCommand.Run(null, new[] { "t", archive }, null, out text) == 0;
        }

        public ReadOnlyCollection<string> ArchiveFileNames
        {
            get
            {
                string text;
                if (SevenZipCommand.Run(null, new[] { "l", "-slt", archive }, null, out text) != 0) throw new SevenZipException(text);
                var entries = text.Split(new[] { "\n\n", "\r\n\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(e => e.Split('\n').Select(l => l.Trim()).ToList())
                    .Where(e => e.Any(l => l.StartsWith("Path = ")) && !e.Contains("Folder = +") && !e.Any(l => l.StartsWith("Type = ")));
                return entries.Select(e => e.First(l => l.StartsWith("Path = ")).Substring(7)).ToList().AsReadOnly();
            }
        }

        public void ExtractFile(string fileName, Stream extractTo)
        {
            if (!ArchiveFileNames.Contains(fileName)) throw new ArgumentOutOfRangeException("fileName", "Not in the archive: " + fileName);
            string text;
            if (SevenZipCommand.Run(null, new[] { "x", "-so", archive, "--", fileName }, extractTo, out text) != 0) throw new SevenZipException(text);
        }

        public void ExtractFiles(string directory, params string[] fileNames)
        {
            Directory.CreateDirectory(directory);
            string text;
            if (SevenZipCommand.Run(null, new[] { "x", "-y", "-o" + directory, archive, "--" }.Concat(fileNames), null, out text) != 0) throw new SevenZipException(text);
        }

        public void Dispose()
        {
            if (File.Exists(archive)) File.Delete(archive);
        }

        ~SevenZipExtractor()
        {
            try { Dispose(); } catch { }
        }
    }
}
