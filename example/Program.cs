/*
 * Opens an AT826 meter chosen by the VID and PID given on the command line, prints its identity,
 * sets the function, frequency and speed, reads them back with one fetch of readings, then closes
 * it. It exits with 1 when no meter matches.
 */
using System;
using ctlAT826Communication;

// A caller's use of ctlAT826: example VID PID
class Program
{
    static int Main(string[] args)
    {
        var at826 = new ctlAT826();
        // Both arguments are required; with fewer, indexing args throws before any device is
        // touched.
        at826.VID = args[0];
        at826.PID = args[1];
        at826.ChangeState += (sender, e) => Console.WriteLine("ChangeState: " + e.State);

        if (!at826.OpenDevice())
        {
            Console.WriteLine("No AT826 with VID " + at826.VID + " and PID " + at826.PID + " found; DeviceState: " + at826.DeviceState);
            return 1;
        }
        Console.WriteLine("IDN: " + at826.GetIDN());
        at826.SetFuncMain("CDF");
        at826.SetFreq("1000");
        at826.SetAper("FAST");
        Console.WriteLine("Function: " + at826.GetFuncMain());
        Console.WriteLine("Frequency: " + at826.GetFreq());
        Console.WriteLine("Speed: " + at826.GetAper());
        Console.WriteLine("Readings: " + at826.GetFetc());
        at826.CloseDevice();
        return 0;
    }
}
