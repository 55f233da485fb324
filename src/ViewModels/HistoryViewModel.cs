/*
 * Keeps the history list on screen in step with the History singleton, runs debounced searches
 * over it and routes toolbar commands to the selected rows. The full list holds one
 * HistoryItemViewModel per record. The found list, when not null, holds those same instances as
 * picked by the latest search, so selection flags are shared between the two lists. History events
 * and the search timer can run off the UI thread, so changes to the bound lists go through the
 * dispatcher captured in the constructor. Typing sets SearchText, which restarts a 400 ms timer;
 * when the timer fires a search starts, and its completion rebuilds the found list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Common.Commands;
using Common.ViewModels;
using Timer = System.Timers.Timer;

using VideoDownloader.Model.History;

namespace VideoDownloader.ViewModels
{
    internal class HistoryViewModel : ViewModelBase
    {
        /// <summary>
        /// TileModeEnabled stays true up to this many rows; 2001 rows turn it off.
        /// </summary>
        private const int MaxHistoryItemInTileMode = 2000;
        /// <summary>
        /// Taken from the constructing thread, so this view model has to be created on the UI
        /// thread for the marshalled list updates to reach the UI.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        private DelegateCommand _clearHistoryCommand;
        private DelegateCommand _playItemCommand;
        private DelegateCommand _showItemInFolderCommand;
        private DelegateCommand _removeCurrentItemCommand;
        private DelegateCommand _showItemInBrowserCommand;

        private ObservableCollection<HistoryItemViewModel> _foundHistoryItems;
        private ObservableCollection<HistoryItemViewModel> _fullHistoryItems;
        private ObservableCollection<HistoryItemViewModel> _currentHistoryItems;

        private Timer _delaySearchTimer;
        private HistoryItemViewModel _currentItem;
        private SearchWorker _searchWorker;
        private string _searchText;

        public HistoryViewModel()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            // AutoReset is true, but OnSearchTimer disables the timer on its first tick, so it
            // fires once per restart.
            _delaySearchTimer = new Timer(400);
            _delaySearchTimer.AutoReset = true;
            _delaySearchTimer.Elapsed += OnSearchTimer;

            History.Instance.AppendEvent += OnHistoryAppendItem;
            History.Instance.ClearEvent += OnHistoryClear;
            History.Instance.RemoveEvent += OnHistoryRemoveItem;

            // Assigned through the property so that OnCurrentItemsChanged gets attached to the
            // selection collection.
            CurrentHistoryItems = new ObservableCollection<HistoryItemViewModel>();
            UpdateFullHistoryItems();
        }

        #region Command handlers

        private void ClearHistoryExecute()
        {
            History.Instance.Clear();
        }

        /// <summary>
        /// Returns when nothing is focused or when more than one row is selected; the command's
        /// can-execute also requires exactly one.
        /// </summary>
        private void PlayItemExecute()
        {
            if (null == _currentItem || _currentHistoryItems.Count > 1)
                return;

            _currentItem.PlayCommand.Execute(null);
        }

        private void ShowItemInFolderExecute()
        {
            if (null == _currentItem || _currentHistoryItems.Count > 1)
                return;
            _currentItem.ShowInFolderCommand.Execute(null);
        }

        /// <summary>
        /// Iterates over a copy because each removal can change the selection collection, and an
        /// ObservableCollection throws if it changes during its own enumeration. An empty selection
        /// does nothing.
        /// </summary>
        private void RemoveCurrentItemExecute()
        {
            var selectedItems = new ObservableCollection<HistoryItemViewModel>(_currentHistoryItems);
            foreach (var item in selectedItems)
                item.RemoveCommand.Execute(null);
        }

        /// <summary>
        /// Maps the search result back to existing row view models by reference. It keeps the
        /// result order and drops records that no longer have a row. With no worker or no result,
        /// the found list becomes null, which the rest of the class treats as not searching. Each
        /// result does a linear scan of the full list.
        /// </summary>
        private void UpdateFoundHistoryItems()
        {
            ObservableCollection<HistoryItemViewModel> foundItems = null;
            if (null != _searchWorker && null != _searchWorker.Result)
            {
                foundItems = new ObservableCollection<HistoryItemViewModel>();
                foreach (var download in _searchWorker.Result)
                {
                    var item = _fullHistoryItems.FirstOrDefault(viewModel => viewModel.HistoryItem == download);
                    if (null != item)
                        foundItems.Add(item);
                }
            }
            FoundHistoryItems = foundItems;
        }

        /// <summary>
        /// Builds a fresh view model for each record, in History's order; only the constructor
        /// calls this.
        /// </summary>
        private void UpdateFullHistoryItems()
        {
            var fullItems = new ObservableCollection<HistoryItemViewModel>();
            foreach (HistoryItem item in History.Instance)
            {
                fullItems.Add(new HistoryItemViewModel(item));
            }

            HistoryItems = fullItems;
        }

        private void ShowItemInBrowserExecute()
        {
            if (null == _currentItem)
                return;

            _currentItem.ShowInBrowserCommand.Execute(null);
        }

        private void ShowItemPlaylistInBrowserExecute()
        {
            if (null == _currentItem) return;
            _currentItem.ShowPlaylistInBrowserCommand.Execute(null);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Inserts at the index History reports, so the full list keeps History's order; a record
        /// History no longer contains (index -1) is ignored. The found list is not updated, so a
        /// new item appears in search results only after the next search runs.
        /// </summary>
        private void OnHistoryAppendItem(object sender, HistoryItem historyItem)
        {
            int index = History.Instance.IndexOf(historyItem);
            if (index < 0)
                return;

            // Invoke is synchronous, so the handler returns only after the row has been inserted
            // on the UI thread.
            _dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => _fullHistoryItems.Insert(index, new HistoryItemViewModel(historyItem))));
        }

        private void OnHistoryClear(object sender, System.EventArgs args)
        {
            // Both lists are emptied, but the found list stays non-null, so an active search stays
            // active with no results.
            _dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => _fullHistoryItems.Clear()));
            _dispatcher.Invoke(DispatcherPriority.Normal, new Action(() 
                => { if (null != _foundHistoryItems) _foundHistoryItems.Clear(); } ));
        }

        private void OnHistoryRemoveItem(object sender, HistoryItem historyItem)
        {
            // This lookup and the choice of the next selection run on the thread that raised the
            // event, before the dispatched removals.
            var itemViewModel = _fullHistoryItems.FirstOrDefault(item => item.HistoryItem == historyItem);
            HistoryItemViewModel newCurrentItem = null;

            // When the removed item is the only one selected, selection moves to the previous
            // entry in the list the user is viewing. That is the search results during a search,
            // otherwise the full list. For example, removing the item at index 3 selects the item
            // at index 2; removing the first item selects the next one.
            if (itemViewModel == _currentItem && CurrentHistoryItems.Count <= 1)
            {
                ObservableCollection<HistoryItemViewModel> containerHistoryList;
                if (null != _foundHistoryItems)
                    containerHistoryList = _foundHistoryItems;
                else
                    containerHistoryList = _fullHistoryItems;

                var pos = containerHistoryList.IndexOf(_currentItem);

                if (pos > 0)
                    pos--;
                else
                    pos++;

                // If the removed row was the only one in its list, pos becomes 1, which is not
                // below Count 1, so nothing new is selected.
                if (pos < containerHistoryList.Count)
                    newCurrentItem = containerHistoryList[pos];
            }

            _dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => _fullHistoryItems.Remove(itemViewModel)));
            _dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                                     { if (null != _foundHistoryItems) _foundHistoryItems.Remove(_foundHistoryItems.FirstOrDefault(item => item.HistoryItem == historyItem)); }));
            // The new selection is set after both removals, so the row being removed is never the
            // one selected afterwards.
            if (null != newCurrentItem) _dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => CurrentHistoryItem = newCurrentItem));
        }

        private void OnSearchCompleted(SearchWorker sender)
        {
            UpdateFoundHistoryItems();
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread. Disabling the timer first stops AutoReset from
        /// starting a second search for the same text.
        /// </summary>
        private void OnSearchTimer(object sender, System.Timers.ElapsedEventArgs args)
        {
            _delaySearchTimer.Enabled = false;
            _searchWorker = History.Instance.SearchAsync(_searchText, OnSearchCompleted);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting new text drops any running search worker first, so UpdateFoundHistoryItems will
        /// not pick up a result for older text. Non-blank text restarts the countdown: typing "cat"
        /// quickly restarts it three times and searches once. Going from non-blank to blank text
        /// stops the timer and sets the found list to null, so the full list shows again.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (value == _searchText)
                    return;

                if (null != _searchWorker)
                {
                    _searchWorker.Cancel();
                    _searchWorker = null;
                }
                
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _delaySearchTimer.Enabled = false;
                    _delaySearchTimer.Enabled = true;
                }
                else if (!string.IsNullOrWhiteSpace(_searchText))
                {
                    _delaySearchTimer.Enabled = false;
                    UpdateFoundHistoryItems();
                }

                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// Keeps the row flags in step: the old row is cleared and the new one marked. It also
        /// raises ShowPlaylistOnYoutubeVisibility, because that value depends on the focused row.
        /// </summary>
        public HistoryItemViewModel CurrentHistoryItem
        {
            get { return _currentItem; }
            set
            {
                if (value == _currentItem)
                    return;
                if (null != _currentItem) _currentItem.IsSelected = false;
                _currentItem = value;
                if (null != _currentItem) _currentItem.IsSelected = true;

                OnPropertyChanged("CurrentHistoryItem");
                OnPropertyChanged("ShowPlaylistOnYoutubeVisibility");
            }
        }

        /// <summary>
        /// True only when a row is focused and its record has a non-empty AnotherUrl.
        /// </summary>
        public bool ShowPlaylistOnYoutubeVisibility
        {
            get
            {
                if (null == _currentItem)
                    return false;
                return !string.IsNullOrEmpty(_currentItem.HistoryItem.AnotherUrl);
            }
        }

        public bool TileModeEnabled
        {
            get
            {
                return HistoryItems.Count <= MaxHistoryItemInTileMode;
            }
        }

        public ObservableCollection<HistoryItemViewModel> HistoryItems
        {
            get
            {
                return _fullHistoryItems;
            }
            // Private: only UpdateFullHistoryItems replaces the full list; the event handlers
            // change it in place.
            private set
            {
                if (value == _fullHistoryItems)
                    return;

                _fullHistoryItems = value;
                OnPropertyChanged("HistoryItems");
            }
        }

        public ObservableCollection<HistoryItemViewModel> FoundHistoryItems
        {
            get
            {
                return _foundHistoryItems;
            }
            set
            {
                if (value == _foundHistoryItems)
                    return;

                _foundHistoryItems = value;
                OnPropertyChanged("FoundHistoryItems");
            }
        }

        public ObservableCollection<HistoryItemViewModel> CurrentHistoryItems
        {
            get
            {
                return _currentHistoryItems;
            }
            // Every assigned collection gets OnCurrentItemsChanged attached so IsSelected follows
            // it; assigning null throws at the subscription.
            set
            {
                if (value == _currentHistoryItems)
                    return;

                _currentHistoryItems = value;
                _currentHistoryItems.CollectionChanged += OnCurrentItemsChanged;
                OnPropertyChanged("CurrentHistoryItems");
            }
        }

        /// <summary>
        /// A Reset, such as a Clear of the selection, clears IsSelected on every row in the full
        /// list, and added rows are marked selected. Removals do not change the flag here.
        /// </summary>
        private void OnCurrentItemsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var historyItem in _fullHistoryItems)
                {
                    historyItem.IsSelected = false;
                }
            }

            if (args.Action == NotifyCollectionChangedAction.Add && null != args.NewItems)
            {
                foreach (var item in args.NewItems)
                {
                    if (item is HistoryItemViewModel)
                        ((HistoryItemViewModel)item).IsSelected = true;
                }
            }
        }
        #endregion
        #region Commands

        public ICommand ClearHistoryCommand
        {
            get
            {
                if (null == _clearHistoryCommand)
                    _clearHistoryCommand = new DelegateCommand(ClearHistoryExecute);

                return _clearHistoryCommand;
            }
        }

        public ICommand PlayItemCommand
        {
            get
            {
                if (null == _playItemCommand)
                    _playItemCommand = new DelegateCommand(PlayItemExecute, ()=>_currentHistoryItems.Count == 1);

                return _playItemCommand;
            }
        }

        public ICommand ShowItemInFolderCommand
        {
            get
            {
                if (null == _showItemInFolderCommand)
                    _showItemInFolderCommand = new DelegateCommand(ShowItemInFolderExecute,  () => _currentHistoryItems.Count == 1);

                return _showItemInFolderCommand;
            }
        }

        public ICommand RemoveCurrentItemCommand
        {
            get
            {
                // No can-execute condition is set; with an empty selection the handler simply
                // removes nothing.
                if (null == _removeCurrentItemCommand)
                    _removeCurrentItemCommand = new DelegateCommand(RemoveCurrentItemExecute);

                return _removeCurrentItemCommand;
            }
        }

        public ICommand ShowItemInBrowserCommand
        {
            get
            {
                if (null == _showItemInBrowserCommand)
                    _showItemInBrowserCommand = new DelegateCommand(ShowItemInBrowserExecute);

                return _showItemInBrowserCommand;
            }
        }

        private ICommand _showItemPlaylistInBrowserCommand;
        public ICommand ShowItemPlaylistInBrowserCommand
        {
            get
            {
                return _showItemPlaylistInBrowserCommand ?? (_showItemPlaylistInBrowserCommand = new DelegateCommand(ShowItemPlaylistInBrowserExecute));
            }
        }
        #endregion
    }
}
