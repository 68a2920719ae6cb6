/*
 * Runs the installer as three steps when the window loads: download the archive, extract it into
 * the application folder, then put a desktop shortcut to the executable. Each step returns a
 * Result. On a download or extraction error, that step shows the message and closes the window,
 * and the sequence stops. Static fields hold the folder, archive path, download address and
 * shortcut names, all built from the licence value, and Unziper reads them directly.
 */
using IWshRuntimeLibrary;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace PosterInstaller
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The fields below interpolate this value once, at type initialization, so changing it
        /// later does not update them.
        /// </summary>
        public static string licence = "Free";
        public static string zipFileDestination = $@"C:\Program Files (x86)\Mybot\Poster{licence}\poster.zip";
        public static string appDir = $@"C:\Program Files (x86)\Mybot\Poster{licence}";
        public static string appDownloadUrl = $@"https://downloads.example/dl/Poster{licence}.zip";
        public static string shortcutAppName = $@"\Poster {licence}.lnk";
        public static string shortcutAppDescription = $@"Poster {licence}";
        public static string exeAppName = @"Poster.exe";
        public static string WindowName { get; set; } = $"{shortcutAppDescription} installer";

        Result download;
        Result unzip;
        Result labelToDesktop;

        Loader loader;
        Unziper unziper;

        public MainWindow()
        {
            InitializeComponent();
            // Makes this window's own properties, such as WindowName, available to data bindings.
            DataContext = this;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The global handlers are attached before any step runs, so an unhandled exception
            // anywhere in the sequence is reported through ShowMessage.
            AppDomain.CurrentDomain.UnhandledException += AppDomain_CurrentDomain_UnhandledException;
            Application.Current.DispatcherUnhandledException += Application_DispatcherUnhandledException;
            download = await Download();
            // Download and Unzip have already shown the error and closed the window, so here only
            // the remaining steps are skipped.
            if (download.Error)
                return;            
            unzip = await Unzip();
            if (unzip.Error)
            {
                return;
            }
            // Its Result is not inspected; the method reports its own errors and closes the window
            // either way.
            LabelToDesktop();
        }

        private Result LabelToDesktop()
        {
            statusLabel.Content = "Содаём ярлык...";
            var res = new Result();
            try
            {
                IWshShell wsh = new WshShell();
                // The two parts are joined by plain concatenation, so the leading backslash in
                // shortcutAppName supplies the separator.
                string shortcutLocation = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + shortcutAppName; // Путь к ярлыку
                var shortcut = (IWshShortcut)wsh.CreateShortcut(shortcutLocation);
                shortcut.Description = shortcutAppDescription;
                string exeLocation = Path.Combine(appDir, exeAppName);           
                shortcut.TargetPath = exeLocation;
                // The launched executable starts with its install folder as its current directory.
                shortcut.WorkingDirectory = appDir;
                shortcut.Save();
                res.Succes = true;
                statusLabel.Content = "ОК";
                // The window closes after the last step on success, just as it does on failure.
                Close();
            }
            catch (Exception ex)
            {
                res.Error = true;
                res.ErrorMessage = ex.Message;
                MessageBox.Show(res.ErrorMessage);
                Close();
            }
            return res;
        }

        async Task<Result> Unzip()
        {
            statusLabel.Content = "Идёт распаковка...";
            unziper = new Unziper();
            // Unziper moves dlProgressBar from a worker thread through the bar's dispatcher,
            // reusing the bar that showed download progress.
            var res = await unziper.Unzip(this);
            if (res.Error)
            {
                MessageBox.Show(res.ErrorMessage);
                Close();
            }
            return res;
        }

        public static void AppDomain_CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ShowMessage((Exception)e.ExceptionObject);
            // Static handler for exceptions left unhandled on any thread; after the message it
            // exits through the Windows Forms application class.
            System.Windows.Forms.Application.Exit();
        }

        public static void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            ShowMessage(e.Exception);
            // Marking the exception handled stops the default crash, and the application shuts
            // down after the message instead.
            e.Handled = true;
            Application.Current.Shutdown();
        }

        public static void ShowMessage(Exception ex)
        {
            // The message holds the current date and time, the full exception text, its stack
            // trace and the method that threw, with \n\r pairs separating the sections.
            string errorMessage = string.Format("{0} {1}\n\r\n\r{2}\n\r\n\rСтек вызовов:\n\r{3}\n\r\n\rМетод:\n\r\n\r{4}",
                DateTime.Now.ToShortDateString(),
                DateTime.Now.ToLongTimeString(),
                ex.ToString(),
                ex.StackTrace,
                ex.TargetSite);
            // If showing the detailed message throws, a shorter message containing only that
            // second exception is shown.
            try
            {
                MessageBox.Show("Критическая ошибка. \n\n" + errorMessage, "Критическая ошибка");
            }
            catch (Exception exx)
            {
                MessageBox.Show(string.Format("Критическая ошибка.\n\n{0}", exx), "Критическая ошибка");
            }
        }

        async Task<Result> Download()
        {            
            statusLabel.Content = "Идёт загрузка...";
            loader = new Loader();
            // Subscribed before Load starts, so no progress change is missed.
            loader.PropertyChanged += Loader_PropertyChanged;
            var res = await loader.Load();            
            if (res.Error)
            {
                MessageBox.Show(res.ErrorMessage);
                Close();
            }
            return res;
        }

        private void Loader_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only progress changes move the bar; other property names are ignored.
            if (e.PropertyName == nameof(Loader.ProgressPercentage))
            {
                dlProgressBar.Value = loader.ProgressPercentage;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
