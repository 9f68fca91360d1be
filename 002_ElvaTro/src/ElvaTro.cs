/*
 * Relays traffic both ways between a TMCAD text link and the shared Run8Proxy. Each simulator
 * event becomes one delimited message for TMCAD through SendToTmcad and Format. Each complete
 * message from TMCAD is logged, then either refreshes the heartbeat or is matched by name to an
 * IZalnedex method on Run8Proxy, with Parse turning its fields into that method's parameter types.
 * Reads can end mid-message, so the tail waits in pending for the next read. The TMCAD link opens
 * once the window handle exists, and both links close as the window closes.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DispatcherComms;
using DispatcherComms.Run8Proxy;

namespace ElvaTro
{
    /// <summary>
    /// The ElvaTro window: it joins the TMCAD dispatching program (through TMCADComm) to the
    /// simulator (through Run8Proxy) and shows the state of both links and the messages from TMCAD.
    /// </summary>
    public class ElvaTro : Form
    {
        /// <summary>
        /// A field or list item must not contain any of these three chars, because the receiving
        /// side splits on them with no escaping.
        /// </summary>
        private const char AM = (char)254;
        private const char VM = (char)253;
        private const char SVM = (char)252;

        private readonly Label tmcadStatus = new Label() { Dock = DockStyle.Top, Text = "TMCAD: waiting for a connection" };
        private readonly Label run8Status = new Label() { Dock = DockStyle.Top, Text = "Simulator: not connected" };
        private readonly TextBox messageLog = new TextBox() { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

        private readonly int tmcadPort;
        private readonly string run8Address;
        private readonly int run8Port;
        private TMCADComm tmcadComm;

        // The end of the last read from TMCAD when it held only part of a message.
        private string pending = "";

        public ElvaTro(int pTmcadPort, string pRun8Address, int pRun8Port)
        {
            tmcadPort = pTmcadPort;
            run8Address = pRun8Address;
            run8Port = pRun8Port;

            Text = "ElvaTro";
            Width = 640;
            Height = 400;
            // WinForms docks controls in reverse order of adding. So tmcadStatus, added last,
            // takes the top edge, run8Status goes below it, and messageLog fills only what is
            // left; added last, messageLog would fill the whole form under the labels.
            Controls.Add(messageLog);
            Controls.Add(run8Status);
            Controls.Add(tmcadStatus);

            // Only Connected and Disconnected touch controls, so only they go through OnUIThread;
            // the forwarding handlers call SendToTmcad on whatever thread raises the event.
            Run8Proxy run8 = Run8Proxy.Instance;
            run8.Connected += (s, e) => OnUIThread(() => run8Status.Text = "Simulator: connected");
            run8.Disconnected += (s, e) => OnUIThread(() => run8Status.Text = "Simulator: not connected");
            run8.DispatcherPermission += (s, e) => SendToTmcad("DispatcherPermission", e.Permission, e.AIPermission);
            run8.OccupiedBlocks += (s, e) => SendToTmcad("OccupiedBlocks", e.Route, e.OccupiedBlocks, e.OpenManualSwitchBlocks);
            run8.ReversedSwitches += (s, e) => SendToTmcad("ReversedSwitches", e.Route, e.SwitchIDs);
            run8.UnlockedSwitches += (s, e) => SendToTmcad("UnlockedSwitches", e.Route, e.SwitchIDs);
            run8.InterlockErrorSwitches += (s, e) => SendToTmcad("InterlockErrorSwitches", e.Route, e.SwitchIDs);
            run8.OccupiedSwitches += (s, e) => SendToTmcad("OccupiedSwitches", e.Route, e.SwitchIDs);
            run8.Signals += (s, e) => SendToTmcad("Signals", e.Route, e.Signals);
            // This field order is the TrainData format TMCAD reads by position; moving or adding
            // one changes the format.
            run8.TrainData += (s, e) => SendToTmcad("TrainData", e.Train.TrainID, e.Train.RailroadInitials, e.Train.TrainSymbol, e.Train.LocoNumber,
                e.Train.TrainLengthFeet, e.Train.AxleCount, e.Train.HpPerTon, e.Train.TrainWeightTons, e.Train.BlockID, e.Train.EngineerName,
                e.Train.EngineerType, e.Train.TrainSpeedMph, e.Train.TrainSpeedLimitMPH, e.Train.HoldingForDispatcher, e.Train.RelinquishWhenStopped);
            run8.RadioTextEvent += (s, e) => SendToTmcad("RadioTextEvent", e.Channel, e.Text);
            run8.DTMFEvent += (s, e) => SendToTmcad("DTMFEvent", e.Channel, e.Tone, e.TowerDescription, e.DTMFType);
            // This uses a fixed year-first pattern with T before the time, because Format would
            // give the invariant culture's month-first default.
            run8.SimulationState += (s, e) => SendToTmcad("SimulationState", e.SimulationTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture), e.IsClient);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // ChangeTmcadCommStatus and ShowMessageToZalnedex go through OnUIThread, which drops
            // updates until the handle exists, so tmcadComm is created here and not in the
            // constructor. Run8Proxy starts only after it because the forwarding handlers send
            // through tmcadComm.
            tmcadComm = new TMCADComm(this, tmcadPort);
            Run8Proxy.Instance.Start(run8Address, run8Port);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The simulator link is stopped first, so Run8Proxy events stop feeding SendToTmcad
            // before the TMCAD link is shut down.
            Run8Proxy.Instance.Stop();
            tmcadComm.ShutdownComms();
            base.OnFormClosing(e);
        }

        public void ShowMessageToZalnedex(string pMessage)
        {
            OnUIThread(() => messageLog.AppendText(pMessage + Environment.NewLine));
        }

        public void ChangeTmcadCommStatus(bool pConnected)
        {
            OnUIThread(() => tmcadStatus.Text = pConnected ? "TMCAD: connected on port " + tmcadPort : "TMCAD: not connected");
        }

        /// <summary>
        /// Takes what TMCAD sent: messages that each end in AM, fields split by VM, list items by SVM.
        /// </summary>
        public void TmcadDataReceived(string pData)
        {
            // Example: with pending empty and pData "Heartbeat VM 1 AM Thr", Split gives two
            // parts; the first is handled below and "Thr" is kept, so the next read, "owSwitch…",
            // completes it. Data ending exactly in AM leaves an empty last part, so pending
            // becomes empty.
            string[] messages = (pending + pData).Split(AM);
            pending = messages[messages.Length - 1];
            for (int i = 0; i < messages.Length - 1; i++)
            {
                ShowMessageToZalnedex("TMCAD >> " + messages[i].Replace(VM, '|').Replace(SVM, ','));
                string[] fields = messages[i].Split(VM);
                if (fields[0] == "Heartbeat")
                    tmcadComm.refreshHeartbeat();
                else
                    CallRun8(fields);
            }
        }

        /// <summary>
        /// Makes the IZalnedex call on Run8Proxy that pFields names, its arguments in the method's order.
        /// </summary>
        private void CallRun8(string[] pFields)
        {
            // IsSpecialName rules out property and event accessors, such as a get_ or add_ method,
            // and Start is refused by name; every other IZalnedex method of that name can be
            // reached.
            MethodInfo method = typeof(IZalnedex).GetMethods().FirstOrDefault(m => m.Name == pFields[0] && !m.IsSpecialName && m.Name != "Start");
            if (method == null)
            {
                ShowMessageToZalnedex("Unknown message " + pFields[0] + ": nothing sent");
                return;
            }

            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            try
            {
                // Example: "ThrowSwitch|2|7|Reversed" has four fields for three parameters, so it
                // passes; one field more or fewer is refused before anything is parsed.
                if (pFields.Length - 1 != parameters.Length)
                    throw new FormatException(parameters.Length + " fields expected");
                for (int i = 0; i < parameters.Length; i++)
                    values[i] = Parse(parameters[i].ParameterType, pFields[i + 1]);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                // Only FormatException and OverflowException become a log line; "99999999999" for
                // an int, for example, overflows.
                ShowMessageToZalnedex("Can't read " + pFields[0] + " (nothing sent): " + e.Message);
                return;
            }

            // A void method gives null from Invoke, so only a request that returns false, as
            // Run8Proxy's do when it is not connected, is logged here.
            if (method.Invoke(Run8Proxy.Instance, values) as bool? == false)
                ShowMessageToZalnedex(pFields[0] + " not sent: not connected to the simulator");
        }

        private static object Parse(Type pType, string pText)
        {
            // Any generic parameter type is taken to be a list that Activator can create and IList
            // can fill, its items parsed by the first type argument. Empty items are dropped, so
            // "3 SVM 5" gives [3, 5] and an empty field gives an empty list.
            if (pType.IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(pType);
                foreach (string item in pText.Split(new[] { SVM }, StringSplitOptions.RemoveEmptyEntries))
                    list.Add(Parse(pType.GetGenericArguments()[0], item));
                return list;
            }
            if (pType.IsEnum)
            {
                // IsDefined with a string accepts only an exact, case-sensitive member name, so
                // "1" or "proceed" is refused, although Enum.Parse alone would take "1".
                if (!Enum.IsDefined(pType, pText))
                    throw new FormatException("'" + pText + "' is not a " + pType.Name);
                return Enum.Parse(pType, pText);
            }
            if (pType == typeof(string))
                return pText;
            return Convert.ChangeType(pText, pType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sends one message to TMCAD: the name, then the fields, VM between them, lists as SVM items.
        /// </summary>
        private void SendToTmcad(string pName, params object[] pFields)
        {
            tmcadComm.SendTMCADData(pName + VM + string.Join(VM.ToString(), pFields.Select(Format)));
        }

        private static string Format(object pValue)
        {
            // A string is itself an IEnumerable of chars, so it is excluded here to keep it whole
            // instead of turning it into SVM-separated letters.
            if (pValue is IEnumerable && !(pValue is string))
                return string.Join(SVM.ToString(), ((IEnumerable)pValue).Cast<object>().Select(Format));
            return Convert.ToString(pValue, CultureInfo.InvariantCulture);
        }

        private void OnUIThread(Action pAction)
        {
            // BeginInvoke needs a created handle, so updates before the window exists or after it
            // is disposed are dropped instead of throwing; the caller does not wait for the UI
            // thread.
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke(pAction);
        }
    }
}
