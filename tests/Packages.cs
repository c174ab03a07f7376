/*
 * Builds test inputs on disk: a temporary root from TempFolder, and under it an instrument folder
 * and a surgery folder whose XML comes from the constants below. Tests either hand these folders
 * to the pack program or pass a folder to Pack for an in-memory image. Each method writes every
 * file name its XML references, so a test can break a package by deleting a single file.
 */
using System;
using System.IO;
using System.Linq;
using Volume = MemFS.Volume;

namespace Tests
{
    /// <summary>
    /// Writes a small instrument folder and operation folder for the loader tests, and packs a
    /// folder into a MemFS image.
    /// </summary>
    internal static class Packages
    {
        /// <summary>
        /// Four instruments of two types. clamp reuses the scissors images, so three image files
        /// cover all of them, and only scalpel carries a Description.
        /// </summary>
        public const string InstrumentsXml =
            "<InstrumentDirectory><Types><Type Id='hands' Name='Руки'/><Type Id='cut' Name='Режущие'/></Types>" +
            "<Instruments>" +
            "<Instrument Id='hand' Name='Рука' Type='hands'><ImageName>hand.png</ImageName><IconName>hand.png</IconName></Instrument>" +
            "<Instrument Id='scalpel' Name='Скальпель' Type='cut'><ImageName>scalpel.png</ImageName><IconName>scalpel.png</IconName><Description>Режет</Description></Instrument>" +
            "<Instrument Id='scissors' Name='Ножницы' Type='cut'><ImageName>scissors.png</ImageName><IconName>scissors.png</IconName></Instrument>" +
            "<Instrument Id='clamp' Name='Зажим' Type='cut'><ImageName>scissors.png</ImageName><IconName>scissors.png</IconName></Instrument>" +
            "</Instruments></InstrumentDirectory>";

        /// <summary>
        /// One operation with three stages, the middle one with no actions. The first stage holds a
        /// point click and an area click. The last holds a line, a contour, a text question with
        /// two of four options right, and an image question. The animation names only f2.png, with
        /// its own exposure and a LastFrameExposure.
        /// </summary>
        public const string SurgeryXml =
            "<Surgery Id='test' Name='Тестовая'><Description>Описание</Description>" +
            "<OperatingField Width='1000' Height='1000'/>" +
            "<PointThreshold Value='400'/><LineThreshold Value='900'/><ContourThreshold Value='1600'/>" +
            "<AnimationFrameRate Value='10'/>" +
            "<Stages>" +
            "<Stage Name='Разрез'><Description>Первый</Description>" +
            "<ClickPointAction Id='p' InstrumentId='scalpel' AlternativeInstrumentId='scissors'><TextHelp>Точка</TextHelp>" +
            "<Point X='500' Y='500'/><Background Path='bg.png'/><Threshold Value='100'/></ClickPointAction>" +
            "<ClickAreaAction Id='a' InstrumentId='hand'><TextHelp>Область</TextHelp>" +
            "<TargetContour><Point X='100' Y='100'/><Point X='300' Y='100'/><Point X='300' Y='300'/><Point X='100' Y='300'/></TargetContour>" +
            "<Background Path='bg.png'/></ClickAreaAction>" +
            "</Stage>" +
            "<Stage Name='Пустой'><Description/></Stage>" +
            "<Stage Name='Линии'><Description>Второй</Description>" +
            "<DrawLineAction Id='l' InstrumentId='scalpel'><TextHelp>Линия</TextHelp>" +
            "<TargetLine><Point X='100' Y='500'/><Point X='900' Y='500'/></TargetLine><Background Path='bg.png'/>" +
            "<Animation Path='anim' LastFrameExposure='1000'><Frame Name='f2.png' Exposure='500'/></Animation></DrawLineAction>" +
            "<DrawAreaAction Id='c' InstrumentId='scalpel'><TextHelp>Контур</TextHelp>" +
            "<TargetContour><Point X='200' Y='200'/><Point X='800' Y='200'/><Point X='800' Y='800'/><Point X='200' Y='800'/></TargetContour>" +
            "<Background Path='bg.png'/></DrawAreaAction>" +
            "<TextQuestion Id='t'><TextHelp>Вопрос</TextHelp><Text>Что?</Text>" +
            "<Option Value='Да' IsRight='true'/><Option Value='Нет'/><Option Value='Не знаю'/><Option Value='Оба' IsRight='true'/></TextQuestion>" +
            "<ImageQuestion Id='i'><TextHelp>Картинка</TextHelp><Text>Какая?</Text>" +
            "<Option Path='o1.png' IsRight='true'/><Option Path='o2.png'/></ImageQuestion>" +
            "</Stage></Stages></Surgery>";

        public static string Instruments(string root)
        {
            // Directory.CreateDirectory returns the existing folder when it is already there, so a
            // second call with the same root overwrites the same files.
            var folder = Directory.CreateDirectory(Path.Combine(root, "instruments")).FullName;
            File.WriteAllText(Path.Combine(folder, "InstrumentDirectory.xml"), InstrumentsXml);
            foreach (var name in new[] { "hand.png", "scalpel.png", "scissors.png" })
                File.WriteAllBytes(Path.Combine(folder, name), new byte[] { 1, 2, 3 });
            return folder;
        }

        public static string Surgery(string root)
        {
            // The folder is named test, the same as the Id in SurgeryXml.
            var folder = Directory.CreateDirectory(Path.Combine(root, "test")).FullName;
            File.WriteAllText(Path.Combine(folder, "surgery.xml"), SurgeryXml);
            foreach (var name in new[] { "bg.png", "o1.png", "o2.png" })
                File.WriteAllBytes(Path.Combine(folder, name), new byte[] { 4, 5 });
            // Frames go into the anim subfolder that the Animation Path attribute names. All three
            // are written although the XML lists only f2.png.
            var anim = Directory.CreateDirectory(Path.Combine(folder, "anim")).FullName;
            foreach (var name in new[] { "f1.png", "f2.png", "f3.png" })
                File.WriteAllBytes(Path.Combine(anim, name), new byte[] { 6 });
            return folder;
        }

        /// <summary>Packs every file of a folder, by relative path, into a MemFS image.</summary>
        public static MemoryStream Pack(string folder)
        {
            var volume = new Volume();
            // Sorting with ordinal comparison gives the image the same entry order on every run
            // and culture, whatever order Directory.GetFiles returns. Entry names are relative to
            // the folder and use the platform's separator, for example anim/f1.png on Linux.
            foreach (var path in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
                using (var data = File.OpenRead(path))
                    volume.AddFile(Path.GetRelativePath(folder, path), data, (ulong)data.Length);
            var image = new MemoryStream();
            volume.WriteToImage(image);
            // The stream is rewound so the caller can read the image from the start.
            image.Position = 0;
            return image;
        }

        public static string TempFolder()
        {
            // A random suffix gives each call its own folder. Nothing here deletes it afterwards.
            var path = Path.Combine(Path.GetTempPath(), "surgery-tests-" + Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
