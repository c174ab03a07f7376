/*
 * Tests loading instrument and surgery packages, both from an unpacked folder and from a packed
 * stream made by Packages.Pack, and checks that both forms give the same objects. SurgeryLoader
 * must be given the loaded instruments through Initialize before a surgery is loaded, because
 * surgery steps refer to instruments by id. LoadInstruments does both, in that order. Broken
 * packages must surface as DataException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CutChecker.Common;
using Folder = FSCommon.Folder;
using Xunit;

namespace Tests
{
    public class LoaderTests
    {
        /// <summary>
        /// Writes the instrument package under root, loads it and registers its instruments with
        /// SurgeryLoader. Tests that load a surgery call this first.
        /// </summary>
        private static InstrumentDirectory LoadInstruments(string root)
        {
            var instruments = new InstrumentDirectory(Packages.Instruments(root));
            SurgeryLoader.Initialize(instruments.Instruments);
            return instruments;
        }

        [Fact]
        public void InstrumentsFromStreamAndFolder()
        {
            var root = Packages.TempFolder();
            var folder = Packages.Instruments(root);
            // The same checks run on the folder and on its packed form.
            foreach (var directory in new[] { new InstrumentDirectory(folder), new InstrumentDirectory(Packages.Pack(folder)) })
            {
                Assert.Equal(new[] { "clamp", "hand", "scalpel", "scissors" }, directory.Instruments.Keys.OrderBy(k => k));
                Assert.Equal(2, directory.Types.Count);
                var scalpel = directory.Instruments["scalpel"];
                Assert.Equal("cut", scalpel.Type.Id);
                Assert.Equal("Режет", scalpel.Description);
                // An instrument without a description gets an empty string, not null.
                Assert.Equal(string.Empty, directory.Instruments["scissors"].Description);
                Assert.Equal(3, scalpel.Image.ImageStream.Length);
                Assert.Equal(3, scalpel.Icon.ImageStream.Length);
            }
            File.Delete(Path.Combine(folder, "scalpel.png"));
            // Deleting one instrument's image makes loading the whole folder fail.
            Assert.Throws<DataException>(() => new InstrumentDirectory(folder));
        }

        [Fact]
        public void OperationFromStreamAndFolder()
        {
            var root = Packages.TempFolder();
            var instruments = LoadInstruments(root).Instruments;
            var folder = Packages.Surgery(root);

            var fromStream = SurgeryLoader.LoadSurgeryOperation(Packages.Pack(folder));
            // The result of the folder overload needs Convert to be comparable with the result of
            // the stream overload.
            var fromFolder = SurgeryLoader.LoadSurgeryOperation(folder).Convert();
            // Operations are equal by id, and each to itself.
            Assert.True(fromStream.Equals((object)fromFolder));
            foreach (var surgery in new[] { fromStream, fromFolder })
            {
                Assert.Equal("test", surgery.Id);
                Assert.Equal("Тестовая", surgery.Name);
                Assert.Equal(1000, surgery.OperatingField.Width);
                // The middle stage has no actions and is still kept.
                Assert.Equal(new[] { 2, 0, 4 }, surgery.Stages.Select(s => s.Actions.Count));
                var actions = surgery.Stages.SelectMany(s => s.Actions).ToArray();
                Assert.Equal(new[] { ActionType.ClickPointAction, ActionType.ClickAreaAction, ActionType.DrawLineAction,
                    ActionType.DrawAreaAction, ActionType.TextQuestion, ActionType.ImageQuestion }, actions.Select(a => a.Type));

                var point = (ClickPointAction)actions[0];
                Assert.Equal(100, point.AccuracyThreshold);
                Assert.Equal(new[] { instruments["scalpel"], instruments["scissors"] }, point.AcceptableInstruments);
                Assert.Equal("Точка", point.TextHelp);
                Assert.Equal(BackgroundType.Image, point.Background.Type);
                Assert.Null(point.Animation);
                Assert.Equal(instruments["hand"], ((ClickAreaAction)actions[1]).AcceptableInstruments.Single());

                // Thresholds that a step lacks come from the surgery.
                var line = (DrawLineAction)actions[2];
                Assert.Equal(900, line.AccuracyThreshold);
                Assert.Equal(1600, ((DrawAreaAction)actions[3]).AccuracyThreshold);
                // The click-area step reads 0 here rather than a value taken from the surgery.
                Assert.Equal(0, ((ClickAreaAction)actions[1]).AccuracyThreshold);

                var frames = line.Animation.Frames.ToArray();
                Assert.Equal(3, frames.Length);
                Assert.Equal(TimeSpan.FromMilliseconds(100), frames[0].Exposure);
                Assert.Equal(TimeSpan.FromMilliseconds(500), frames[1].Exposure);
                // Each frame keeps its own exposure.
                Assert.Equal(TimeSpan.FromMilliseconds(1000), frames[2].Exposure);

                var text = (TextQuestion)actions[4];
                Assert.Equal("Что?", text.Text);
                Assert.Equal(new[] { "Да", "Нет", "Не знаю", "Оба" }, text.Options.Select(o => o.Text));
                Assert.Equal(new[] { "Да", "Оба" }, text.RigthAnswer.Select(o => o.Text));
                // Answers are compared as a set. Order does not matter, but a missing right option
                // or an extra wrong one fails.
                Assert.True(text.CheckAnswer(new Option[] { text.Options[3], text.Options[0] }));
                Assert.False(text.CheckAnswer(new Option[] { text.Options[0] }));
                Assert.False(text.CheckAnswer(new Option[] { text.Options[0], text.Options[1] }));

                var image = (ImageQuestion)actions[5];
                Assert.Equal(2, image.Options.Length);
                // The right answer is the same option instance, not a copy.
                Assert.Same(image.Options[0], image.RigthAnswer.Single());
                Assert.Equal(2, image.Options[0].Image.ImageStream.Length);
            }
        }

        [Fact]
        public void DecimalsReadTheSameInAnyCulture()
        {
            var root = Packages.TempFolder();
            LoadInstruments(root);
            var folder = Packages.Surgery(root);
            // Only the threshold of the first step is changed, to a fractional value.
            File.WriteAllText(Path.Combine(folder, "surgery.xml"), Packages.SurgeryXml.Replace("Value='100'", "Value='100.5'"));
            var culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            // With comma decimals and dot grouping, the loader would misread 100.5 if it parsed
            // with the current culture.
            CultureInfo.CurrentCulture = comma;
            try
            {
                var point = (ClickPointAction)SurgeryLoader.LoadSurgeryOperation(folder).Convert().Stages[0].Actions[0];
                Assert.Equal(100.5, point.AccuracyThreshold);
            }
            finally
            {
                // CurrentCulture belongs to the thread, so it is restored even when the assertion
                // fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AnimationFromFrameFolder()
        {
            var root = Packages.TempFolder();
            var anim = Path.Combine(Packages.Surgery(root), "anim");
            // The value 4 is passed with a folder of three frame images.
            var animation = new AnimationHandler(new Folder(anim), 4).Animation;
            Assert.Equal(3, animation.Frames.Count);
            // Each frame gets 250 ms, which is 1000 ms divided by the 4 passed in.
            Assert.All(animation.Frames, f => Assert.Equal(TimeSpan.FromMilliseconds(250), f.Exposure));
        }

        [Fact]
        public void BrokenPackagesGiveDataException()
        {
            var root = Packages.TempFolder();
            LoadInstruments(root);
            var folder = Packages.Surgery(root);

            // Each write replaces surgery.xml from the clean template, so each case has exactly
            // one fault. Here the fault is an instrument id outside the loaded set, and that id
            // must appear in the message.
            File.WriteAllText(Path.Combine(folder, "surgery.xml"), Packages.SurgeryXml.Replace("InstrumentId='scalpel'", "InstrumentId='saw'"));
            Assert.Contains("saw", Assert.Throws<DataException>(() => SurgeryLoader.LoadSurgeryOperation(Packages.Pack(folder))).Message);
            File.WriteAllText(Path.Combine(folder, "surgery.xml"), Packages.SurgeryXml.Replace("bg.png", "none.png"));
            Assert.Throws<DataException>(() => SurgeryLoader.LoadSurgeryOperation(folder));
            // A cut-off tag makes the XML unreadable, and the parse failure comes out as
            // DataException.
            File.WriteAllText(Path.Combine(folder, "surgery.xml"), "<Surgery");
            Assert.Throws<DataException>(() => SurgeryLoader.LoadSurgeryOperation(folder));
            File.Delete(Path.Combine(folder, "surgery.xml"));
            // With surgery.xml deleted, the packed form must also fail with DataException.
            Assert.Throws<DataException>(() => SurgeryLoader.LoadSurgeryOperation(Packages.Pack(folder)));
        }
    }
}
