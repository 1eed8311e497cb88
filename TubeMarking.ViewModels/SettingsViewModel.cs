/*
 * Holds the program settings (printer series, selected printer name and UI language) and keeps
 * them in a JSON file. The language first defaults from LanguageManager.IsChinese. Load then
 * assigns the fields directly from the file if it exists, bypassing the setters, so loading
 * neither raises notifications nor writes the file. Each setter that changes a value raises its
 * notification and then writes all three values back through FileManagerViewModel. Load and Save
 * log and swallow any exception; a missing or unreadable file leaves the defaults in place.
 */
using System;
using System.IO;
using System.Text;
using Norlenex.Languages;
using TubeMarking.Models;
using Utils;
using Utils.MVVM;

namespace TubeMarking.ViewModels
{
    /// <summary>
    /// 程序设置：构造时从程序目录下的 Data/Settings.json 读入，每次修改后保存。
    /// </summary>
    public class SettingsViewModel : ObservableObject
    {
        /// <summary>
        /// Null when neither the file nor a setter has supplied a series.
        /// </summary>
        private TubePrinterSeries? _printerSeries;
        private string _selecterPrinter;
        private Language _language;

        public SettingsViewModel()
        {
            // Default used when there is no file, the file fails to load, or it lacks a language.
            _language = LanguageManager.IsChinese() ? Language.Chinese : Language.English;
            Load();
        }

        public TubePrinterSeries? PrinterSeries
        {
            get { return _printerSeries; }
            set
            {
                if (_printerSeries != value)
                {
                    _printerSeries = value;
                    OnPropertyChanged(() => PrinterSeries);
                    // Every change rewrites the whole record, not just this field.
                    Save();
                }
            }
        }

        public string SelecterPrinter
        {
            get { return _selecterPrinter; }
            set
            {
                if (_selecterPrinter != value)
                {
                    _selecterPrinter = value;
                    OnPropertyChanged(() => SelecterPrinter);
                    Save();
                }
            }
        }

        public Language Language
        {
            get { return _language; }
            set
            {
                if (_language != value)
                {
                    _language = value;
                    OnPropertyChanged(() => Language);
                    Save();
                }
            }
        }

        private static string GetSettingsFilePath()
        {
            // Resolved against the application's base directory, not the current working
            // directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Settings.json");
        }

        private void Load()
        {
            try
            {
                string filePath = GetSettingsFilePath();
                if (!File.Exists(filePath))
                    return;
                SettingsRecord record = JsonUtil.Deserialize<SettingsRecord>(File.ReadAllText(filePath, Encoding.UTF8));
                // A file that deserializes to null leaves every default untouched.
                if (record == null)
                    return;
                _printerSeries = record.PrinterSeries;
                _selecterPrinter = record.SelecterPrinter;
                // A record without a language keeps the system's.
                if (record.Language.HasValue)
                    _language = record.Language.Value;
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
        }

        private void Save()
        {
            try
            {
                SettingsRecord record = new SettingsRecord()
                {
                    PrinterSeries = _printerSeries,
                    SelecterPrinter = _selecterPrinter,
                    Language = _language
                };
                // Serialized from the fields, so a value the setter has just assigned is included.
                FileManagerViewModel.Instance.SaveFile(GetSettingsFilePath(), JsonUtil.ToJsonString(record));
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
        }

        /// <summary>
        /// Settings.json 的内容。
        /// </summary>
        private class SettingsRecord
        {
            public TubePrinterSeries? PrinterSeries { get; set; }

            public string SelecterPrinter { get; set; }

            /// <summary>
            /// Nullable, unlike the field it fills, so an absent value can be told apart from the
            /// enum's first value.
            /// </summary>
            public Language? Language { get; set; }
        }
    }
}
