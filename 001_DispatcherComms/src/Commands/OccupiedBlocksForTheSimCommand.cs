/*
 * Sends the occupied detector indices for one route to the Zalnedex endpoint through
 * OccupiedBlocksForTheSim, skipping the send when no endpoint is set and reporting any exception
 * to Callback.
 */
using System.Collections.Generic;
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
	public class OccupiedBlocksForTheSimCommand : ICommand
	{
		internal IWCFZalnedex Zalnedex { get; set; }
		internal ISendMessageCallback Callback { get; set; }
		/// <summary>
		/// Nothing checks this list, so an empty list is still sent.
		/// </summary>
		internal List<int> OccupiedDetectorIndices { get; set; }
        internal int Route { get; set; }

		#region ICommand Implementation

		public void Execute()
		{
			try
			{
				if (Zalnedex != null)
					Zalnedex.OccupiedBlocksForTheSim(new OccupiedBlocksForTheSimMessage() { OccupiedDetectorIndices = OccupiedDetectorIndices, Route = Route });
			}
			catch
			{
				Callback.MessageFailed();
			}
		}

		#endregion ICommand Implementation
	}
}
