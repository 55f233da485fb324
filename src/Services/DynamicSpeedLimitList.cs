/*
 * Builds the list of speed limit choices around the current limit and converts limit strings to
 * integers and back, where 0 means unlimited. Setting CurrentSpeedLimitString parses the value,
 * rebuilds _speedLimits and raises CollectionChanged; GetList then returns that list as strings,
 * led by the unlimited entry and an empty one. Unlimited gives a fixed list from 1000 down to 100;
 * a number gives aligned values above and below it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VideoDownloader.Services
{
	public class DynamicSpeedLimitList
	{
		public static string SpeedUnlimitedString { get { return DravotoVideoDownloader.Unlimited; } }
		public static string DownloadsUnlimitedString { get { return DravotoVideoDownloader.Unlimited; } }

		public delegate void CollectionChangedEventHandler();
		public event CollectionChangedEventHandler CollectionChanged;

		List<int> _speedLimits;
		int _currentSpeed;

		int _newSLimitElementBeforeCurrent;
		int _newSLimitElementAfterCurrent;

		List<int> _deltasForSpeedLimitCollection;

		public DynamicSpeedLimitList(string currentSpeed)
		{
			_speedLimits = new List<int>();
			// Multipliers for the step from GetModifiedDelta; each one adds at most one value
			// above and one below the current limit.
			_deltasForSpeedLimitCollection = new List<int> { 1, 1, 5, 10, 25, 50 };
			// -1 is also what a failed parse returns, so an unparseable constructor argument
			// leaves the list empty and raises no event.
			_currentSpeed = -1;

			CurrentSpeedLimitString = currentSpeed;
		}

		public static int StringToIntSpeedLimitsConverter(string value)
		{
			if (IsSpeedUnlimited(value))
				return 0;

			try
			{
				return Convert.ToInt32(value);
			}
			catch (Exception)
			{
				// -1 marks an unparseable speed; a null string gives 0 from Convert.ToInt32 and so
				// reads as unlimited.
				return -1;
			}
		}

		public static string IntToStringSpeedLimitsConverter(int value)
		{
			return value == 0 ? SpeedUnlimitedString : value.ToString();
		}

		public static int StringToIntDownloadsLimitsConverter(string value)
		{
			if (IsDownloadsUnlimited(value))
				return 0;

			try
			{
				return Convert.ToInt32(value);
			}
			catch (Exception)
			{
				// Unlike the speed converter, an unparseable downloads value falls back to 0, the
				// unlimited value.
				return 0;
			}
		}

		public static string IntToStringDownloadsLimitsConverter(int value)
		{
			return value == 0 ? DownloadsUnlimitedString : value.ToString();
		}

		public ObservableCollection<string> GetList(int currentSpeed)
		{
			return CreateStringCollection(_speedLimits);
		}

		public ObservableCollection<string> GetList(string currentSpeed)
		{
			return GetList(StringToIntSpeedLimitsConverter(currentSpeed));
		}

		public ObservableCollection<string> GetList()
		{
			return CreateStringCollection(_speedLimits);
		}

		#region Properties

		public string CurrentSpeedLimitString
		{
			get { return IntToStringSpeedLimitsConverter(_currentSpeed); }
			set
			{
				var intValue = StringToIntSpeedLimitsConverter(value);
				// Assigning the current value again skips the rebuild and the event.
				if (intValue == _currentSpeed) return;

				_currentSpeed = intValue;
				ChangeSpeedLimitCollection();
				OnCollectionChanged();
			}
		}

		public int CurrentSpeedLimit
		{
			get { return StringToIntSpeedLimitsConverter(CurrentSpeedLimitString); }
			set { CurrentSpeedLimitString = IntToStringSpeedLimitsConverter(value); }
		}

		public bool IsUnlimited()
		{
			return IsSpeedUnlimited(IntToStringSpeedLimitsConverter(_currentSpeed));
		}

		#endregion

		#region Private methods

		private ObservableCollection<string> CreateStringCollection(List<int> speedLimits)
		{
			var result = new ObservableCollection<string>();
			foreach (var number in speedLimits.ConvertAll(IntToStringSpeedLimitsConverter))
				result.Add(number);
			// Inserting both at 0 in this order puts the unlimited string first and the empty
			// entry second, ahead of the numbers.
			result.Insert(0, string.Empty);
			result.Insert(0, SpeedUnlimitedString);
			return result;
		}

		private static bool IsSpeedUnlimited(string value)
		{
			return String.Equals(value, SpeedUnlimitedString, StringComparison.InvariantCultureIgnoreCase);
		}

		private static bool IsDownloadsUnlimited(string value)
		{
			return String.Equals(value, DownloadsUnlimitedString, StringComparison.InvariantCultureIgnoreCase);
		}

		private void OnCollectionChanged()
		{
			CollectionChangedEventHandler handler = CollectionChanged; // Make a temporary copy
			if (handler != null) handler();
		}

		void ChangeSpeedLimitCollection()
		{
			if (IsUnlimited())
				SetSpeedLimitCollection();
			else
				UpdateSpeedLimitCollection();
		}

		void SetSpeedLimitCollection()
		{
			_speedLimits = new List<int>();
			// Gives 1000, 900, down to 100, in descending order.
			for (var i = 10; i >= 1; i--)
				_speedLimits.Add(i * 100);
		}

		void UpdateSpeedLimitCollection()
		{
			_speedLimits = new List<int>();
			_speedLimits.Add(_currentSpeed);
			AddElements();
		}

		void AddElements()
		{
			// Both cursors start at the current limit and move outward. For 250 the step is 5, so
			// the deltas are 5, 5, 25, 50, 125, 250, and the list becomes 500, 375, 300, 275, 260,
			// 255, 250, 245, 240, 225, 200, 125.
			_newSLimitElementBeforeCurrent = _currentSpeed;
			_newSLimitElementAfterCurrent = _currentSpeed;

			foreach (var deltaMultiplier in _deltasForSpeedLimitCollection)
			{
				AddElementBeforeCurrent(deltaMultiplier * GetModifiedDelta(_currentSpeed));
				AddElementAfterCurrent(deltaMultiplier * GetModifiedDelta(_currentSpeed));
			}
		}

		void AddElementBeforeCurrent(int delta)
		{
			var deltaModulo = _newSLimitElementBeforeCurrent % delta;
			// Rounds up to the next multiple of delta, or moves a full delta when already on one;
			// inserting at index 0 keeps the list descending.
			_newSLimitElementBeforeCurrent += deltaModulo == 0 ? delta : (delta - deltaModulo);
			if (!_speedLimits.Contains(_newSLimitElementBeforeCurrent))
				_speedLimits.Insert(0, _newSLimitElementBeforeCurrent);
		}

		void AddElementAfterCurrent(int delta)
		{
			var deltaModulo = _newSLimitElementAfterCurrent % delta;
			// Rounds down to the previous multiple the same way; results at or below zero are
			// dropped, as 0 would mean unlimited.
			_newSLimitElementAfterCurrent -= deltaModulo == 0 ? delta : deltaModulo;
			if (!_speedLimits.Contains(_newSLimitElementAfterCurrent) && _newSLimitElementAfterCurrent > 0)
				_speedLimits.Add(_newSLimitElementAfterCurrent);
		}

		int GetModifiedDelta(int currentSpeed)
		{
			// Larger limits get a coarser step, so the list covers a wider range with the same
			// number of entries.
			if (currentSpeed <= 100)
				return 1;
			if (currentSpeed <= 500)
				return 5;
			if (currentSpeed <= 1000)
				return 10;
			if (currentSpeed <= 3000)
				return 20;
			return 50;
		}

		#endregion
	}
}
