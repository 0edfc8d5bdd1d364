// Stand-in for WMI's "winmgmts:" moniker (Windows Management Instrumentation), which Mono has not.
// Where Windows has WMI the moniker is bound as before; elsewhere the one query ModTimepaq.GetKey asks,
// "Select * from Win32_Processor", is answered from what this machine tells in /proc/cpuinfo.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic;

namespace WbemScripting
{
    public static class Winmgmts
    {
        public static object GetObject(string PathName)
        {
            try
            {
                return Interaction.GetObject(PathName);
            }
            catch (Exception)
            {
                return new SWbemServices();
            }
        }
    }

    public class SWbemServices
    {
        public IEnumerable ExecQuery(string Query)
        {
            List<Win32_Processor> processors = new List<Win32_Processor>();
            // Only a query naming Win32_Processor gets an answer here, and any other class or a
            // machine without /proc/cpuinfo gives an empty list. Only the first value of each key
            // is kept, so a multi-core machine yields one processor from its first entry, while
            // WMI answers any WQL class.
            if (!Query.ToUpper().Contains("WIN32_PROCESSOR") || !File.Exists("/proc/cpuinfo")) return processors;
            Dictionary<string, string> cpu = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && !cpu.ContainsKey(line.Substring(0, colon).Trim())) cpu[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            processors.Add(new Win32_Processor(cpu));
            return processors;
        }
    }

    /// <summary>ProcessorId as WMI gives it: CPUID(1) EDX feature bits then EAX signature, 16 hex digits.</summary>
    public class Win32_Processor
    {
        private static readonly string[] EdxFlags = { "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep", "mtrr", "pge", "mca", "cmov",
            "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe" };

        internal Win32_Processor(Dictionary<string, string> cpu)
        {
            uint edx = 0, eax = 0;
            if (cpu.ContainsKey("cpu family"))
            {
                List<string> flags = new List<string>(cpu.ContainsKey("flags") ? cpu["flags"].Split(' ') : new string[0]);
                for (int bit = 0; bit < 32; bit++)
                    if (EdxFlags[bit] != "" && flags.Contains(EdxFlags[bit])) edx |= 1u << bit;
                uint family = uint.Parse(cpu["cpu family"]), model = uint.Parse(cpu["model"]), stepping = uint.Parse(cpu["stepping"]);
                eax = stepping | (model & 0xF) << 4 | (model >> 4) << 16 | Math.Min(family, 15) << 8 | (family > 15 ? family - 15 : 0) << 20;
            }
            else if (cpu.ContainsKey("CPU implementer"))
            {
                eax = Convert.ToUInt32(cpu["CPU implementer"], 16) << 24 | Convert.ToUInt32(cpu["CPU variant"], 16) << 20 | 0xFu << 16
                    | Convert.ToUInt32(cpu["CPU part"], 16) << 4 | uint.Parse(cpu["CPU revision"]);
            }
            ProcessorId = edx.ToString("X8") + eax.ToString("X8");
        }

        public string ProcessorId { get; private set; }
    }
}
