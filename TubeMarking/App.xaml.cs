/*
 * Starts the application. It initializes AppViewModel, applies the saved language and subscribes
 * to language changes. Only then does it create and show the main window, whose constructor reads
 * AppViewModel.Instance, and open a new document. ApplyLanguage sets the UI culture for the
 * current thread and for threads that set none of their own. It also replaces the single merged
 * language dictionary with the one for that culture.
 */
using System;
using System.Globalization;
using System.Windows;
using Norlenex.Languages;
using TubeMarking.ViewModels;

namespace TubeMarking
{
    public partial class App : Application
    {
        /// <summary>
        /// The merged language dictionary, kept so the next switch can remove exactly this one.
        /// </summary>
        private ResourceDictionary _languageDictionary;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Settings, and with them the saved language, exist only after Initialize.
            AppViewModel.Initialize();
            ApplyLanguage(AppViewModel.Instance.Settings.Language);
            AppViewModel.Instance.LanguageChanged += AppViewModel_LanguageChanged;

            MainWindow window = new MainWindow();
            this.MainWindow = window;
            window.Show();
            // The first document is created after the window is shown and subscribed to
            // EditingDocument, so the window joins it.
            AppViewModel.Instance.CreateNewDocument();
        }

        private void AppViewModel_LanguageChanged(object sender, EventArgs e)
        {
            ApplyLanguage(AppViewModel.Instance.Settings.Language);
        }

        /// <summary>
        /// Swaps the string dictionary in the application resources (DynamicResource texts follow)
        /// and sets the UI culture that LanguageManager.IsChinese reads.
        /// </summary>
        private void ApplyLanguage(Language language)
        {
            // Every language other than Chinese maps to en-US.
            string cultureName = language == Language.Chinese ? "zh-CN" : "en-US";
            CultureInfo culture = new CultureInfo(cultureName);
            CultureInfo.CurrentUICulture = culture;
            // Also applies to threads created later that do not set their own UI culture.
            CultureInfo.DefaultThreadCurrentUICulture = culture;

            ResourceDictionary dictionary = new ResourceDictionary();
            // Loads Languages/zh-CN.xaml or Languages/en-US.xaml from the application package.
            dictionary.Source = new Uri("pack://application:,,,/Languages/" + cultureName + ".xaml", UriKind.Absolute);
            // Null on the first call; afterwards the old dictionary is removed so only one
            // language dictionary stays merged.
            if (_languageDictionary != null)
            {
                this.Resources.MergedDictionaries.Remove(_languageDictionary);
            }
            this.Resources.MergedDictionaries.Add(dictionary);
            _languageDictionary = dictionary;
        }
    }
}
