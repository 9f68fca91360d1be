// A stand-in for the train simulator, which can't be had here. It does the simulator's part and
// nothing more: it hosts the dispatcher service through the project's own DispatcherProxy, turns
// each typed line into one IExternalDispatcher call and prints the requests that the dispatcher sends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using DispatcherComms;
using DispatcherComms.DispatcherProxy;

namespace Run8StandIn
{
    class Program
    {
        static int Main(string[] args)
        {
            int port = DispatcherProxyFactory.DefaultExternalDispatcherPort;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.WriteLine("Usage: Run8StandIn.exe [PORT]");
                return 1;
            }

            // Shows what DispatcherProxy logs, such as a port it could not listen on.
            log4net.Config.BasicConfigurator.Configure();
            DispatcherProxy simulator = DispatcherProxy.Instance;
            simulator.SetPort(port);
            Console.WriteLine("Simulator stand-in listening on port " + port);
            new Thread(() => PrintRequests(simulator)) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                    Call(simulator, line);
            }

            simulator.Close();
            return 0;
        }

        /// <summary>
        /// Calls the IExternalDispatcher method that pLine names: fields split by '|', list items by ',',
        /// enums by name, bools True/False.
        /// </summary>
        static void Call(DispatcherProxy pSimulator, string pLine)
        {
            string[] fields = pLine.Split('|');
            MethodInfo method = typeof(IExternalDispatcher).GetMethods().FirstOrDefault(m => m.Name == fields[0] && m.ReturnType == typeof(void) && m.GetParameters().Length == fields.Length - 1);
            if (method == null)
            {
                Console.WriteLine("Can't read '" + pLine + "': no such call with " + (fields.Length - 1) + " arguments");
                return;
            }

            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            try
            {
                for (int i = 0; i < parameters.Length; i++)
                    values[i] = Parse(parameters[i].ParameterType, fields[i + 1]);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                Console.WriteLine("Can't read '" + pLine + "': " + e.Message);
                return;
            }
            method.Invoke(pSimulator, values);
        }

        static object Parse(Type pType, string pText)
        {
            if (pType.IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(pType);
                foreach (string item in pText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    list.Add(Parse(pType.GetGenericArguments()[0], item));
                return list;
            }
            if (pType.IsEnum)
            {
                if (!Enum.IsDefined(pType, pText))
                    throw new FormatException("'" + pText + "' is not one of " + string.Join(", ", Enum.GetNames(pType)));
                return Enum.Parse(pType, pText);
            }
            if (pType == typeof(string))
                return pText;
            return Convert.ChangeType(pText, pType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// About twice a second prints each request that the dispatcher has sent, and the occupied
        /// blocks for the sim whenever they change.
        /// </summary>
        static void PrintRequests(DispatcherProxy pSimulator)
        {
            string lastOccupied = "";
            while (true)
            {
                Thread.Sleep(500);
                IncomingDispatcherData data = pSimulator.GetIncomingDispatcherData();
                if (data != null)
                {
                    foreach (SwitchData s in data.SwitchChangeRequests ?? new List<SwitchData>())
                        Console.WriteLine("ThrowSwitch|" + s.Route + "|" + s.SwitchID + "|" + s.SwitchState);
                    foreach (SignalData s in data.SignalChangeRequests ?? new List<SignalData>())
                        Console.WriteLine("ChangeSignal|" + s.Route + "|" + s.SignalID + "|" + s.SignalIndication);
                    foreach (RadioTextData r in data.RadioMessages ?? new List<RadioTextData>())
                        Console.WriteLine("SendRadioText|" + r.Channel + "|" + r.Text);
                    if (data.TransportSwitchIndex != null)
                        Console.WriteLine("TransportPlayer|" + data.TransportSwitchIndex.Route + "|" + data.TransportSwitchIndex.SwitchID);
                    if (data.TransportBlockData != null)
                        Console.WriteLine("TransportPlayerToBlock|" + data.TransportBlockData.Route + "|" + data.TransportBlockData.BlockDetectorID);
                    foreach (int train in data.StopAITrainList ?? new List<int>())
                        Console.WriteLine("StopAITrain|" + train);
                    foreach (HoldAITrainData h in data.HoldAITrainList ?? new List<HoldAITrainData>())
                        Console.WriteLine("HoldAITrain|" + h.TrainID + "|" + h.Hold);
                    foreach (int train in data.AIRecrewTrainList ?? new List<int>())
                        Console.WriteLine("AIRecrewTrain|" + train);
                    foreach (RelinquishAITrainData r in data.RelinquishAITrainList ?? new List<RelinquishAITrainData>())
                        Console.WriteLine("RelinquishAITrain|" + r.TrainID + "|" + r.RelinquishWhenStopped);
                }

                string occupied = string.Join(Environment.NewLine, pSimulator.GetOccupiedBlocksForTheSim().OrderBy(b => b.Key).Select(b => "OccupiedBlocksForTheSim|" + b.Key + "|" + string.Join(",", b.Value)));
                if (occupied != lastOccupied)
                    Console.WriteLine(occupied.Length > 0 ? occupied : "OccupiedBlocksForTheSim|none");
                lastOccupied = occupied;
            }
        }
    }
}
