/*
 * Scans the file system below a root folder in two ways. BuildFolderHierarchy returns a tree of
 * folder and file view models filtered by file name, and FindDwgFiles returns a flat list of .dwg
 * paths. Both walk depth first, listing a folder's files before its subfolders, and both reject a
 * missing root with DirectoryNotFoundException.
 */
using evnevia.ViewModels.Files;
using System;
using System.Collections.Generic;
using System.IO;

namespace evnevia.ViewModels
{
    public static class FolderHierarchyBuilder
    {
        /// <summary>
        /// The filter receives only the file name, so "C:\p\a.dwg" is tested as "a.dwg"; a null
        /// filter keeps every file. Folders are never filtered, so a folder with no matching files
        /// still appears.
        /// </summary>
        public static FolderViewModel BuildFolderHierarchy(string rootPath, Predicate<string> filter = null)
        {

            if (!Directory.Exists(rootPath))
                throw new DirectoryNotFoundException($"Directory not found: {rootPath}");

            return CreateFolderViewModel(rootPath, filter);
        }

        private static FolderViewModel CreateFolderViewModel(string path, Predicate<string> filter)
        {

            var folderViewModel = new FolderViewModel(path);
            folderViewModel.IsExpanded = true; // Автоматически разворачиваем каждую папку

            // Any exception while listing this folder is swallowed, and the node is returned with
            // whatever files and subfolders were added before it. Each recursive call has its own
            // try, so one unreadable subfolder does not stop its siblings.
            try
            {
                // Обработка файлов в текущей папке
                foreach (var filePath in Directory.GetFiles(path))
                {
                    // Фильтруем файлы, если фильтр задан
                    if (filter == null || filter(Path.GetFileName(filePath)))
                    {
                        var fileViewModel = new FileViewModel(filePath);
                        folderViewModel.Files.Add(fileViewModel);
                    }
                }

                // Обработка вложенных папок
                foreach (var subDir in Directory.GetDirectories(path))
                {
                    FolderViewModel fvm = CreateFolderViewModel(subDir, filter);
                    fvm.IsExpanded = true;
                    folderViewModel.SubFolders.Add(fvm);

                    // Если фильтр задан, разворачиваем папку
                    if (filter != null)
                    {
                        folderViewModel.IsExpanded = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return folderViewModel;
        }

        public static List<string> FindDwgFiles(string rootPath)
        {
            if (!Directory.Exists(rootPath))
                throw new DirectoryNotFoundException($"Directory not found: {rootPath}");

            List<string> dwgFiles = new List<string>();
            SearchDwgFiles(rootPath, dwgFiles);
            return dwgFiles;
        }

        /// <summary>
        /// Unlike CreateFolderViewModel, this has no try, so an error while listing any folder
        /// propagates out of FindDwgFiles.
        /// </summary>
        private static void SearchDwgFiles(string path, List<string> dwgFiles)
        {
            // Добавление всех .dwg файлов в текущей директории
            foreach (var file in Directory.GetFiles(path, "*.dwg"))
            {
                dwgFiles.Add(file);
            }

            // Рекурсивный поиск во вложенных каталогах
            foreach (var subDir in Directory.GetDirectories(path))
            {
                SearchDwgFiles(subDir, dwgFiles);
            }
        }
    }
}
