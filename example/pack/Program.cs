// The libraries' example: packs a content folder (instruments or one operation) into a .pak, a MemFS
// image that the program loads. The folder is loaded with the folder loaders first, so a broken
// source is reported instead of packed.
using System;
using System.IO;
using System.Linq;
using CutChecker.Common;
using Volume = MemFS.Volume;

if (args.Length < 2)
{
    Console.Error.WriteLine("usage: pack <content folder> <output .pak> [instruments folder]");
    return 2;
}
var folder = Path.GetFullPath(args[0]);
var output = args[1];
try
{
    if (System.IO.File.Exists(Path.Combine(folder, "InstrumentDirectory.xml")))
    {
        var instruments = new InstrumentDirectory(folder);
        Console.WriteLine($"instruments: {instruments.Instruments.Count}");
    }
    else
    {
        var instrumentsFolder = args.Length > 2 ? args[2] : Path.Combine(folder, "..", "instruments");
        SurgeryLoader.Initialize(new InstrumentDirectory(instrumentsFolder).Instruments);
        var surgery = SurgeryLoader.LoadSurgeryOperation(folder);
        Console.WriteLine($"operation '{surgery.Name}': {surgery.Stages.Count} stages, {surgery.Stages.Sum(s => s.Actions.Count)} steps");
    }
}
catch (Exception e)
{
    Console.Error.WriteLine($"{folder}: {e.Message}");
    return 1;
}

var volume = new Volume();
var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal);
foreach (var file in files)
{
    using (var data = System.IO.File.OpenRead(file))
    {
        volume.AddFile(Path.GetRelativePath(folder, file).Replace('\\', '/'), data, (ulong)data.Length);
    }
}
using (var image = System.IO.File.Create(output))
{
    volume.WriteToImage(image);
}
Console.WriteLine($"{output}: {volume.DataLength} bytes of data");
return 0;
