// Example host: does the host program's part and no more. It opens the firmware-update dialog for
// one device simulated by the stand-in in stubs/ and prints the dialog's result.
namespace MimeRex.Example
{
    using System;
    using SWCOM;

    //************************************************************************
    static class Programm
    {
        //************************************************************************
        [STAThread]
        static int Main( string[] args )
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Aufruf: MimeRex.Example <Firmwaredatei> <RestartTimeout in s>");
                return 1;
            }

            // One simulated device that runs firmware 1.00.
            SWCOM_Base SWC = new SWCOM_Base();
            Gerät GR = new Gerät { Name = "Pumpe 1", ID = 3, BK = new Buskoppler { ID = 1 }, Firmwareversion = 100 };
            SWC.Geräte.Add(GR);

            // Empty texts keep the dialog's own.
            WinFirmwareUpdate Win = new WinFirmwareUpdate(SWC, GR, "Firmware-Update Pumpe 1", "", "", args[0], int.Parse(args[1]));
            Console.WriteLine("Upload quittiert: {0}", Win.ShowDialog());
            return 0;
        }
    }
}
