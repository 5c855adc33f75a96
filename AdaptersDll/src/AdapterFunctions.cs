/*
 * Lists the machine's Ethernet network interfaces as two parallel arrays: interface names, and
 * descriptions marked CONNECTED when the interface is up. Both lists are filled in the same loop,
 * so each index pairs a name with its description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;

namespace AdaptersDll
{
    public class AdapterFunctions
    {
        /// <summary>
        /// SizeParamIndex = 1 ties the length of strout to count; the return value is always 0.
        /// </summary>
        public static int net_adapters([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] out string[] strout, out int count, out string[] desc)
        {
            List<string> return_list = new List<string>();
            List<string> description_list = new List<string>();

            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Other interface types, such as wireless or loopback, are skipped.
                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    if (networkInterface.OperationalStatus == OperationalStatus.Up)
                    {
                        return_list.Add(networkInterface.Name);
                        // Both branches add the name, so the two lists stay the same length.
                        description_list.Add("(" + networkInterface.Description + ") CONNECTED");
                    }
                    else
                    {
                        return_list.Add(networkInterface.Name);
                        description_list.Add("(" + networkInterface.Description + ")");
                    }
                }
            }

            strout = return_list.ToArray();
            // Equals strout.Length.
            count = System.Linq.Enumerable.Count<string>(strout);
            desc = description_list.ToArray();

            return 0;
        }
    }
}
