/*
 * Loads an instrument catalogue from a package directory, either an in-memory volume built from a
 * stream or a folder on disk; both reach the same loader as an IDirectory. The loader reads
 * InstrumentDirectory.xml and builds every instrument type first, keyed by Id. It then builds each
 * instrument, resolving its type by Id and its image and icon files by name in the same directory.
 * Results are exposed as the Types list and the Instruments dictionary keyed by instrument Id. A
 * missing list, image or icon file stops loading with a DataException that names the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using FSCommon;

namespace CutChecker.Common
{
    [Serializable]
    public class Instrument
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public InstrumentType Type { get; internal set; }
        public string Description { get; internal set; }
        public Image Image { get;internal set; }
        public Image Icon { get; internal set; }

        public override string ToString()
        {
            // Type, Image and Icon are left out of the text.
            return String.Format("Id='{0}' Name='{1}' Description='{2}'", Id, Name, Description);
        }
    }

    /// <summary>
    /// Being a struct, each Instrument holds its own copy of the type taken from the types
    /// dictionary, not a shared reference.
    /// </summary>
    public struct InstrumentType
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
    }

    public class InstrumentDirectory
    {
        /// <summary>
        /// Set once per load from the type dictionary's values, so it holds each distinct type Id
        /// once.
        /// </summary>
        public ICollection<InstrumentType> Types { get; private set; }

        /// <summary>
        /// The stream is disposed here, once the in-memory volume has been built from it.
        /// </summary>
        public InstrumentDirectory(System.IO.Stream instrumentsDataStream)
        {
            MemFS.Volume instrumentsVolume;
            using (instrumentsDataStream)
            {
                instrumentsVolume = MemFS.Volume.CreateFromImage(instrumentsDataStream);
            }

            MemFS.Directory instrumetsData = instrumentsVolume.Root;
            LoadInstrumets(instrumetsData);
        }

        public InstrumentDirectory(string instrumentsDataPath)
        {
            // This loader is created but never used.
            SurgeryLoader loader = new SurgeryLoader();
            Folder instrumetsData = new Folder(instrumentsDataPath);
            LoadInstrumets(instrumetsData);
        }

        public IDictionary<string, Instrument> Instruments
        {
            // Null until LoadInstrumets assigns it; both constructors call the loader, so a
            // constructed object always has it set.
            get { return _instruments; }
        }

        private void LoadInstrumets(IDirectory instrumetsData)
        {
            const string instrumentsListFileName = "InstrumentDirectory.xml";
            const string lostFileMessage = "В пакете инструментов отсутствует файл {0}";

            IFile instrumentsListFile;
            // Without the list file nothing else can be read, so loading stops before any XML is
            // parsed.
            if (!instrumetsData.TryGetFile(instrumentsListFileName, out instrumentsListFile))
            {
                throw new DataException(string.Format(lostFileMessage, instrumentsListFileName));
            }

            // DTD processing is prohibited, so a document type declaration in the package is
            // rejected.
            var instrumetsDocument = XDocument.Load(new System.Xml.XmlTextReader(instrumentsListFile.Stream) { DtdProcessing = System.Xml.DtdProcessing.Prohibit });

            // A missing Types section or attribute throws NullReferenceException, and a duplicate
            // type Id throws ArgumentException.
            var typesElements = instrumetsDocument.Root.Element("Types").Elements("Type");
            var types = new Dictionary<string, InstrumentType>();
            foreach (var typeElement in typesElements)
            {
                var typeId = typeElement.Attribute("Id").Value;

                var type = new InstrumentType
                {
                    Id = typeId,
                    Name = typeElement.Attribute("Name").Value
                };
                types.Add(typeId, type);
            }
            // All types are collected before any instrument is read, so instruments can refer to
            // types by Id.
            Types = types.Values.ToList();

            // Elements over a sequence gathers Instrument children of every Instruments element,
            // and yields nothing when there is none, unlike the Types lookup above.
            var instruments = instrumetsDocument.Root.Elements("Instruments").Elements("Instrument");
            // Assigned before the loop because the loop adds through the Instruments property,
            // which returns this field.
            _instruments = new Dictionary<string, Instrument>();
            foreach (var instrumentElement in instruments)
            {
                var typeId = instrumentElement.Attribute("Type").Value;
                // An instrument that names an unknown type throws KeyNotFoundException.
                var type = types[typeId];
                // Value on a missing ImageName or IconName element throws NullReferenceException.
                var imageName = instrumentElement.Element("ImageName").Value;
                var iconName = instrumentElement.Element("IconName").Value;
                var descriptionElement = instrumentElement.Element("Description");
                // Description is optional and becomes an empty string; ImageName and IconName are
                // required.
                var description = descriptionElement == null ? string.Empty : descriptionElement.Value;

                IFile imageFile;
                // Image and icon are looked up in the same package directory as the list file;
                // each Image only wraps its file.
                if (!instrumetsData.TryGetFile(imageName, out imageFile))
                {
                    throw new DataException(string.Format(lostFileMessage, imageName));
                }

                IFile iconFile;
                if (!instrumetsData.TryGetFile(iconName, out iconFile))
                {
                    throw new DataException(string.Format(lostFileMessage, iconName));
                }

                // Id and Name are read only after both files are found, so a missing file is
                // reported before any missing attribute.
                var instrument = new Instrument
                {
                    Id = instrumentElement.Attribute("Id").Value,
                    Name = instrumentElement.Attribute("Name").Value,
                    Type = type,
                    Description = description,
                    Image = new Image(imageFile),
                    Icon = new Image(iconFile)
                };

                // A duplicate instrument Id throws ArgumentException.
                Instruments.Add(instrument.Id, instrument);
            }
        }

        private Dictionary<string, Instrument> _instruments;
    }
}
