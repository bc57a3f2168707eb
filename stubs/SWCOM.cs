// Stand-in for the maker's device communication library SWCOM: only what the dialog and the
// example host call, written from their calls. There is no link and no real device: the devices
// are simulated in the process and answer every order at once.
namespace SWCOM
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using SWTOOLS;

    //************************************************************************
    /// <summary>
    /// Status of an order or a transfer: negative is an error or a device that does not answer,
    /// Quittiert and above is acknowledged.
    /// </summary>
    public enum AuftragsStatus
    {
        DS_FEHLER = -7,
        DS_GERAET_NICHT_EINGESCHALTET = -6,
        Pending_10 = -5,
        Pending_0 = -4,
        DS_PENDING = -3,
        Pending = -2,
        InBearbeitung = 0,
        Quittiert = 1,
    }

    //************************************************************************
    public enum AuftragsTyp
    {
        read,
        write,
    }

    //************************************************************************
    /// <summary>
    /// Parameter numbers of the firmware update.
    /// </summary>
    public enum WRPA_FirmwareUpdate : ushort
    {
        NeustartAnstoßen = 1,
        BCLVersionsnummer = 2,
    }

    //************************************************************************
    public class Buskoppler
    {
        public int ID;
    }

    //************************************************************************
    /// <summary>
    /// A simulated device behind its bus coupler.
    /// </summary>
    public class Gerät
    {
        public string Name;
        public int ID;
        public Buskoppler BK;
        /// <summary>The firmware version it runs, as a number (105 for 1.05).</summary>
        public ushort Firmwareversion;
        /// <summary>How long a restart keeps the device from answering.</summary>
        public int NeustartzeitInSec = 5;

        internal ushort? HochgeladeneVersion;
        internal DateTime NeustartBis;

        //************************************************************************
        internal void Neustart( )
        {
            // After the restart the device runs an acknowledged upload, else the firmware it had.
            NeustartBis = DateTime.Now.AddSeconds(NeustartzeitInSec);
            Firmwareversion = HochgeladeneVersion ?? Firmwareversion;
            HochgeladeneVersion = null;
        }
    }

    //************************************************************************
    /// <summary>
    /// Names a parameter of a device.
    /// </summary>
    public class SysID
    {
        public int BK_ID;
        public int Geräte_ID;
        public ushort Parameter;

        //************************************************************************
        public SysID( int BK_ID, int Geräte_ID, ushort Parameter )
        {
            this.BK_ID = BK_ID;
            this.Geräte_ID = Geräte_ID;
            this.Parameter = Parameter;
        }
    }

    //************************************************************************
    /// <summary>
    /// A read or write order on one parameter.
    /// </summary>
    public abstract class SysAuftrag
    {
        public SysID ID;
        public AuftragsTyp Typ;
        public AuftragsStatus Status;

        //************************************************************************
        // The simulated devices answer at once, so the order's timeout is never reached.
        protected SysAuftrag( SysID ID, AuftragsTyp Typ, TimeSpan Timeout )
        {
            this.ID = ID;
            this.Typ = Typ;
        }
    }

    //************************************************************************
    public class SysAuftrag_Data : SysAuftrag
    {
        public ushort[] Daten = new ushort[0];

        //************************************************************************
        public SysAuftrag_Data( SysID ID, AuftragsTyp Typ, TimeSpan Timeout ) : base(ID, Typ, Timeout)
        {
        }
        //************************************************************************
        public void wUInt16( ushort Wert, int Index )
        {
            if (Index >= Daten.Length)
                Array.Resize(ref Daten, Index + 1);
            Daten[Index] = Wert;
        }
    }

    //************************************************************************
    public class SysAuftrag_Double : SysAuftrag
    {
        public double Value;

        //************************************************************************
        public SysAuftrag_Double( SysID ID, AuftragsTyp Typ, TimeSpan Timeout ) : base(ID, Typ, Timeout)
        {
        }
    }

    //************************************************************************
    /// <summary>
    /// The link to the devices it serves.
    /// </summary>
    public class SWCOM_Base
    {
        // Bytes a transfer moves on with each FTP_GetProgress.
        private const int Blockgröße = 64 * 1024;

        public List<Gerät> Geräte = new List<Gerät>();

        private List<Übertragung> Übertragungen = new List<Übertragung>();

        //************************************************************************
        private class Übertragung
        {
            public Gerät GR;
            public byte[] Daten;
            public int Gesendet;
            public ushort Version;
        }

        //************************************************************************
        private Gerät FindeGerät( int BK_ID, int ID )
        {
            return Geräte.Find(G => G.BK.ID == BK_ID && G.ID == ID);
        }
        //************************************************************************
        /// <summary>
        /// Starts sending a firmware file to a device; Handle names the transfer.
        /// </summary>
        public void FTP_StartFirmwareUpdate( int BK_ID, int ID, string Dateiname, out int Handle )
        {
            Übertragung Ü = new Übertragung { GR = FindeGerät(BK_ID, ID) };
            try
            {
                // The simulated device takes the firmware's version from the file's name.
                Ü.Daten = File.ReadAllBytes(Dateiname);
                Ü.Version = (ushort)swtools.GetIntVersion(swtools.GetEintrag(Path.GetFileName(Dateiname).ToUpper(), 0, "_FIRMWARE_V", ".ZIP", false));
            }
            catch (Exception)
            {
                Ü.Daten = null;
            }
            Übertragungen.Add(Ü);
            Handle = Übertragungen.Count - 1;
        }
        //************************************************************************
        /// <summary>
        /// Moves the transfer on by one block. The stand-in gives the flag no meaning.
        /// </summary>
        public AuftragsStatus FTP_GetProgress( int Handle, out float Prozent, bool Flag )
        {
            Prozent = 0;
            Übertragung Ü = Übertragungen[Handle];
            if (Ü.Daten == null || Ü.GR == null)
                return AuftragsStatus.DS_FEHLER;

            Ü.Gesendet = Math.Min(Ü.Gesendet + Blockgröße, Ü.Daten.Length);
            Prozent = Ü.Daten.Length == 0 ? 100f : 100f * Ü.Gesendet / Ü.Daten.Length;
            if (Ü.Gesendet < Ü.Daten.Length)
                return AuftragsStatus.InBearbeitung;

            Ü.GR.HochgeladeneVersion = Ü.Version;
            return AuftragsStatus.Quittiert;
        }
        //************************************************************************
        /// <summary>
        /// Carries out one order; returns an Exception only where the link fails, which never
        /// happens in the stand-in.
        /// </summary>
        public Exception DoAuftrag( SysAuftrag Auftrag, out float Prozent, out bool fertig )
        {
            Prozent = 100;
            fertig = true;
            Gerät GR = FindeGerät(Auftrag.ID.BK_ID, Auftrag.ID.Geräte_ID);

            if (GR == null || DateTime.Now < GR.NeustartBis)
            {
                Auftrag.Status = AuftragsStatus.DS_GERAET_NICHT_EINGESCHALTET;
            }
            else if (Auftrag.Typ == AuftragsTyp.write && Auftrag.ID.Parameter == (ushort)WRPA_FirmwareUpdate.NeustartAnstoßen && Auftrag is SysAuftrag_Data D)
            {
                // Only 21845 at index 0 restarts the device.
                if (D.Daten.Length > 0 && D.Daten[0] == 21845)
                    GR.Neustart();
                Auftrag.Status = AuftragsStatus.Quittiert;
            }
            else if (Auftrag.Typ == AuftragsTyp.read && Auftrag.ID.Parameter == (ushort)WRPA_FirmwareUpdate.BCLVersionsnummer && Auftrag is SysAuftrag_Double V)
            {
                V.Value = GR.Firmwareversion;
                Auftrag.Status = AuftragsStatus.Quittiert;
            }
            else
            {
                // An order the simulated device does not know.
                Auftrag.Status = AuftragsStatus.DS_FEHLER;
            }
            return null;
        }
    }
}
