/*
 * Downloads the application archive into the install folder, reports progress through
 * property-change notifications and returns a Result when the download ends. Load creates the
 * folder, starts an asynchronous WebClient download and polls a static completion flag every 50
 * ms. The static completion handler writes any error into the shared static Result and raises the
 * flag. Load then marks success if no error was recorded.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace PosterInstaller
{
    class Loader : INotifyPropertyChanged
    {
        public int progressPercentage;
        public int ProgressPercentage
        {
            get { return progressPercentage; }
            // Each assignment raises PropertyChanged, which the window listens to in order to move
            // its progress bar.
            set
            {
                progressPercentage = value;
                OnPropertyChanged(nameof(ProgressPercentage));
            }
        }

        /// <summary>
        /// Static so that the static completion handler and Load share it; Load clears it before
        /// each download.
        /// </summary>
        static bool downloadComplete = false;
        static Result res = new Result();        

        internal async Task<Result> Load()
        {            
            downloadComplete = false;
            try
            {
                if (!Directory.Exists(MainWindow.appDir))
                    Directory.CreateDirectory(MainWindow.appDir);
                var client = new WebClient();
                client.DownloadProgressChanged += Client_DownloadProgressChanged;
                client.DownloadFileCompleted += Client_DownloadFileCompleted;
                client.DownloadFileAsync(new Uri(MainWindow.appDownloadUrl), MainWindow.zipFileDestination);
                // Awaiting a delay instead of blocking lets the calling thread keep processing
                // events while the download runs.
                while (!downloadComplete)
                    await Task.Delay(50);                
                // Success is set only when neither the completion handler nor a thrown exception
                // recorded an error.
                if (!res.Error) res.Succes = true;
            }
            catch (Exception ex)
            {
                res.Error = true;
                res.ErrorMessage = ex.Message;
            }
            return res;
        }

        private static void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                res.Error = true;
                // Only the inner exception's message is used; with no inner exception a fixed
                // download-failure text is stored instead.
                if (e.Error.InnerException != null)
                {
                    if (e.Error.InnerException.Message != null)
                        res.ErrorMessage = e.Error.InnerException.Message;
                }
                else
                {
                    res.ErrorMessage = "Ошибка загрузки";
                }
            }
            // Raised for success and failure alike, so the waiting loop in Load ends whenever the
            // download finishes.
            downloadComplete = true;
        }

        void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Skips repeated values, so listeners hear only when the whole-number percentage
            // actually changes.
            if (ProgressPercentage != e.ProgressPercentage)            
                ProgressPercentage = e.ProgressPercentage;            
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
   
    }
}
