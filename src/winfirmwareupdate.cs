/*
 * A WPF dialog runs a firmware update on one device as a state machine driven by a one-second
 * DispatcherTimer. The start command opens a file transfer. Each later tick polls the transfer's
 * progress, sends a restart order, then waits until version reads stop being answered. After that
 * it waits until the device answers again and compares the reported version with the one taken
 * from the update file name. The shared stopwatch ST times the phases after the transfer; it
 * drives the progress bar and can end the run with a timeout message. Both commands are enabled,
 * and the window can close, only while the state is the idle Wartet_Fertig.
 */
namespace MimeRex
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using SWCOM;
    using SWTOOLS;

    //************************************************************************
    /// <summary>
    /// Interaktionslogik für firmwareupdate.xaml
    /// </summary>
    public partial class WinFirmwareUpdate : System.Windows.Window
    {
        /// <summary>
        /// Gates the Debug trace lines in each tick; TraceInfo is true only when the switch is set
        /// to Info level or higher.
        /// </summary>
        protected TraceSwitch TS = new TraceSwitch("DS_FirmwareUpdate", "DS_FirmwareUpdate");

        private const int RestartTimeoutInSec = 60;
        /// <summary>
        /// Default budget of 60000 ms; the full constructor replaces it, so a RestartTimeout of 90
        /// gives 90000 ms.
        /// </summary>
        private int RestartTimeoutInMs = RestartTimeoutInSec * 1000; 
        /// <summary>
        /// Becomes the window's DialogResult on closing, so the caller sees true only when the file
        /// transfer was acknowledged.
        /// </summary>
        bool UploadErfolgreich = false;
        /// <summary>
        /// Set by a failed transfer or a failed restart order; it turns the final version check
        /// into a failure report even when the versions match.
        /// </summary>
        bool UpdateError = false;

        private UpdateState UpdateState = UpdateState.Wartet_Fertig;

        public static RoutedCommand UpdateStarten = new RoutedCommand();
        public static RoutedCommand Abbruch_Zurück = new RoutedCommand();

        /// <summary>
        /// Reset when an update starts and started only when the transfer ends, so it reads zero
        /// during the transfer and counts only the restart phases.
        /// </summary>
        Stopwatch ST = new Stopwatch();

        private SWCOM_Base SWC;
        private Gerät GR;
        private string UpdateFilename;
        private DispatcherTimer FU_Timer;
        /// <summary>
        /// Filled by FTP_StartFirmwareUpdate and passed back on every progress poll of that
        /// transfer.
        /// </summary>
        private int Handle;
        private SysAuftrag_Data SA_Reset;
        private SysAuftrag_Double SA_Version;

        //************************************************************************
        public WinFirmwareUpdate()
        {
            InitializeComponent();

            // The timer is created stopped; the start command starts it, and the first tick in the
            // idle state stops it.
            FU_Timer = new DispatcherTimer();
            FU_Timer.Interval = new TimeSpan(0, 0, 1);
            FU_Timer.Tick += new EventHandler(FU_Timer_Tick);
        }
        //************************************************************************
        public WinFirmwareUpdate( SWCOM_Base SWC, Gerät GR, string Title, string BoldText, string FlowText, string UpdateFilename, int RestartTimeout ) : this()
        {
            this.SWC = SWC;
            this.GR = GR;
            this.UpdateFilename = UpdateFilename;

            // Converts the caller's seconds to the milliseconds compared with ST.
            RestartTimeoutInMs = RestartTimeout * 1000;

            // An empty argument keeps the text the window already has.
            if (Title != string.Empty) this.Title = Title;
            if (BoldText != string.Empty) this.tbBoldText.Text = BoldText;
            if (FlowText != string.Empty) this.tbFlowText.Text = FlowText;

            this.Closing += new CancelEventHandler(WinFirmwareUpdate_Closing);

            // Both orders address the device by its BK ID and its own ID, each with a three-second
            // timeout; SA_Reset writes the restart and SA_Version reads the version number.
            SA_Reset = new SysAuftrag_Data(new SysID(GR.BK.ID,GR.ID,(ushort)(WRPA_FirmwareUpdate.NeustartAnstoßen)),AuftragsTyp.write,new TimeSpan(0,0,3));
            SA_Version = new SysAuftrag_Double(new SysID(GR.BK.ID,GR.ID,(ushort)(WRPA_FirmwareUpdate.BCLVersionsnummer)),AuftragsTyp.read,new TimeSpan(0,0,3)); 
        }
        //************************************************************************
        private void LogAdd( string s )
        {
            // Each entry is followed by a blank line.
            this.lbLog.Text += s + "\r\n\r\n";
        }
        //************************************************************************
        private void LogClear( )
        {
            this.lbLog.Text = string.Empty;
        }
        //************************************************************************
        private void FU_Timer_Tick(object sender, EventArgs e)
        {
            float Prozent;
            bool Fertig;
            switch (UpdateState)
            {
                // A run that ended in any state lands here on the next tick, which stops the timer
                // and clears the error flag and stopwatch.
                case UpdateState.Wartet_Fertig:
                    UpdateError = false;
                    FU_Timer.Stop();
                    ST.Reset();
                    System.Diagnostics.Debug.WriteLineIf(TS.TraceInfo, ">>>>WARTET!");
                    return;
                //------------------------------------------
                case UpdateState.FileTransfer:
                    // InBearbeitung only moves the bar; Quittiert or any negative status ends the
                    // transfer; any other status leaves the state unchanged for the next tick.
                    AuftragsStatus AS = SWC.FTP_GetProgress(Handle, out Prozent, false);
                    if (AS == AuftragsStatus.InBearbeitung)
                    {
                        pbFortschritt.Value = Prozent;
                    }
                    else if (AS == AuftragsStatus.Quittiert || (int)AS < 0)
                    {
                        System.Diagnostics.Debug.WriteLineIf(TS.TraceInfo, string.Format(">>>>FILETRANSFER BEENDET! Status = {0}", AS));
                        
                        // Both outcomes go on to the restart, but a negative status also marks the
                        // run as failed.
                        if (AS == AuftragsStatus.Quittiert)
                        {
                            UploadErfolgreich = true;
                            LogAdd(FirmwareUpdate_Res.log_UploadErfolgreich);
                            LogAdd(FirmwareUpdate_Res.Log_Neustart);
                        }
                        else if ((int)AS < 0)
                        {
                            UploadErfolgreich = false;
                            LogAdd(string.Format(FirmwareUpdate_Res.log_MitFehlerBeendet, AS));
                            UpdateError = true;
                        }

                        // Loads the restart order's data before it is sent on the next tick.
                        SA_Reset.wUInt16(21845, 0); 

                        UpdateState = UpdateState.NeustartAusgelöst;
                        // The timeout clock starts here, so the time the transfer takes never
                        // counts against RestartTimeoutInMs.
                        ST.Reset();
                        ST.Start();
                    }
                    break;
                //-------------------------------
                case UpdateState.NeustartAusgelöst:
                    // This loop runs on the UI thread and blocks it for up to about 2 s. It
                    // repeats the order until DoAuftrag reports completion through Fertig.
                    Stopwatch SW = Stopwatch.StartNew();
                    Exception E;
                    do
                    {
                        
                        E = SWC.DoAuftrag(SA_Reset, out Prozent, out Fertig);

                        Thread.Sleep(5);
                    } while (!Fertig && SW.ElapsedMilliseconds < 2000);

                    System.Diagnostics.Debug.WriteLineIf(TS.TraceInfo, string.Format(">>>>NEUSTART AUSGELÖST! Status = {0}", SA_Reset.Status));

                    // Quittiert or a higher status means the restart was accepted; an exception or
                    // negative status ends the run; any other status, such as one still pending
                    // after 2 s, keeps the state so the next tick sends the order again.
                    if (E == null && SA_Reset.Status >= AuftragsStatus.Quittiert)
                    {
                        UpdateState = UpdateState.WarteBisGerätNichtMehrErreichbar;
                    }
                    else if (E != null || ((int)(SA_Reset.Status) < 0))
                    {
                        UpdateError = true;

                        if (E != null)
                            LogAdd(E.Message);
                        else
                            LogAdd(string.Format(FirmwareUpdate_Res.Log_NeustartFehlgeschlagen, (SA_Reset.Status)));
                        
                        UpdateState = UpdateState.Wartet_Fertig;
                    }
                    break;
                //-------------------------------
                case UpdateState.WarteBisGerätNichtMehrErreichbar:

                    // Shows elapsed time as a share of the budget, e.g. 30000 ms of 60000 ms gives
                    // 50.
                    pbFortschritt.Value = ((double)ST.ElapsedMilliseconds / (double)RestartTimeoutInMs) * 100d;

                    E = SWC.DoAuftrag(SA_Version, out Prozent, out Fertig);

                    System.Diagnostics.Debug.WriteLineIf(TS.TraceInfo, string.Format(">>>>WARTEN BIS GERÄT OFFLINE! Status = {0}", SA_Version.Status));

                    // While version reads are still acknowledged the device has not gone down yet,
                    // so the state holds; a negative or Pending status means it has gone offline.
                    if ((int)(SA_Version.Status) < 0 || (SA_Version.Status == AuftragsStatus.Pending))
                        UpdateState = UpdateState.WartenNachNeustart;
                    break;
                //----------------------------
                case UpdateState.WartenNachNeustart:

                    pbFortschritt.Value = ((double)ST.ElapsedMilliseconds / (double)RestartTimeoutInMs) * 100d;

                    E = SWC.DoAuftrag(SA_Version, out Prozent, out Fertig);

                    System.Diagnostics.Debug.WriteLineIf(TS.TraceInfo, string.Format(">>>>WARTEN BIS GERÄT WIEDER ONLINE! Status = {0}", SA_Version.Status));

                    // An acknowledged read means the device is back up.
                    if (SA_Version.Status >= AuftragsStatus.Quittiert)
                    {
                        ushort Version = Convert.ToUInt16(SA_Version.Value);
                        ushort Updateversion = GetIntVersionFromUpdateFilename(UpdateFilename);
                        // A match with no earlier error reports success with the file's version;
                        // otherwise the message shows the version the device actually reports.
                        if (Version == Updateversion && !UpdateError)
                        {
                            LogAdd(string.Format(FirmwareUpdate_Res.log_FirmwareupdateErfolgreich, swtools.GetStrVersion(Updateversion)));
                        }
                        else 
                        {
                            LogAdd(string.Format(FirmwareUpdate_Res.log_NeustartNachFehlerAbgeschlossen,swtools.GetStrVersion(Version)));
                        }
                        
                        pbFortschritt.Value = 0;
                        
                        UpdateState = UpdateState.Wartet_Fertig;
                    }
                    else if ((int)(SA_Version.Status) < 0
                        && SA_Version.Status != AuftragsStatus.Pending 
                        && SA_Version.Status != AuftragsStatus.DS_PENDING
                        && SA_Version.Status != AuftragsStatus.Pending_0
                        && SA_Version.Status != AuftragsStatus.Pending_10
                        && (int)(SA_Version.Status) != -1
                        && !(SA_Version.Status == AuftragsStatus.DS_GERAET_NICHT_EINGESCHALTET)
                        )
                    {
                        //Fehler, aber nicht warten bis Fehlermeldung des Gerätes behandeln
                        LogAdd(string.Format(FirmwareUpdate_Res.Log_Fehler, SA_Version.Status));
                    }
                        break;
                //---------------------
                default:
                    return;

            }
            //Timeout prüfen abgebrochen
            if (ST.ElapsedMilliseconds > RestartTimeoutInMs)
            {
                // Runs after every case that breaks, whatever the state; with the default budget,
                // more than 60000 ms since the transfer ended logs a timeout and returns to idle.
                this.LogAdd(FirmwareUpdate_Res.Log_Timeout); 
                UpdateState = UpdateState.Wartet_Fertig;

            }

            // Makes WPF re-query CanExecute, so the buttons follow state changes made in a timer
            // tick rather than waiting for user input.
            CommandManager.InvalidateRequerySuggested();
        }
        //******************************************************************
        private ushort GetIntVersionFromUpdateFilename(string Filename)
        {
            // Passes the uppercased name with the markers "_FIRMWARE_V" and ".ZIP" to
            // swtools.GetEintrag, then keeps only the text before the last dot and turns it into a
            // ushort version number.
            string tmp = swtools.GetEintrag(Filename.ToUpper(),0,"_FIRMWARE_V",".ZIP",true);
            int i = tmp.LastIndexOf(".");
            tmp = tmp.Substring(0,i);

            return (ushort)swtools.GetIntVersion(tmp);
        }
        //************************************************************************
        void WinFirmwareUpdate_Closing(object sender, CancelEventArgs e)
        {
            // Closing is refused while a run is in progress.
            if (UpdateState != UpdateState.Wartet_Fertig)
                e.Cancel = true;

            this.DialogResult = UploadErfolgreich;
        }

        //************************************************************************
        private void cbUpdateStarten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A run may have ended only a moment before, ahead of the idle tick, so the error
            // flag and the stopwatch are cleared here.
            UpdateError = false;
            // Handle must be filled by FTP_StartFirmwareUpdate before the timer's first tick polls
            // with it, about one second after Start.
            ST.Reset();
            SWC.FTP_StartFirmwareUpdate(GR.BK.ID, GR.ID, UpdateFilename, out Handle);
            FU_Timer.Start();
            UpdateState = UpdateState.FileTransfer;

            // Each run's log shows only its own entries.
            LogClear();
            LogAdd(string.Format(FirmwareUpdate_Res.log_StartFirmwareupdate,GR.Name));
        }

        //************************************************************************
        private void cbUpdateStarten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starting is allowed only from idle, so a second transfer cannot overlap a running
            // one.
            e.CanExecute = (UpdateState == UpdateState.Wartet_Fertig);
        }

        //************************************************************************
        private void cbAbbruch_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        //************************************************************************
        private void cbAbbruch_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (UpdateState == UpdateState.Wartet_Fertig);
        }
    }

    /// <summary>
    /// The values follow a run in order; Wartet_Fertig serves both as idle before a run and as
    /// finished after one.
    /// </summary>
    enum UpdateState
    { Wartet_Fertig = 0,
      FileTransfer = 1,
      NeustartAusgelöst=2,
      WarteBisGerätNichtMehrErreichbar = 3,
      WartenNachNeustart = 4,
    }
}
