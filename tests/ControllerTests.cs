/*
 * Drives a SurgeryController through a fake UI that records every call as a short string, so that
 * a test can assert the exact order of prompts, rejections and animations. Each controller test
 * builds instruments and a packed surgery in a fresh temp folder, initializes SurgeryLoader and
 * ExecutionLog with those instruments before loading, and shows the context first. Results are
 * caught both through ShowSurgeryCompleted and through the SurgeryCompleted event. The last test
 * builds stages by hand to check ExecutionLog's excess instruments and how ActionEnumeratior steps
 * over an empty last stage.
 */
using System.Collections.Generic;
using System.Linq;
using _2dPrimitives;
using CutChecker.Common;
using CutChecker.Core;
using Xunit;

namespace Tests
{
    /// <summary>The rules an operation rests on: help per mode, attempts per step, instruments, step order.</summary>
    public class ControllerTests
    {
        /// <summary>
        /// Calls holds one entry per recorded call, such as "prepare Line", "text" or "image" with
        /// the question id, "prompt" with the first instrument's id, and "incorrect". Question
        /// keeps the last shown question so that a test can pick its options. SetMode and ShowText
        /// record nothing, so they never appear in Calls.
        /// </summary>
        private class Ui : ISurgeryUI
        {
            public readonly List<string> Calls = new List<string>();
            public ExecutionResults? Results;
            public Question Question;
            public void SetMode(SurgeryControllerMode mode) { }
            public void PrepareManipulation(Background background, ManipulationType type) => Calls.Add("prepare " + type);
            public void ShowTextQuestion(TextQuestion q) { Question = q; Calls.Add("text " + q.Id); }
            public void ShowImageQuestion(ImageQuestion q) { Question = q; Calls.Add("image " + q.Id); }
            public void PromptManipulation(ICollection<Instrument> i, IEnumerable<Line> l, IEnumerable<Point> p) => Calls.Add("prompt " + i.First().Id);
            public void PromptQuestion(Option[] right) => Calls.Add("prompt answers " + right.Length);
            public void TextPrompt(string text) => Calls.Add("help " + text);
            public void ShowAnimation(Animation animation) => Calls.Add("animation");
            public void IncorrectAction(Line line) => Calls.Add("incorrect");
            /// <summary>
            /// The asserts expect a point to print as x:y, giving entries such as "incorrect
            /// 900:900".
            /// </summary>
            public void IncorrectClick(Point point) => Calls.Add("incorrect " + point);
            public void ShowSurgeryCompleted(ExecutionResults results) => Results = results;
            public void ShowText(string text) { }
        }

        /// <summary>
        /// Reports verbose and discards every message, so logging never affects a test.
        /// </summary>
        private class Log : ILogger
        {
            public bool IsVerbose => true;
            public void Debug(string message) { }
            public void DebugFormat(string format, params object[] args) { }
            public void Error(string message) { }
            public void Error(string message, System.Exception exception) { }
        }

        private static (SurgeryController Controller, Ui Ui, IDictionary<string, Instrument> Instruments) Start(SurgeryControllerMode mode)
        {
            var root = Packages.TempFolder();
            var instruments = new InstrumentDirectory(Packages.Instruments(root)).Instruments;
            SurgeryLoader.Initialize(instruments);
            ExecutionLog.Initialize(instruments);
            var surgery = SurgeryLoader.LoadSurgeryOperation(Packages.Pack(Packages.Surgery(root)));
            var ui = new Ui();
            // Both this event handler and ShowSurgeryCompleted set Results, so the result asserts
            // hold whichever route the controller uses.
            var controller = new SurgeryController(surgery, ui, mode, true, new Log());
            controller.SurgeryCompleted += log => ui.Results = new ExecutionResults(log);
            // ShowContext produces the "prepare Click" that every call list starts with.
            controller.ShowContext();
            return (controller, ui, instruments);
        }

        [Fact]
        public void HelpDependsOnTheMode()
        {
            // GetHelp adds nothing in Check mode. In Exercise it adds the step's help text, and in
            // Introductory it adds that text and a prompt naming the scalpel.
            var check = Start(SurgeryControllerMode.Check);
            check.Controller.GetHelp();
            Assert.Equal(new[] { "prepare Click" }, check.Ui.Calls);

            var exercise = Start(SurgeryControllerMode.Exercise);
            exercise.Controller.GetHelp();
            Assert.Equal(new[] { "prepare Click", "help Точка" }, exercise.Ui.Calls);

            var introductory = Start(SurgeryControllerMode.Introductory);
            introductory.Controller.GetHelp();
            Assert.Equal(new[] { "prepare Click", "help Точка", "prompt scalpel" }, introductory.Ui.Calls);
        }

        /// <summary>
        /// Pairs consecutive values into points, so Line(100, 700, 900, 700) gives (100,700) and
        /// (900,700); because the count is xy.Length / 2 rounded down, an odd last value is
        /// dropped.
        /// </summary>
        private static Polygon Line(params ushort[] xy) =>
            Polygon.MakeWith(Enumerable.Range(0, xy.Length / 2).Select(i => new Point(xy[2 * i], xy[2 * i + 1])).ToList());

        [Fact]
        public void StepsRunInOrderAcrossTheEmptyStage()
        {
            var (controller, ui, instruments) = Start(SurgeryControllerMode.Introductory);
            // A far tap and a wrong instrument are rejected; the alternative instrument passes.
            controller.Clicked(new Point(900, 900), instruments["scalpel"]);
            controller.Clicked(new Point(500, 500), instruments["hand"]);
            controller.Clicked(new Point(505, 505), instruments["scissors"]);
            // The area step: outside, then inside.
            controller.Clicked(new Point(50, 50), instruments["hand"]);
            controller.Clicked(new Point(200, 200), instruments["hand"]);
            // The line step follows over the empty stage: off the line, then along it.
            controller.GetHelp();
            controller.LineDrawn(Line(100, 700, 900, 700), instruments["scalpel"]);
            controller.LineDrawn(Line(900, 505, 100, 500), instruments["scalpel"]);
            // A rejected move adds "incorrect" and nothing else. An accepted click adds the next
            // step's "prepare", here Click and then Line. The accepted line adds "animation"
            // before the next "prepare Line". GetHelp on the line step adds its help and the
            // scalpel prompt.
            Assert.Equal(new[] { "prepare Click", "incorrect 900:900", "incorrect 500:500", "prepare Click", "incorrect 50:50", "prepare Line",
                "help Линия", "prompt scalpel", "incorrect", "animation", "prepare Line" }, ui.Calls);
            // A click on a line step is refused.
            Assert.Throws<System.InvalidOperationException>(() => controller.Clicked(new Point(1, 1), instruments["scalpel"]));
        }

        [Fact]
        public void ResultsCountEachStepOncePromptBeforeMistake()
        {
            var (controller, ui, instruments) = Start(SurgeryControllerMode.Exercise);
            // The first selection misses the scalpel and takes the clamp, which no step needs; the
            // hand is neither forgotten nor excess, and the alternative scissors are not excess later.
            controller.InventoryUsed(new[] { instruments["hand"], instruments["clamp"] }, new Instrument[0]);
            controller.InventoryUsed(new[] { instruments["scissors"] }, new[] { instruments["clamp"] });
            // Adding and removing the same instrument in one call is expected to throw.
            Assert.Throws<System.ArgumentException>(() => controller.InventoryUsed(new[] { instruments["hand"] }, new[] { instruments["hand"] }));

            controller.Clicked(new Point(900, 900), instruments["scalpel"]);       // mistake
            controller.Clicked(new Point(500, 500), instruments["scalpel"]);
            controller.GetHelp();                                                   // prompt outranks the mistake
            controller.Clicked(new Point(50, 50), instruments["hand"]);
            controller.Clicked(new Point(200, 200), instruments["hand"]);
            controller.LineDrawn(Line(100, 500, 900, 500), instruments["scalpel"]); // accurate
            controller.LineDrawn(Line(200, 200, 800, 200, 800, 800, 200, 800, 200, 200), instruments["scalpel"]);
            var text = (TextQuestion)ui.Question;
            controller.Answered(new Option[] { text.Options[0] });                  // mistake: two right answers
            controller.Answered(new Option[] { text.Options[3], text.Options[0] });
            var image = (ImageQuestion)ui.Question;
            // Results stay empty until the last step is answered, so completion is reported only
            // after the final action.
            Assert.Null(ui.Results);
            controller.Answered(new Option[] { image.Options[0] });

            // Six steps: the first has a mistake, the area step has a prompt that outranks its
            // mistake, both lines and the image question are accurate, and the text question has a
            // mistake. That gives 3 accurate, 2 with mistakes and 1 prompted, and 3 / 6 = 0.5.
            var results = ui.Results.Value;
            Assert.Equal(6, results.SurgeryActionsNumber);
            Assert.Equal(3, results.AccuratelyPerformedActions);
            Assert.Equal(2, results.ActionsWithMistakes);
            Assert.Equal(1, results.ActionsWithPromptRequested);
            Assert.Equal(0.5f, results.CorrectnessPercent);
            Assert.Equal(new[] { "scalpel" }, results.ForgottenInstruments.Select(i => i.Id));
            Assert.Equal(new[] { "clamp" }, results.ExcessInstruments.Select(i => i.Id));
        }

        [Fact]
        public void EveryAlternativeIsNoExcessAndMoveBackLeavesTheEmptyLastStage()
        {
            var instruments = new InstrumentDirectory(Packages.Instruments(Packages.TempFolder())).Instruments;
            ExecutionLog.Initialize(instruments);
            // Both actions accept any of the same three instruments, so every one of them is an
            // alternative for some step.
            var three = new[] { instruments["scalpel"], instruments["scissors"], instruments["clamp"] };
            var first = new ClickPointAction("p1", "", three, new[] { new Point(1, 1) }, 1, null, null);
            var second = new ClickPointAction("p2", "", three, new[] { new Point(2, 2) }, 1, null, null);
            var stages = new[] { new Stage("a", null, new List<Action> { first, second }), new Stage("b", null, new List<Action>()) };

            var log = new ExecutionLog(new SurgeryIdentifier("s", "s", "s"), stages, SurgeryControllerMode.Exercise);
            // The test expects no excess here, since scalpel and clamp are each an alternative for
            // a step, even though the actions also accept scissors.
            log.InstrumentsAddedFirstTime(new[] { instruments["scalpel"], instruments["clamp"] });
            Assert.Empty(log.ExcessInstruments);

            var enumerator = new ActionEnumeratior(stages);
            // The two actions of stage a can be reached, and the third MoveNext fails because
            // stage b holds no action.
            Assert.True(enumerator.MoveNext() && enumerator.MoveNext());
            Assert.False(enumerator.MoveNext());
            // Moving back from past the end is expected to land on the last real action, not in
            // the empty stage.
            Assert.True(enumerator.MoveBack());
            Assert.Same(second, enumerator.Current);
        }
    }
}
