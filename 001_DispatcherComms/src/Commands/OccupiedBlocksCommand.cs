/*
 * Wraps one occupied-block report as an ICommand: Execute puts OccupiedBlocks,
 * OpenManualSwitchBlocks and Route into an OccupiedBlocksMessage for Dispatcher.SetOccupiedBlocks,
 * and on any exception, including an unset Dispatcher, calls Callback.MessageFailed, which must
 * then be set or that call throws in turn.
 */
using System;
using System.Collections.Generic;
using DispatcherComms.DispatcherProxy;
using DispatcherComms.MessagesFromZalnedex;

namespace DispatcherComms.Commands
{
    internal class OccupiedBlocksCommand : ICommand
    {
        internal IWCFDispatcher Dispatcher { get; set; }
        internal ISendMessageCallback Callback { get; set; }

        internal List<int> OccupiedBlocks { get; set; }
        internal List<int> OpenManualSwitchBlocks { get; set; }

        internal int Route { get; set; }

        public void Execute()
        {
            try
            {
                Dispatcher.SetOccupiedBlocks(new OccupiedBlocksMessage() { OccupiedBlocks = OccupiedBlocks, OpenManualSwitchBlocks = OpenManualSwitchBlocks, Route = Route });
            }
            catch (Exception)
            {
                Callback.MessageFailed();
            }
        }
    }
}
