/*
 * Outcome of a platform download; MainPage reads FileSaved to choose its success or error alert.
 */
using System;

namespace Renrator.Models
{
    public class DownloadEventArgs : EventArgs
    {
        public string FileName = "";
        public bool FileSaved;

        public DownloadEventArgs(bool fileSaved)
        {
            this.FileSaved = fileSaved;
        }
    }
}
