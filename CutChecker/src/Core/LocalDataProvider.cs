/*
 * Finds the training packages in a folder and loads the instrument directory and the surgeries
 * they contain. Initialize lists the folder's files and indexes the ".pak" ones. The file
 * "instruments.pak" becomes the instrument source, and every other package becomes a surgery keyed
 * by a description built from its file name. Initialize must run before the other public methods,
 * which throw InvalidOperationException until then. Failures while loading a surgery are logged
 * and rethrown as DataException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CutChecker.Core
{
    using Common;

    /// <summary>
    /// Получает данные для работы виртуального хирурга
    /// из файловой системы компьютера.
    /// </summary>
    internal class LocalDataProvider
    {
        /// <summary>
        /// Compared case-sensitively with the file name, while the extension is lower-cased before
        /// comparison. So "INSTRUMENTS.PAK" is indexed as a surgery, not as the instrument package.
        /// </summary>
        private const string instrumentsPackageName = "instruments.pak";
        private const string packageExtension = ".pak";
        private const string uninitializedStateMessage = "LocalDataProvider is not initialized.";

        private readonly ILogger _log;

        /// <summary>
        /// Set by AnalyzeAvailablePackages; initialization throws if no instruments package is
        /// found.
        /// </summary>
        private Package _instrumentsPackage;
        
        // Перечень доступных операций (описания операций и соответствующих пакетов).
        private Dictionary<SurgeryDescription, Package> _availableSurgeryOperations;

        /// <summary>
        /// Создает новый экземпляр LocalDataProvider.
        /// </summary>
        /// <param name="log">
        /// Средство ведения журнала.
        /// </param>
        public LocalDataProvider(ILogger log)
        {
            // Used only to report surgery loading errors.
            _log = log;
        }

        /// <summary>
        /// Инициализирует данный экземпляр поставщика данных
        /// на основе пакетов из указанного каталога.
        /// </summary>
        /// <param name="packagesFolder">
        /// Путь к каталогу с пакетами учебного содержимого.
        /// </param>
        public void Initialize(string packagesFolder)
        {
            // Resolves a relative folder against the process's current directory.
            packagesFolder = Path.GetFullPath(packagesFolder);

            // GetFiles does not recurse; every file is wrapped here and filtered by extension
            // later.
            Package[] availablePackages =
                Directory.GetFiles(packagesFolder).Select(packageFile => new Package(packageFile)).ToArray();

            AnalyzeAvailablePackages(availablePackages);
        }

        /// <summary>
        /// Возвращает описания всех доступных операций.
        /// </summary>
        /// <returns>
        /// Все доступные операции.
        /// </returns>
        public SurgeryDescription[] GetAvailableSurgeryOperations()
        {
            // Still null until Initialize has indexed the packages.
            if (_availableSurgeryOperations == null)
            {
                throw new InvalidOperationException(uninitializedStateMessage);
            }

            return _availableSurgeryOperations.Keys.ToArray();
        }

        /// <summary>
        /// Загружает справочник инструментов.
        /// </summary>
        public InstrumentDirectory GetInstrumentsData()
        {
            if (_instrumentsPackage == null)
                throw new InvalidOperationException(uninitializedStateMessage);
            InstrumentDirectory instrumentDirectory;
            // Read access with FileShare.ReadWrite lets other processes keep the file open for
            // reading or writing.
            using (var instrumentsFile = new FileStream(_instrumentsPackage.FilePath, FileMode.Open,
                    FileAccess.Read, FileShare.ReadWrite))
            {
                instrumentDirectory = new InstrumentDirectory(instrumentsFile);
            }

            return instrumentDirectory;
        }

        /// <summary>
        /// Загружает специфическую информацию (например, порядок этапов и действий)
        /// для операции, соответствующей указанному описанию.
        /// </summary>
        /// <param name="surgeryDescription">
        /// Описание требуемой операции.
        /// </param>
        /// <returns>
        /// Запись операции, соответствующая указанному описанию.
        /// </returns>
        public Surgery GetSurgeryData(SurgeryDescription surgeryDescription)
        {
            if (_availableSurgeryOperations == null)
            {
                throw new InvalidOperationException(uninitializedStateMessage);
            }

            Package package;
            // Lookup relies on SurgeryDescription equality; a description that is not in the index
            // throws ArgumentOutOfRangeException.
            if (!_availableSurgeryOperations.TryGetValue(surgeryDescription, out package))
            {
                throw new ArgumentOutOfRangeException("surgeryDescription", "Unknown surgery description.");
            }

            Surgery surgeryData;
            
            // Any exception from opening or parsing is logged with the package name and exception
            // type, then wrapped in DataException. StartNewSurgery catches that type and shows the
            // message.
            try
            {
                using (var fileStream = new FileStream(package.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    surgeryData = SurgeryLoader.LoadSurgeryOperation(fileStream);
                }
            }
            catch (Exception ex)
            {
                string msg = string.Format("Ошибка при загрузке операции. Пакет {0} {1}:{2}",
                    package.FileName, ex.GetType(), ex.Message);
                
                _log.Error(msg, ex);
                throw new DataException(msg, ex);
            }

            return surgeryData;
        }

        // Анализирует и индексирует имеющиеся пакеты.
        private void AnalyzeAvailablePackages(Package[] availablePackages)
        {
            // Rebuilt on each call, so surgeries from an earlier Initialize are dropped.
            _availableSurgeryOperations = new Dictionary<SurgeryDescription, Package>(availablePackages.Length);

            foreach (Package package in availablePackages)
            {
                // ищем учебный пакет
                if (packageExtension.Equals(package.Extension.ToLower()))
                {
                    if (instrumentsPackageName.Equals(package.FileName))
                    {
                        _instrumentsPackage = package;
                        continue;
                    }

                    // All three description values are the file name without its extension, so
                    // "appendectomy.pak" gives "appendectomy" three times.
                    SurgeryDescription description = new SurgeryDescription(package.Id, package.Id, package.Id);

                    // Dictionary.Add throws if an equal description is already present.
                    _availableSurgeryOperations.Add(description, package);
                }
            }

            // Without the instrument package nothing can be loaded, so initialization fails as a
            // whole.
            if (_instrumentsPackage == null)
            {
                throw new DataException("The instruments package was not found.");
            }
        }

        /// <summary>
        /// Splits a file path into the name, extension and id used for indexing.
        /// </summary>
        private class Package
        {
            public Package(string filePath)
            {
                FilePath = filePath;
                FileName = Path.GetFileName(FilePath);
                Id = Path.GetFileNameWithoutExtension(FileName);
                Extension = Path.GetExtension(FileName);
            }

            public string FilePath { get; private set; }

            public string FileName { get; private set; }

            public string Id { get; private set; }

            public string Extension { get; private set; }
        }
    }
}
