/*
 * Checks that ZipUtil packs a document and its image into one archive and unpacks them again. Each
 * test runs in its own temporary folder, which the constructor creates and Dispose deletes with
 * everything in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Utils;
using Xunit;

namespace TubeMarking.Tests
{
    public class ZipUtilTests : IDisposable
    {
        /// <summary>
        /// The Guid gives each test instance a separate folder, so tests cannot see each other's
        /// files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "TubeMarkingTests", Guid.NewGuid().ToString());

        public ZipUtilTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void DocumentPackage_RoundTripsFlat_SkippingARepeatedName_AndOverwritingTheTarget()
        {
            string doc = Path.Combine(_dir, "doc.ptl");
            string image = Path.Combine(_dir, "image.bmp");
            File.WriteAllText(doc, "{\"Name\":\"label\"}");
            File.WriteAllText(image, "pixels");
            string package = Path.Combine(_dir, "label.ptl");
            // A non-zip file already sits at the package path, so the IsZipFile check below only
            // passes if ZipFiles replaces it.
            File.WriteAllText(package, "an older file that is not a zip");

            // The image is listed twice, and the count of two below requires the repeat to be
            // skipped.
            ZipUtil.ZipFiles(new List<string>() { doc, image, image }, package, 9);

            Assert.True(ZipUtil.IsZipFile(package));
            Assert.False(ZipUtil.IsZipFile(doc));
            string target = Path.Combine(_dir, "unzipped");
            Directory.CreateDirectory(target);
            // This stale copy must be overwritten, which the final assertion checks.
            File.WriteAllText(Path.Combine(target, "image.bmp"), "stale");
            ZipUtil.UnZipFile(package, target);
            // GetFiles counts only top-level files, so this also requires the entries to land flat
            // in the target folder.
            Assert.Equal(2, Directory.GetFiles(target).Length);
            Assert.Equal("{\"Name\":\"label\"}", File.ReadAllText(Path.Combine(target, "doc.ptl")));
            Assert.Equal("pixels", File.ReadAllText(Path.Combine(target, "image.bmp")));
        }
    }
}
