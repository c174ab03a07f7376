/*
 * Plays the shipped operation through the host with scripted clicks, taps, drags and waits, one
 * test per kind of step. The constants are input that completes one step each and must be joined
 * in step order, because a step is only offered after the earlier ones succeed. The field image is
 * named by its size, which grows from 101x101 by one for each step passed, so the size in a dump
 * tells which step is current.
 */
using Xunit;

namespace Tests
{
    /// <summary>The shipped operation through the host, step by step (README: field point to screen pixel).</summary>
    public class OperationTests
    {
        /// <summary>
        /// Selects the scalpel, forceps and scissors in the inventory and continues. The hand is
        /// already on the tray, so every step has its instrument.
        /// </summary>
        private const string Start = "click StartButton\nclick scalpel\nclick forceps\nclick scissors\nclick InventoryContinue\n";
        /// <summary>
        /// Picks the hand on the tray and taps the target point, which is the first step.
        /// </summary>
        private const string Point = "click Рука\ntap 690 300\n";
        /// <summary>
        /// The drag runs from lower left up to the right, and wait 1 lets the incision animation
        /// end before the next step.
        /// </summary>
        private const string Incision = "click Скальпель\ndrag 640 350 740 250\nwait 1\n";
        private const string Area = "click Пинцет\ntap 640 350\n";
        private const string Questions = "click Волковича-Дьяконова\nclick 24x24\n";
        /// <summary>
        /// Five points that return to the first close a rectangle for the contour step.
        /// </summary>
        private const string Contour = "click Ножницы\ndrag 540 250 740 250 740 450 540 450 540 250\n";

        /// <summary>
        /// Runs the script and splits the output into screen dumps, where index n is the n-th show.
        /// </summary>
        private static string[] Shows(string input) => MenuTests.Host(input).Split("== screen");

        private static void Rejected(string show, string field)
        {
            Assert.Contains("flash ErrorBackground", show);
            Assert.Contains("image Field: " + field, show);
        }

        [Fact]
        public void InventoryPutsTilesOnTheTrayAndTakesThemOff()
        {
            // Clicking a tray tile, here the retractor, takes it off the tray and unmarks it in
            // the list.
            var shows = Shows("click StartButton\nclick scalpel\nclick retractor\nshow\nclick Ранорасширитель\nclick Рука\nshow\nclick InventoryContinue\nshow\n");
            Assert.Contains("tray Рука\ntray Скальпель\ntray Ранорасширитель\n", shows[1]);
            Assert.Contains("inventory retractor Ранорасширитель (selected)", shows[1]);
            Assert.Contains("tray Рука\ntray Скальпель\ntext", shows[2]);
            Assert.Contains("inventory retractor Ранорасширитель\n", shows[2]);
            Assert.Contains("image Field: 101x101", shows[3]);
            Assert.DoesNotContain("InventoryText", shows[3]);
        }

        [Fact]
        public void TapAPoint()
        {
            var shows = Shows(Start + "click Скальпель\ntap 690 300\nshow\nclick Рука\ntap 600 400\nshow\n" + Point + "show\n");
            // The scalpel is the wrong instrument for the point, even at the right place.
            Rejected(shows[1], "101x101");
            Assert.Matches("line DrawArea: \\d+ points error", shows[1]);
            // The hand at a wrong place is rejected too, and the try is drawn as an error line.
            Rejected(shows[2], "101x101");
            Assert.Matches("line DrawArea: \\d+ points error", shows[2]);
            // Only the hand at the right point advances the field to 102x102.
            Assert.Contains("image Field: 102x102", shows[3]);
            Assert.DoesNotContain("line DrawArea", shows[3]);
        }

        [Fact]
        public void TapAnArea()
        {
            // The forceps tap at 450 200 misses the area, while the tap at 640 350 leads on to the
            // first question.
            var shows = Shows(Start + Point + Incision + "click Пинцет\ntap 450 200\nshow\n" + Area + "show\n");
            Rejected(shows[1], "103x103");
            Assert.Contains("text Question: Какой доступ использован?", shows[2]);
        }

        [Fact]
        public void DrawALineAndItsAnimationPlays()
        {
            // The drag from 640 250 to 740 350 runs the other way and is rejected. The drag from
            // 640 350 to 740 250 plays the animation.
            var shows = Shows(Start + Point + "click Скальпель\ndrag 640 250 740 350\nshow\nclick Скальпель\ndrag 640 350 740 250\nshow\nwait 1\nshow\n");
            Rejected(shows[1], "102x102");
            Assert.Matches("image Animation: 5[123]x5[123]", shows[2]);
            // Help is locked while the animation plays and becomes usable once it has ended.
            Assert.Contains("button HelpButton \"Помощь\" locked", shows[2]);
            Assert.Contains("image Field: 103x103", shows[3]);
            Assert.DoesNotContain("image Animation", shows[3]);
            Assert.Contains("button HelpButton \"Помощь\" usable", shows[3]);
        }

        [Fact]
        public void DrawAContour()
        {
            // A single open stroke is rejected, while the closed rectangle ends the operation and
            // opens the results.
            var shows = Shows(Start + Point + Incision + Area + Questions + "click Ножницы\ndrag 540 250 740 250\nshow\n" + Contour + "show\n");
            Rejected(shows[1], "104x104");
            Assert.Contains("text ResultTitle: Операция", shows[2]);
        }

        [Fact]
        public void AnswerATextQuestion()
        {
            var shows = Shows(Start + Point + Incision + Area + "click Пфаненштиля\nshow\nclick Волковича-Дьяконова\nshow\n");
            // A wrong option is flagged as an error and the question stays on screen.
            Assert.Contains("\"Пфаненштиля\" usable error", shows[1]);
            Assert.Contains("text Question: На какой картинке червеобразный отросток?", shows[2]);
        }

        [Fact]
        public void AnswerAPictureQuestion()
        {
            // The pictures are named by size: 40x40 is a wrong choice and 24x24 is the right one.
            var shows = Shows(Start + Point + Incision + Area + "click Волковича-Дьяконова\nclick 40x40\nshow\nclick 24x24\nshow\n");
            Assert.Contains("text Question: На какой картинке", shows[1]);
            Assert.Matches("frame Frame\\d: ", shows[1]);
            Assert.Contains("image Field: 104x104", shows[2]);
        }

        [Fact]
        public void HelpDependsOnTheMode()
        {
            // In the default exercise mode help is only text, with no guide line.
            var exercise = Shows(Start + "click HelpButton\nshow\n")[1];
            Assert.Contains("text HelpText: Найдите рукой точку Мак-Бурнея", exercise);
            Assert.DoesNotContain("HelpLineBackground", exercise);

            var introductory = Shows("click Introductory\nclick StartButton\nclick scalpel\nclick forceps\nclick InventoryContinue\nclick HelpButton\nshow\n" +
                Point + Incision + Area + "click HelpButton\nshow\n" + Questions + "click HelpButton\nshow\nclick InventoryButton\nshow\n");
            Assert.Contains("text HelpText: Найдите рукой", introductory[1]);
            // In introductory mode help marks the needed tile and draws a guide line.
            Assert.Contains("tray Рука (help)", introductory[1]);
            Assert.Matches("line HelpLineBackground: \\d+ points help", introductory[1]);
            Assert.Contains("\"Волковича-Дьяконова\" usable help", introductory[2]);
            // Scissors are not on the tray: the inventory button blinks and shows them.
            Assert.Contains("flash InventoryBack", introductory[3]);
            Assert.Contains("inventory scissors Ножницы (help)", introductory[4]);

            var check = Shows("click Check\n" + Start + "click HelpButton\nshow\n")[1];
            // Check mode locks the help button and shows no help text.
            Assert.Contains("button HelpButton \"Помощь\" locked", check);
            Assert.DoesNotContain("HelpText", check);
        }

        [Fact]
        public void InventoryDuringTheOperationCountsNeedlessInstruments()
        {
            var shows = Shows(Start + "click InventoryButton\nshow\nclick retractor\nclick InventoryContinue\nshow\n" + Point + Incision + Area + Questions + Contour + "show\n");
            Assert.Contains("text InventoryText:", shows[1]);
            // An instrument added during the operation goes to the end of the tray.
            Assert.Contains("tray Ранорасширитель\nimage Field: 101x101", shows[2]);
            // The retractor is never used, so it counts as excess.
            Assert.Contains("text ExcessCount: 1", shows[3]);
            Assert.Contains("tray Ранорасширитель (excess, locked)", shows[3]);

            // Taking off a tile added after the suggested instrument leaves that one chosen.
            var chosen = Shows("click Introductory\nclick StartButton\nclick scalpel\nclick forceps\nclick InventoryContinue\n" + Point + Incision + Area + Questions +
                "click HelpButton\nclick InventoryButton\nclick scissors\nclick InventoryButton\nclick retractor\nclick Ранорасширитель\nclick InventoryContinue\nshow\n")[1];
            Assert.Contains("tray Пинцет\ntray Ножницы (selected)", chosen);
        }

        [Fact]
        public void ResultsAfterAMistakeAndAHelp()
        {
            var shows = Shows("click StartButton\nclick scalpel\nclick forceps\nclick InventoryContinue\nclick HelpButton\n" + Point + Incision +
                "click Пинцет\ntap 450 200\n" + Area + Questions + "click InventoryButton\nclick scissors\nclick InventoryContinue\n" + Contour + "show\nhover CorrectItem\nshow\n");
            // Four of the six steps pass without a mistake or help. 4/6 is 66.7 and the percent
            // shows 66, so the value is truncated, not rounded.
            Assert.Contains("text ResultTitle: Операция \"Удаление червеобразного отростка доступом Волковича-Дьяконова.\" пройдена\n" +
                "text ProgressText: Шагов выполнено без ошибок и без подсказок: 4/6\ntext PercentText: 66%\ntext TimeText: 00:0", shows[1]);
            // AddedCount 1 is the scissors taken during the operation. They are marked forgotten
            // because they were not chosen at the start.
            Assert.Contains("text CorrectCount: 4\ntext IncorrectCount: 1\ntext HelpCount: 1\ntext ExcessCount: 0\ntext AddedCount: 1", shows[1]);
            Assert.Contains("tray Рука (locked)\ntray Скальпель (locked)\ntray Пинцет (locked)\ntray Ножницы (forgotten, locked)", shows[1]);
            // The description of correct steps appears only after hovering over its item.
            Assert.DoesNotContain("CorrectDescription", shows[1]);
            Assert.Contains("text CorrectDescription: Шаги, выполненные без ошибок и подсказок", shows[2]);
        }

        [Fact]
        public void MainMenuDuringAnOperation()
        {
            // Leaves for the menu and continues, then starts again and is asked whether to begin a
            // new operation, declining first and then accepting.
            var shows = Shows(Start + Point + "click MainMenuButton\nshow\nclick MenuContinueButton\nshow\nclick MainMenuButton\nclick StartButton\nshow\n" +
                "click NewSurgeryNo\nshow\nclick StartButton\nclick NewSurgeryYes\nshow\n");
            Assert.Contains("text Title: ОПЕРАЦИИ", shows[1]);
            Assert.Contains("button MenuContinueButton \"Продолжить операцию\" usable", shows[1]);
            Assert.Contains("image Field: 102x102", shows[2]);
            Assert.Contains("button NewSurgeryYes \"Да\" usable", shows[3]);
            Assert.DoesNotContain("button NewSurgeryYes", shows[4]);
            // Accepting starts over: the tray holds only the hand and the scalpel is back in the
            // list.
            Assert.Contains("tray Рука\ntext InventoryText", shows[5]);
            Assert.Contains("inventory scalpel Скальпель\n", shows[5]);
        }
    }
}
