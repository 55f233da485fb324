/*
 * Deletes files in the temp folder that no saved task lists in its TempFileNames, keeping the temp
 * data of tasks that can still be restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using VideoDownloader.Model;
using VideoDownloader.Persistent;

namespace VideoDownloader.Settings
{
	public class TempFolderManager
	{
		static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public static void DeleteAllTempFiles(PersistentManager manager)
		{
			string tempFolder = TempFolderSettings.getTempFolder();
			if (Directory.Exists(tempFolder))
			{
				Logger.Info("Try to delete unnecessary files in temp folder " + tempFolder);
				List<string> usedTempFiles = manager.Tasks.SelectMany(task => task.TempFileNames).ToList();
				var directory = new DirectoryInfo(tempFolder);
				// Only files directly in the folder are checked; subfolders are left alone.
				FileInfo[] allFiles = directory.GetFiles();
				foreach (FileInfo fileInfo in allFiles)
				{
					// Paths match by exact, case-sensitive full name; a failed delete is logged
					// and the loop continues.
					if (!usedTempFiles.Contains(fileInfo.FullName))
					{
						try
						{
							fileInfo.Delete();
						}
						catch
						{
							Logger.Warn("Can't delete file" + fileInfo.FullName);	
						}
					}
				}
			}
		}
	}
}
