using System;
using System.Collections;
using System.Collections.Generic;

namespace PerformanceWindow
{
	/// <summary>  
	/// This class is to cover a workspace item in a Performance window
	/// </summary>  
	public class WorkspacePerformanceItem : PerformanceItem
	{
		private string _desktop;
		private ArrayList _apps;

		/// <summary> 
		/// Constructor of the WorkspacePerformanceItem class.
		/// The parameter &quot;name&quot; is the name of the workspace.
		/// The parameter &quot;desktop&quot; is the name of the desktop
		/// </summary> 
		public WorkspacePerformanceItem(string name, string desktop)
		: base(name)
		{
			_desktop = desktop;
			_apps = new ArrayList();
		}

		/// <summary>
		/// get the Desktop of the current item.
		/// </summary>
		public string Desktop
		{
			get
			{
				return _desktop;
			}
		}

		/// <summary> 
		/// get the apps of the current item
		/// </summary> 
		public ArrayList Apps
		{
			get
			{
				return _apps;
			}
		}

		/// <summary> 
		/// FindApp returns an AppPerformanceItem if it can find an item with the specified identifier
		/// in the items in this WorkspacePerformanceItem
		/// </summary> 
		private AppPerformanceItem FindApp(IntPtr appIdentifier)
		{
			AppPerformanceItem item = null;
			foreach (AppPerformanceItem tmpItem in _apps)
			{
				if (tmpItem.Identifier == appIdentifier)
				{
					item = tmpItem;
					break;
				}
			}
			return item;
		}

		/// <summary>
		/// Calculates the execution times, load and other useful values which are
		/// used in the infrastructure for performance calculations
		/// </summary>
		public void CalculatePerformanceValues()
		{
			// All totals are reset before summing, so calling this repeatedly does not accumulate
			// values from earlier runs.
			_avgExecTime = 0;
			_minExecTime = 0;
			_maxExecTime = 0;
			_totalExecTime = 0;
			_avgCalls = 0;
			_minCalls = 0;
			_maxCalls = 0;
			_totalCalls = 0;
			_load = 0.0;

			foreach (AppPerformanceItem item in _apps)
			{
				// Each app is recalculated before its values are read, so the workspace sums
				// always reflect the current app data.
				item.CalculatePerformanceValues();

				_avgExecTime += item.AvgExecTime;
				// Minimum and maximum are summed across apps like the other fields, so for two
				// apps with minimums of 3 and 5 the workspace reports 8.
				_minExecTime += item.MinExecTime;
				_maxExecTime += item.MaxExecTime;
				_totalExecTime += item.TotalExecTime;
				_avgCalls += item.AvgCalls;
				_minCalls += item.MinCalls;
				_maxCalls += item.MaxCalls;
				_totalCalls += item.TotalCalls;
				_load += item.Load;
			}
		}

		/// <summary>
		/// Updates the percent result depending on the total amount
		/// of execution times of the complete performance window
		/// </summary>
		public void UpdatePercent(double total)
		{
			foreach (AppPerformanceItem item in _apps)
			{
				// A zero total leaves the previous Percent in place, which avoids a division by
				// zero; the nested update still runs.
				if (0.0 != total)
				{
					item.Percent = item.Load / total;
				}
				item.UpdatePercent(total);
			}
		}

		/// <summary>
		/// Builds the object model
		/// </summary>
		public void BuildObjectModel(ATPerformanceItem atItem)
		{
			Name = atItem.Workspace;
			// Apps are matched by identifier, not by name, so two apps with the same name but
			// different identifiers get separate entries.
			AppPerformanceItem item = FindApp(atItem.AppIdentifier);
			if (null == item)
			{
				item = new AppPerformanceItem(atItem.App, atItem.AppIdentifier, atItem.Desktop, atItem.Workspace);
				_apps.Add(item);
			}
			item.BuildObjectModel(atItem);
		}

		internal void RemoveChilds(Dictionary<IntPtr, ATPerformanceItem> data) {
			// The loop runs backwards so that removing an entry does not shift the indexes still
			// to be visited.
			for (int i = _apps.Count - 1; i >= 0; i--) {
				AppPerformanceItem item = _apps [i] as AppPerformanceItem;
				item.RemoveChilds (data);
				// Children are pruned first, and an app is removed only when it has no entries
				// left afterwards.
				if (item.Ats.Count == 0) {
					_apps.Remove (item);
				}
			}
		}
	}
}
