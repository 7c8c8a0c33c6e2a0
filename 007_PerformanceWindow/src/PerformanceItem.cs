namespace PerformanceWindow
{
	/// <summary>
	/// This class is the base class for the Performance Treeview Items
	/// </summary>
	public class PerformanceItem
	{
		/// <summary> 
		/// The name of the current item
		/// </summary> 
		protected string _name;
		/// <summary> 
		/// The average execution time of the current item
		/// </summary> 
		protected long _avgExecTime;
		/// <summary> 
		/// The minimum execution time of the current item
		/// </summary> 
		protected long _minExecTime;
		/// <summary> 
		/// The maximum execution time of the current item
		/// </summary> 
		protected long _maxExecTime;
		/// <summary> 
		/// The total execution time of the current item
		/// </summary> 
		protected long _totalExecTime;
		/// <summary> 
		/// The average number of calls of the current item
		/// </summary> 
		protected long _avgCalls;
		/// <summary> 
		/// The minimal number of calls of the current item
		/// </summary> 
		protected long _minCalls;
		/// <summary> 
		/// The maximum number of calls of the current item
		/// </summary> 
		protected long _maxCalls;
		/// <summary> 
		/// The total number of calls of the current item
		/// </summary> 
		protected long _totalCalls;
		/// <summary> 
		/// The processor load of the current item
		/// </summary> 
		protected double _load;
		/// <summary> 
		/// The percent usage of the current item
		/// </summary> 
		protected double _percent;

		/// <summary> 
		/// Constructor of the PerformanceItem class
		/// </summary> 
		public PerformanceItem(string name)
		{
			// Every statistic starts at zero, so an item that never receives data reports zero
			// times, zero calls and zero load rather than an undefined value.
			_name = name;
			_minExecTime = 0;
			_maxExecTime = 0;
			_minCalls = 0;
			_maxCalls = 0;
			_totalExecTime = 0;
			_totalCalls = 0;
			_avgExecTime = 0;
			_avgCalls = 0;
			_load = 0.0;
			// Percent is not derived here; it stays 0.0 until a parent assigns it through the
			// setter, for example from UpdatePercent on the workspace.
			_percent = 0.0;
		}

		/// <summary> 
		/// get or set the item's name.
		/// </summary> 
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}


		/// <summary>
		/// get the AvgExecTime of the current Item
		/// </summary>
		public long AvgExecTime
		{
			// The statistic getters are read-only because derived classes fill the protected
			// fields directly when they recalculate.
			get
			{
				return _avgExecTime;
			}
		}

		/// <summary>
		/// get the MinExecTime of the current Item
		/// </summary>
		public long MinExecTime
		{
			get
			{
				return _minExecTime;
			}
		}

		/// <summary>
		/// get the MaxExecTime of the current Item
		/// </summary>
		public long MaxExecTime
		{
			get
			{
				return _maxExecTime;
			}
		}

		/// <summary>
		/// get the TotalExecTime of the current Item
		/// </summary>
		public long TotalExecTime
		{
			get
			{
				return _totalExecTime;
			}
		}

		/// <summary>
		/// get the AvgCalls of the current Item
		/// </summary>
		public long AvgCalls
		{
			get
			{
				return _avgCalls;
			}
		}

		/// <summary>
		/// get the MinCalls of the current Item
		/// </summary>
		public long MinCalls
		{
			get
			{
				return _minCalls;
			}
		}

		/// <summary>
		/// get the MaxCalls of the current Item
		/// </summary>
		public long MaxCalls
		{
			get
			{
				return _maxCalls;
			}
		}

		/// <summary>
		/// get the TotalCalls of the current Item
		/// </summary>
		public long TotalCalls
		{
			get
			{
				return _totalCalls;
			}
		}

		/// <summary>
		/// get the Load of the current Item
		/// </summary>
		public double Load
		{
			get
			{
				return _load;
			}
		}

		/// <summary>
		/// get or set the Percent value of the current Item
		/// </summary>
		public double Percent
		{
			get
			{
				return _percent;
			}
			// The stored value is a fraction, not scaled by 100: a load of 25 against a total of
			// 100 is stored as 0.25.
			set
			{
				_percent = value;
			}
		}

	}
}
