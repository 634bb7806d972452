// Stand-in: an AT826 meter plugged into USB, for machines with no meter attached. The plugged
// meters are the VID:PID pairs listed, comma-separated, in the environment variable
// APPLENT_HID_STANDIN (e.g. 0483:5750), read at every search. It keeps values by header and
// answers their queries; it does not measure anything real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Applent_HID
{
    public class StandInAT826
    {
        public const string PluggedVariable = "APPLENT_HID_STANDIN";

        private static readonly Dictionary<string, StandInAT826> meters = new Dictionary<string, StandInAT826>();

        /// <summary>
        /// Every line the meter received, in order.
        /// </summary>
        public readonly List<string> Received = new List<string>();

        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private int measured;
        private string lastFetch;

        /// <summary>
        /// The one meter of this VID and PID, plugged or not.
        /// </summary>
        public static StandInAT826 Meter(ushort vid, ushort pid)
        {
            string key = string.Format("{0:X4}:{1:X4}", vid, pid);
            StandInAT826 meter;
            if (!meters.TryGetValue(key, out meter))
                meters[key] = meter = new StandInAT826();
            return meter;
        }

        /// <summary>
        /// The meter of this VID and PID when APPLENT_HID_STANDIN lists it as plugged, else null.
        /// </summary>
        internal static StandInAT826 Find(ushort vid, ushort pid)
        {
            string plugged = Environment.GetEnvironmentVariable(PluggedVariable) ?? "";
            foreach (string pair in plugged.Split(','))
            {
                string[] ids = pair.Split(':');
                ushort pluggedVid, pluggedPid;
                if (ids.Length == 2 && ApplentHID.TryParseHex(ids[0], out pluggedVid)
                    && ApplentHID.TryParseHex(ids[1], out pluggedPid) && pluggedVid == vid && pluggedPid == pid)
                    return Meter(vid, pid);
            }
            return null;
        }

        /// <summary>
        /// Takes one command or query line and returns the reply ("" for a command).
        /// </summary>
        internal string Receive(string line)
        {
            Received.Add(line);
            string command = line.Trim();
            if (command.Equals("rst", StringComparison.OrdinalIgnoreCase))
            {
                values.Clear();
                return "";
            }
            if (command.Equals("idn?", StringComparison.OrdinalIgnoreCase))
                return "Applent,AT826,stand-in meter,no hardware";
            if (command.Equals("fetc?", StringComparison.OrdinalIgnoreCase))
                return Fetch();
            if (command.EndsWith("?"))
            {
                string header = command.Substring(0, command.Length - 1);
                if (header.EndsWith(":fact", StringComparison.OrdinalIgnoreCase))
                    header = header.Substring(0, header.Length - ":fact".Length);
                string value;
                return values.TryGetValue(header, out value) ? value : "";
            }
            int space = command.IndexOf(' ');
            if (space > 0)
                values[command.Substring(0, space)] = command.Substring(space + 1).Trim();
            return "";
        }

        /// <summary>
        /// Ten readings, the numbers of the next ten measurements; the last ten again while held.
        /// </summary>
        private string Fetch()
        {
            string hold;
            bool held = values.TryGetValue("syst:hold", out hold) && hold.Equals("ON", StringComparison.OrdinalIgnoreCase);
            if (!held || lastFetch == null)
            {
                lastFetch = string.Join(",", Enumerable.Range(measured + 1, 10));
                measured += 10;
            }
            return lastFetch;
        }
    }
}
