/*
 * Platform contract for downloading files, opening downloads, and reporting completion.
 */
using System;

namespace Renrator.Interface
{
    public interface IFileService
    {
        void DownloadFile(string url, string folder);
        void OpenDownloadsFolder();
        event EventHandler OnFileDownloaded;
    }
}
