/*
 * Keeps an in-memory list of resumable tasks and writes it to, or reads it from, one file with
 * BinaryFormatter. Callers add tasks with AddTask and then call SaveState to persist the whole
 * list. On a later run, LoadState replaces the list with the file's contents, which callers then
 * read through Tasks. ClearAllFiles empties the persistent folder. SaveState and LoadState log
 * their file errors through NLog instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Common.Tools;
using NLog;
using VideoDownloader.Settings;
using VideoDownloader.Tools;

namespace VideoDownloader.Persistent
{
    /// <summary>
    /// Сохранение/загрузка/удаление автопродолжения скачивания/обработки файлов
    /// </summary>
    public class PersistentManager
    {

        #region Fields

        /// <summary>
        /// This list is shared by AddTask, SaveState and Tasks. LoadState swaps in a new instance,
        /// so references taken from Tasks earlier keep pointing at the old list.
        /// </summary>
        private List<IPersistentTask> _persistentTasks;

        private readonly string _persistentListFilename;

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Properties

        /// <summary>
        /// Список несохраненных загрузок
        /// </summary>
        public IList<IPersistentTask> Tasks 
        {
            get { return _persistentTasks; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="persistentListFilename">Файл сохранения списка несохраненных загрузок</param>
        public PersistentManager(string persistentListFilename)
        {
            _persistentTasks = new List<IPersistentTask>();
            _persistentListFilename = persistentListFilename;
        }

        #endregion

        #region Methods
        #region Public

        /// <summary>
        /// Добавить задачу в список автопродолжения
        /// </summary>
        /// <param name="task">Задача</param>
        public void AddTask(IPersistentTask task) 
        {
            _persistentTasks.Add(task);
        }

        /// <summary>
        /// Сохранить список заданий, от которых можно возобновлять загрузку
        /// </summary>
        public void SaveState()
        {
            // Removing the old file first is best effort: if deletion fails, a warning is logged
            // and the save still goes on, where FileMode.Create below overwrites the file anyway.
            if (File.Exists(_persistentListFilename))  // если файл уже есть, лучше его обновить
            {
                try
                {
                    File.Delete(_persistentListFilename);
                    _logger.Info("Old MainPersistent file removed");
                }
                catch (Exception ex)
                {
                    _logger.WarnException("MainPersistent file hasn't been removed", ex);
                }
            }
            
            // если такой папки нет... то создадим
            FilenameTools.EnsureFolder(UserSettings.DefaultFVDPath);
            FilenameTools.EnsureFolder(UserSettings.DefaultPersistentPath);

            FilenameTools.EnsureFolder(_persistentListFilename);

            // Открываем поток для записи данных в двоичном формате
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                using (Stream stream = File.Open(_persistentListFilename, FileMode.Create))
                {
                    // The whole list is serialized as one object graph, so every task and
                    // everything it references must be serializable. A failure is caught below,
                    // leaving the file possibly empty or partial, since the old copy was already
                    // deleted or truncated.
                    formatter.Serialize(stream, _persistentTasks);
                }
                _logger.Info("Task state saved");
            }
            catch (Exception ex)
            {
                _logger.WarnException("Cannot save task state", ex);
            }
        }

        /// <summary>
        /// Загрузить сохраненное состояние заданий
        /// </summary>
        public void LoadState() 
        {
            BinaryFormatter formatter = new BinaryFormatter();

            if (File.Exists(_persistentListFilename))
            {
                try
                {
                    using (Stream stream = File.Open(_persistentListFilename, FileMode.Open))
                    {
                        // On success this replaces the current list, dropping any tasks added with
                        // AddTask before the load.
                        _persistentTasks = (List<IPersistentTask>) formatter.Deserialize(stream);
                    }
                    _logger.Info("Deserialization completed.");
                }
                catch (Exception)
                {
                    // On any failure the current list stays unchanged, and the exception itself is
                    // not logged.
                    _logger.Warn("Deserialization failed. MainPersistentList isn't loaded");
                }
            }
            else
            {
                _logger.Warn("MainPersistentList file not found");
            }
        }

        /// <summary>
        /// Удаляет все файлы состояний заданий
        /// </summary>
        public void ClearAllFiles() 
        {
            // Creating the folder first keeps Directory.GetFiles from throwing when the folder is
            // missing, for example on a first run.
            if (!Directory.Exists(UserSettings.DefaultPersistentPath))
                Directory.CreateDirectory(UserSettings.DefaultPersistentPath);

            // Only files directly in the folder are listed; subfolders and their contents are left
            // alone.
            string[] files = Directory.GetFiles(UserSettings.DefaultPersistentPath);

            foreach (string file in files)
                FileOperations.RemoveFile(file, 500);
        }

        #endregion
        #endregion

    }
}
