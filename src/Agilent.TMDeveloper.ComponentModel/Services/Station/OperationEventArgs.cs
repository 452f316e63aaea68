/*
 * Event data that hands handlers the Activity an operation concerns.
 */
using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	public class OperationEventArgs : EventArgs
	{
		public Activity Activity;
		
		public OperationEventArgs(Activity a)
		{
			Activity = a;
		}


	}
}
