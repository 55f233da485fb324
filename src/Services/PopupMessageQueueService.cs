using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using NLog;
using VideoDownloader.Enums;
using VideoDownloader.Views;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Services
{
	/// <summary>
	/// Stacks pop-ups upward from the bottom-right of the work area, and each queue index is one
	/// screen slot.
	/// </summary>
	public static class PopupMessageQueueService
	{
		static readonly List<PopupMessageViewModel> MessageQueue = new List<PopupMessageViewModel>();
		static readonly Dictionary<PopupMessageViewModel, PopupMessageView> ViewModelToViewDictionary = new Dictionary<PopupMessageViewModel, PopupMessageView>();

		static Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Получает или задает время, по истечении которого закрывается окно (в миллисекундах)
		/// </summary>
		public static int ClosingTime { get; set; }

		/// <summary>
		/// Получает или задает максимальное количество сообщений в очереди на отображение
		/// </summary>
		public static int MaxMessagesCount { get; set; }

		/// <summary>
		/// Получает или задает минимальный отступ окна от нижней и правой границы экрана
		/// </summary>
		public static Size BottomRightIndent { get; set; }

		/// <summary>
		/// ClosingTime is not set here and stays 0 until assigned.
		/// </summary>
		static PopupMessageQueueService()
		{
			MaxMessagesCount = 4;
			BottomRightIndent = new Size(3, 2);
		}

		/// <summary>
		/// Добавляет сообщение в очереди на отображение
		/// </summary>
		/// <param name="title">Текст информационного сообщения</param>
		/// <param name="messageType">Тип информационного сообщения</param>
		public static void AddMessage(string title, PopupMessageType messageType, string taskFolder, bool isLastTask)
		{
			if (string.IsNullOrEmpty(title))
				title = string.Empty;
			var messageViewModel = new PopupMessageViewModel(messageType, title,
                                                             TimeSpan.FromMilliseconds(ClosingTime), taskFolder);
			var messageView = new PopupMessageView { DataContext = messageViewModel };

			// Add throws on a duplicate key. Each call creates a new view model, so keys do not
			// repeat.
			ViewModelToViewDictionary.Add(messageViewModel, messageView);

			messageViewModel.CloseRequest += MessageViewModelCloseRequest;
			messageViewModel.QuickCloseRequest += 
				sender =>
					{
						messageViewModel.HideAnimationType = Dravoto.CustomControls.AnimationType.Default;
						messageView.AnimatedClose();
					};
			messageViewModel.ShowRequest += sender => messageView.Show();
			
			// The lowest closed slot is reused first, so new messages fill gaps near the bottom.
			for (var i = 0; i < MessageQueue.Count; i++)
			{
				if (MessageQueue[i].IsClosed)
				{
					MessageQueue[i] = messageViewModel;
					SetPosition(messageView, i);
					messageViewModel.Show();
					return;
				}
			}

			if (MessageQueue.Count < MaxMessagesCount)
			{
				MessageQueue.Add(messageViewModel);
				SetPosition(messageView, MessageQueue.Count - 1);
				messageViewModel.Show();
			}
			else
			{
				// When every slot is open, the oldest message is closed and loses its slot. On equal
				// creation times the lowest index wins.
				DateTime oldestCreationTime = MessageQueue.Min(message => message.CreationTime);
				int oldestMessageIndex = MessageQueue.FindIndex(message => message.CreationTime == oldestCreationTime);
				MessageQueue[oldestMessageIndex].QuickClose();
				MessageQueue[oldestMessageIndex] = messageViewModel;
				SetPosition(messageView, oldestMessageIndex);
				messageViewModel.Show();
			}
		}

		/// <summary>
		/// Быстро закрывает все открытые окна
		/// </summary>
		public static void QuickCloseAll()
		{
			Logger.Info("Clearing popup messages queue");
			foreach (PopupMessageViewModel messageViewModel in MessageQueue)
			{
				messageViewModel.QuickClose();
			}
			Logger.Info("Popup messages queue cleared");
		}

		/// <summary>
		/// Закрывает все открытые окна
		/// </summary>
		public static void CloseAll()
		{
			foreach (PopupMessageViewModel messageViewModel in MessageQueue)
			{
				messageViewModel.CloseExecute();
			}
		}

		#region Private methods

		/// <summary>
		/// Устанавливает положение окна на экране
		/// </summary>
		/// <param name="messageView">Представление информационного окна</param>
		static void SetPosition(PopupMessageView messageView, int numberInQueue)
		{
			// Invoke blocks until the window is placed on its dispatcher thread.
			messageView.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
				{
					messageView.Left = SystemParameters.WorkArea.Right - messageView.Width - BottomRightIndent.Width;
					// Example: slot 2 with a height of 100 places the top 302 above the work area
					// bottom.
					messageView.Top = SystemParameters.WorkArea.Bottom - (numberInQueue + 1) *
						messageView.Height - BottomRightIndent.Height;
				}));
		}

		static void MessageViewModelCloseRequest(object sender)
		{
			try
			{
				PopupMessageView messageView;
				// Senders without a registered view are ignored.
				if (ViewModelToViewDictionary.TryGetValue((PopupMessageViewModel)sender, out messageView))
					messageView.Dispatcher.Invoke(DispatcherPriority.Normal, (Action) messageView.AnimatedClose);
			}
			catch (Exception)
			{
				// The exception is logged and then rethrown to the caller.
				Logger.Info("Popup message closed with error");
				throw;
			}
		}

		#endregion
	}
}
