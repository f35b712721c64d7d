using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;

namespace VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy
{
    /// <summary>
    /// Tells whether a file lies in one of the account's image-stream folders, which keep their own
    /// retention; the folders are read from the repository on first use.
    /// </summary>
    public class ImageStreamFileFilter
    {
        private readonly Account _account;
        private readonly IImageStreamRepository _repository;
        private List<string> _folders;

        public ImageStreamFileFilter(Account account, IImageStreamRepository repository)
        {
            _account = account;
            _repository = repository;
        }

        public bool IsInImageStreamBackup(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;

            if (_folders == null)
                _folders = _repository.Load(_account).Select(folder => folder.Path().TrimEnd('\\', '/')).ToList();

            return _folders.Any(folder => filePath.StartsWith(folder, StringComparison.OrdinalIgnoreCase)
                                          && (filePath.Length == folder.Length || filePath[folder.Length] == '\\' || filePath[folder.Length] == '/'));
        }
    }
}
