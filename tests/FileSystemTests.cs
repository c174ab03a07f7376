/*
 * Checks the file-system layer. Folder exposes a disk directory through IDirectory. Volume builds
 * a file tree in memory, writes it to one image stream and reads it back. BlockStream shows a
 * read-only window of a parent stream. ReadAll drains a stream into an array so that contents can
 * be compared as bytes.
 */
using System.IO;
using System.Linq;
using FSCommon;
using MemFS;
using Xunit;

namespace Tests
{
    public class FileSystemTests
    {
        [Fact]
        public void DiskFolderAsDirectory()
        {
            var root = Packages.TempFolder();
            System.IO.File.WriteAllText(Path.Combine(root, "a.txt"), "abc");
            System.IO.Directory.CreateDirectory(Path.Combine(root, "sub"));

            IDirectory folder = new Folder(root);
            // Files lists only files, so the sub folder created beside a.txt is not in the list.
            Assert.Equal(new[] { "a.txt" }, folder.Files.Select(f => f.Name));
            Assert.True(folder.TryGetFile("a.txt", out var file));
            Assert.Equal("abc", new StreamReader(file.Stream).ReadToEnd());
            Assert.False(folder.TryGetFile("b.txt", out _));
            // A file written after the listing is found all the same.
            System.IO.File.WriteAllText(Path.Combine(root, "c.txt"), "c");
            Assert.True(folder.TryGetFile("c.txt", out var later));
            Assert.Equal("c", new StreamReader(later.Stream).ReadToEnd());
            Assert.True(folder.TryGetDirectory("sub", out var sub));
            Assert.Equal("sub", sub.Name);
            Assert.False(folder.TryGetDirectory("none", out _));
            // A missing folder fails when the Folder is constructed, not on a later lookup.
            Assert.Throws<DirectoryNotFoundException>(() => new Folder(Path.Combine(root, "none")));
        }

        [Fact]
        public void VolumeImageRoundTrip()
        {
            var volume = new Volume();
            // 70000 bytes is more than 65535, so the size does not fit in 16 bits. The byte values
            // repeat 0 to 255 because the cast keeps only the low eight bits.
            var big = Enumerable.Range(0, 70000).Select(i => (byte)i).ToArray();
            volume.AddFile("top.bin", new MemoryStream(new byte[] { 1, 2, 3 }), 3);
            // Slash-separated paths create the intermediate directories dir and sub, which the
            // reader later walks through Root.
            volume.AddFile("dir/sub/big.bin", new MemoryStream(big), (ulong)big.Length);
            volume.AddFile("dir/noext", new MemoryStream(new byte[] { 4 }), 1);
            // A file already read to its end is written whole.
            Assert.True(volume.TryGetFile("top.bin", out var readBefore));
            // This leaves the stream at its end. If writing copied from the current position,
            // top.bin would come back empty.
            ReadAll(readBefore.Stream);
            var image = new MemoryStream();
            volume.WriteToImage(image);
            image.Position = 0;

            var read = Volume.CreateFromImage(image);
            Assert.True(read.TryGetFile("top.bin", out var top));
            Assert.Equal(new byte[] { 1, 2, 3 }, ReadAll(top.Stream));
            IDirectory root = read.Root;
            Assert.True(root.TryGetDirectory("dir", out var dir));
            Assert.True(dir.TryGetDirectory("sub", out var sub));
            Assert.True(sub.TryGetFile("big.bin", out var file));
            // The separator may come back as a backslash, so it is turned into a forward slash
            // before comparing.
            Assert.Equal("dir/sub/big.bin", file.Path.Replace('\\', '/'));
            Assert.Equal(big, ReadAll(file.Stream));
            Assert.True(dir.TryGetFile("noext", out var noext));
            Assert.Equal(new byte[] { 4 }, ReadAll(noext.Stream));

            // A record that declares more data than the image holds keeps only what is there.
            var truncated = new MemoryStream(new byte[] { 3, 0, (byte)'a', (byte)'.', (byte)'b', 10, 0, 0, 0, 7, 8, 9 });
            Assert.True(Volume.CreateFromImage(truncated).TryGetFile("a.b", out var part));
            // Only the three bytes 7, 8 and 9 follow the record, so the file reads as exactly
            // those bytes.
            Assert.Equal(new byte[] { 7, 8, 9 }, ReadAll(part.Stream));
        }

        [Fact]
        public void BlockStreamStaysInsideItsWindow()
        {
            var parent = new MemoryStream(Enumerable.Range(0, 20).Select(i => (byte)i).ToArray());
            // The window is 10 bytes long and starts at parent offset 5, so block positions 0 to 9
            // map to parent bytes 5 to 14.
            var block = new BlockStream(parent, 5, 10);
            block.Seek(8, SeekOrigin.Begin);
            var buffer = new byte[5];
            // From position 8 only positions 8 and 9 remain, which are parent bytes 13 and 14, so
            // a 5-byte read returns 2.
            Assert.Equal(2, block.Read(buffer, 0, 5));
            Assert.Equal(new byte[] { 13, 14 }, buffer.Take(2));
            Assert.Equal(0, block.Read(buffer, 0, 5));
            // Seeking from the end lands on the window length, 10, not on the parent length, 20.
            Assert.Equal(10, block.Seek(0, SeekOrigin.End));
            // Both a position beyond the window and any write throw InvalidOperationException.
            Assert.Throws<System.InvalidOperationException>(() => block.Seek(11, SeekOrigin.Begin));
            Assert.Throws<System.InvalidOperationException>(() => block.Write(buffer, 0, 1));
        }

        /// <summary>
        /// Copies from the current position to the end, so a stream that was already read gives
        /// only its remaining bytes.
        /// </summary>
        private static byte[] ReadAll(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }
    }
}
