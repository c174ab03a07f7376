/*
 * Runs the pack program in a separate process, once over the shipped content folders and once over
 * a generated folder, then reads the packages back through InstrumentDirectory and SurgeryLoader.
 * The packer and the loaders are checked against each other, not against a stored expected image.
 */
using System.IO;
using System.Linq;
using CutChecker.Common;
using Xunit;

namespace Tests
{
    public class PackTests
    {
        [Fact]
        public void ShippedSourcesPackIntoPackagesTheLoadersRead()
        {
            var content = Path.Combine(Run.Root, "Assets", "Resources", "content");
            var temp = Packages.TempFolder();
            var instrumentsPak = Path.Combine(temp, "instruments.pak");
            var operationPak = Path.Combine(temp, "appendectomy.pak");
            // The empty second argument is the standard input sent to the program. Exit code 0
            // means packing succeeded.
            Assert.Equal(0, Run.Program("pack", "", Path.Combine(content, "instruments"), instrumentsPak).Code);
            Assert.Equal(0, Run.Program("pack", "", Path.Combine(content, "appendectomy"), operationPak).Code);

            var instruments = new InstrumentDirectory(File.OpenRead(instrumentsPak));
            Assert.True(instruments.Instruments.ContainsKey("hand"));
            // The instruments are handed to SurgeryLoader before the operation package is read,
            // and the test keeps that order.
            SurgeryLoader.Initialize(instruments.Instruments);
            var surgery = SurgeryLoader.LoadSurgeryOperation(File.OpenRead(operationPak));
            Assert.Equal("Аппендэктомия", surgery.Name);
            Assert.Equal(3, surgery.Stages.Length);
            Assert.Equal(6, surgery.Stages.Sum(s => s.Actions.Count));
            Assert.Equal(3, ((DrawLineAction)surgery.Stages[0].Actions[1]).Animation.Frames.Count);
        }

        [Fact]
        public void BrokenSourceIsReportedNotPacked()
        {
            var temp = Packages.TempFolder();
            var folder = Packages.Surgery(temp);
            Packages.Instruments(temp);
            // surgery.xml uses bg.png as the background of every action, so removing it must make
            // pack exit with 1. The output must also name the missing file, and no package may be
            // left behind.
            File.Delete(Path.Combine(folder, "bg.png"));
            var output = Path.Combine(temp, "test.pak");
            var run = Run.Program("pack", "", folder, output);
            Assert.Equal(1, run.Code);
            Assert.Contains("bg.png", run.Output);
            Assert.False(File.Exists(output));
        }
    }
}
