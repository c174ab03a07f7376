/*
 * Runs the host program in its own process with a script of commands on standard input, then
 * checks the text it prints. Each show command prints a screen dump headed by "== screen".
 * Splitting on that header puts any output before the first dump at index 0 and the n-th dump at
 * index n. Without a data folder the host uses the shipped packages; DataFolder builds a folder
 * that holds only the chosen packages.
 */
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>The menu through the host (start, operations, modes, starting one), each in a process of its own.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Path of a package shipped with the project, used as a copy source.
        /// </summary>
        public static string Shipped(string name) => Path.Combine(Run.Root, "Assets", "Resources", "packages", name);

        /// <summary>A data folder whose packages folder holds the given packages (name, source file).</summary>
        public static string DataFolder(params (string Name, string Source)[] packages)
        {
            var data = Packages.TempFolder();
            var folder = Directory.CreateDirectory(Path.Combine(data, "Resources", "packages")).FullName;
            // The target name may differ from the source, so one package can appear under several
            // names.
            foreach (var package in packages) File.Copy(package.Source, Path.Combine(folder, package.Name));
            return data;
        }

        /// <summary>
        /// Only the printed output is returned.
        /// </summary>
        public static string Host(string input, string data = null) =>
            data == null ? Run.Program("host", input).Output : Run.Program("host", input, data).Output;

        [Fact]
        public void StartShowsTheMenu()
        {
            var output = Host("show\n");
            Assert.Contains("text Title: ОПЕРАЦИИ", output);
            // Dump lines read kind, object name, quoted label and then flags. The first operation
            // starts out selected.
            Assert.Contains("button SurgeryItem(Clone) \"appendectomy\" usable selected", output);
            Assert.Contains("text Header: APPENDECTOMY", output);
            Assert.Contains("text DescriptionText: appendectomy", output);
            Assert.Contains("toggle Exercise \"Обучающий\" usable selected", output);
            Assert.Contains("toggle Check \"Контрольный\" usable", output);
            Assert.Contains("toggle Introductory \"Ознакомительный\" usable", output);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void WithoutInstrumentsTheLoaderErrorIsLogged()
        {
            var output = Host("show\n", DataFolder(("appendectomy.pak", Shipped("appendectomy.pak"))));
            // Without instruments.pak the loader error is logged and the menu is never filled.
            Assert.Contains("[error] DataException: The instruments package was not found.", output);
            Assert.DoesNotContain("text Title: ОПЕРАЦИИ", output);
        }

        [Fact]
        public void SelectingAnOperationHighlightsItAndShowsItsDescription()
        {
            var data = DataFolder(("instruments.pak", Shipped("instruments.pak")), ("appendectomy.pak", Shipped("appendectomy.pak")),
                ("cholecystectomy.pak", Shipped("appendectomy.pak")));
            var output = Host("click cholecystectomy\nshow\nclick appendectomy\nshow\n", data);
            var shows = output.Split("== screen");
            Assert.Contains("button SurgeryItem(Clone) \"cholecystectomy\" usable selected", shows[1]);
            // The newline right after usable asserts that this item has no selected flag.
            Assert.Contains("button SurgeryItem(Clone) \"appendectomy\" usable\n", shows[1]);
            Assert.Contains("text Header: CHOLECYSTECTOMY", shows[1]);
            Assert.Contains("text DescriptionText: cholecystectomy", shows[1]);
            Assert.Contains("button SurgeryItem(Clone) \"appendectomy\" usable selected", shows[2]);
            Assert.Contains("text Header: APPENDECTOMY", shows[2]);
        }

        [Fact]
        public void TheChosenModeIsTheModeOfTheNextStart()
        {
            var output = Host("click Контрольный\nshow\nclick StartButton\nshow\n");
            var shows = output.Split("== screen");
            Assert.Contains("toggle Check \"Контрольный\" usable on selected", shows[1]);
            Assert.Contains("toggle Exercise \"Обучающий\" usable\n", shows[1]);
            Assert.Contains("text ModeDescription: В проверочном режиме недоступны подсказки", shows[1]);
            // The mode chosen in the menu is reported when the operation starts, and in Check mode
            // the help button is locked.
            Assert.Contains("Mode is 'Check'", output);
            Assert.Contains("button HelpButton \"Помощь\" locked", shows[2]);
        }

        [Fact]
        public void StartOpensTheInventory()
        {
            var output = Host("click StartButton\nshow\n");
            Assert.Contains("text Title: ИНСТРУМЕНТЫ", output);
            Assert.Contains("text InventoryText: Выберите инструменты для выполнения операции \"appendectomy\"", output);
            // Tiles are grouped under their type header in this order, and the tray starts out
            // holding only the hand.
            Assert.Contains("text Header: Режущие\ninventory scalpel Скальпель\ninventory scissors Ножницы\n", output);
            Assert.Contains("text Header: Удерживающие\ninventory forceps Пинцет\ninventory clamp Зажим\ninventory retractor Ранорасширитель\n", output);
            Assert.Contains("tray Рука\n", output);
            Assert.Contains("button InventoryContinue \"Продолжить\" usable", output);
        }

        [Fact]
        public void ABrokenPackageShowsTheLoaderMessage()
        {
            // broken.pak is a copy of instruments.pak, so it has no surgery.xml.
            var data = DataFolder(("instruments.pak", Shipped("instruments.pak")), ("broken.pak", Shipped("instruments.pak")));
            var output = Host("click broken\nclick StartButton\nshow\nclick OK\nshow\n", data);
            var shows = output.Split("== screen");
            Assert.Contains("text MessageText: Surgery loading failed. Ошибка при загрузке операции. Пакет broken.pak", shows[1]);
            Assert.Contains("В пакете операции отсутствует файл surgery.xml", shows[1]);
            Assert.Contains("button MessageOk \"OK\" usable", shows[1]);
            // OK closes the message and returns to the menu.
            Assert.DoesNotContain("MessageText", shows[2]);
            Assert.Contains("toggle Check \"Контрольный\" usable", shows[2]);
        }
    }
}
