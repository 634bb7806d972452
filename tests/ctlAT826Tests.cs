/*
 * Tests ctlAT826 against the StandInAT826 meter for VID 0483 and PID 5750, which is listed as
 * plugged before each test. xUnit builds a new instance for every test, so each test gets a fresh
 * Host. StandInAT826.Meter keeps one meter per pair, so that meter and its Received log carry over
 * from test to test. Host feeds hand-built WM_DEVICECHANGE messages to the control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Applent_HID;
using ctlAT826Communication;
using Xunit;

public class ctlAT826Tests : IDisposable
{
    private const string Plugged = "0483:5750";
    /// <summary>
    /// This is the same instance that Find returns for this pair, so the test sees exactly the
    /// lines the meter received.
    /// </summary>
    private readonly StandInAT826 meter = StandInAT826.Meter(0x0483, 0x5750);
    private readonly Host at826 = new Host { VID = "0483", PID = "5750" };

    /// <summary>
    /// Hands WndProc the WM_DEVICECHANGE messages that Windows would send.
    /// </summary>
    private class Host : ctlAT826
    {
        /// <summary>
        /// Lays out DEV_BROADCAST_DEVICEINTERFACE with the size at offset 0, device type 5 at 4,
        /// zero at 8, a class GUID at 12 and the UTF-16 name with its terminating null at 28, where
        /// DeviceNameMatch reads it. A 10-character name takes 22 bytes, so the size is 50.
        /// </summary>
        public void DeviceChange(int wParam, string deviceName)
        {
            byte[] name = System.Text.Encoding.Unicode.GetBytes(deviceName + "\0");
            IntPtr broadcast = Marshal.AllocHGlobal(28 + name.Length);
            try
            {
                Marshal.WriteInt32(broadcast, 0, 28 + name.Length);
                Marshal.WriteInt32(broadcast, 4, 5);
                Marshal.WriteInt32(broadcast, 8, 0);
                Marshal.Copy(new Guid("4d1e55b2-f16f-11cf-88cb-001111000030").ToByteArray(), 0, broadcast + 12, 16);
                Marshal.Copy(name, 0, broadcast + 28, name.Length);
                Message m = Message.Create(IntPtr.Zero, 0x0219, (IntPtr)wParam, broadcast);
                WndProc(ref m);
            }
            finally
            {
                // The block is freed right after WndProc returns, so nothing may keep lParam
                // beyond that call.
                Marshal.FreeHGlobal(broadcast);
            }
        }
    }

    public ctlAT826Tests()
    {
        // Restores the plugged list that DeviceChangeRaisesChangeStateForThisMeterOnly empties
        // partway through.
        Environment.SetEnvironmentVariable(StandInAT826.PluggedVariable, Plugged);
    }

    public void Dispose()
    {
        at826.Dispose();
    }

    [Fact]
    public void OpenDeviceFindsOnlyThePluggedMeter()
    {
        // Before any open, DeviceState is null rather than "attached" or "detached".
        Assert.Null(at826.DeviceState);
        Assert.True(at826.OpenDevice());
        Assert.Equal("attached", at826.DeviceState);

        // TryParseHex accepts the "0x" prefix, so the failure comes from 5751 not being plugged.
        // The empty VID below fails to parse, so no search runs.
        at826.PID = "0x5751";
        Assert.False(at826.OpenDevice());
        Assert.Equal("detached", at826.DeviceState);

        at826.PID = "5750";
        at826.VID = "";
        Assert.False(at826.OpenDevice());
        Assert.Equal("detached", at826.DeviceState);

        at826.VID = "0483";
        Assert.True(at826.OpenDevice());
        at826.CloseDevice();
        // Once the device is closed, queries throw InvalidOperationException, as ApplentHID.Opened
        // does when no device is open.
        Assert.Throws<InvalidOperationException>(() => at826.GetIDN());
    }

    [Fact]
    public void SettingsReadBackWhatWasSet()
    {
        Assert.True(at826.OpenDevice());
        at826.SetDispPage("05");
        Assert.Equal("05", at826.GetDispPage());
        at826.SetFuncMain("QRF");
        Assert.Equal("QRF", at826.GetFuncMain());
        // StandInAT826 drops a trailing ":fact" from a query header, so these readbacks return the
        // same stored values.
        Assert.Equal("QRF", at826.GetFuncMainFact());
        at826.SetFuncSub("LTZ");
        Assert.Equal("LTZ", at826.GetFuncSub());
        Assert.Equal("LTZ", at826.GetFunSubFact());
        at826.SetFuncEqu("SERI");
        Assert.Equal("SERI", at826.GetFuncEqu());
        Assert.Equal("SERI", at826.GetFuncEquFact());
        at826.SetFuncRange("4");
        Assert.Equal("4", at826.GetFuncRange());
        at826.SetFuncRangeAuto("1");
        Assert.Equal("1", at826.GetFuncRangeAuto());
        at826.SetFreq("1000");
        Assert.Equal("1000", at826.GetFreq());
        at826.SetAper("FAST");
        Assert.Equal("FAST", at826.GetAper());
        Assert.Contains("AT826", at826.GetIDN());
    }

    [Fact]
    public void CommandsWithoutQuerySendTheirLine()
    {
        Assert.True(at826.OpenDevice());
        // Received also holds lines from earlier tests, so only lines after this count are
        // compared.
        int before = meter.Received.Count;
        at826.SetDispLine("MEAS");
        at826.CorrOpen();
        at826.CorrShort();
        at826.SetSystKeyl("NFS");
        at826.SetSystHold("OFF");
        at826.RST();
        Assert.Equal(new[] { "disp:line MEAS", "corr:open", "corr:short", "syst:keyl NFS", "syst:hold OFF", "rst" }, meter.Received.Skip(before));
    }

    [Fact]
    public void FetchReturnsTenReadings()
    {
        Assert.True(at826.OpenDevice());
        // Fetch joins ten consecutive integers, for example "1,2,...,10" first and then
        // "11,...,20". Hold is off here, so each fetch gives new numbers.
        string[] readings = at826.GetFetc().Split(',');
        Assert.Equal(10, readings.Length);
        Assert.All(readings, r => double.Parse(r));
    }

    [Fact]
    public void DeviceChangeRaisesChangeStateForThisMeterOnly()
    {
        const string name = @"\\?\HID#VID_0483&PID_5750#6&2c3c0d5a&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";
        var states = new List<string>();
        at826.ChangeState += (sender, e) => states.Add(e.State);

        at826.DeviceChange(0x8000, name);
        Assert.Equal(new[] { "attached" }, states);
        Assert.Equal("attached", at826.DeviceState);

        // With the list empty, the expected states show that even a matching arrival now reports
        // "detached".
        Environment.SetEnvironmentVariable(StandInAT826.PluggedVariable, "");
        at826.DeviceChange(0x8000, name);
        at826.DeviceChange(0x8004, name);
        Assert.Equal(new[] { "attached", "detached", "detached" }, states);
        Assert.Equal("detached", at826.DeviceState);

        // A name with a different PID or VID fails the VID_xxxx&PID_xxxx match, so no event is
        // raised.
        at826.DeviceChange(0x8000, name.Replace("PID_5750", "PID_5751"));
        at826.DeviceChange(0x8004, name.Replace("VID_0483", "VID_1234"));
        Assert.Equal(3, states.Count);
    }
}
