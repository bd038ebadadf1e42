// Stand-in for UPNPLib (the Windows UPnP COM interop library, not served by NuGet): finds devices
// of a type with an SSDP search and reads each one's description. It sends multicast, so nothing
// on the build machines may call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace UPNPLib
{
    /// <summary>
    /// The UPnP API's device object has many more members, such as UniqueDeviceName and Children;
    /// this one fills only these three from the description.
    /// </summary>
    public class UPnPDevice
    {
        public string FriendlyName { get; internal set; }
        public string PresentationURL { get; internal set; }
        public string ModelNumber { get; internal set; }
    }

    /// <summary>
    /// The UPnP API's UPnPDevices collection also offers Count and an Item lookup by unique device
    /// name; this one can only be enumerated.
    /// </summary>
    public class UPnPDevices : IEnumerable<UPnPDevice>
    {
        private readonly List<UPnPDevice> _devices;

        internal UPnPDevices(List<UPnPDevice> devices)
        {
            _devices = devices;
        }

        public IEnumerator<UPnPDevice> GetEnumerator()
        {
            return _devices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class UPnPDeviceFinder
    {
        private const int SearchSeconds = 3;

        /// <summary>
        /// Sends an SSDP M-SEARCH for typeUri, collects the answers for a few seconds, then reads
        /// the description at each answer's LOCATION. flags is not used.
        /// </summary>
        public UPnPDevices FindByType(string typeUri, int flags)
        {
            var locations = new List<string>();
            using (var udp = new UdpClient(0))
            {
                var ssdp = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);
                string search = "M-SEARCH * HTTP/1.1\r\n"
                    + "HOST: 239.255.255.250:1900\r\n"
                    + "MAN: \"ssdp:discover\"\r\n"
                    + "MX: " + SearchSeconds + "\r\n"
                    + "ST: " + typeUri + "\r\n\r\n";
                byte[] request = Encoding.ASCII.GetBytes(search);
                udp.Send(request, request.Length, ssdp);
                DateTime end = DateTime.Now.AddSeconds(SearchSeconds + 1);
                while (DateTime.Now < end)
                {
                    udp.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds);
                    IPEndPoint from = null;
                    byte[] answer;
                    try
                    {
                        answer = udp.Receive(ref from);
                    }
                    catch (SocketException)
                    {
                        break;
                    }
                    foreach (string line in Encoding.ASCII.GetString(answer).Split(new[] { "\r\n" }, StringSplitOptions.None))
                    {
                        if (line.StartsWith("LOCATION:", StringComparison.OrdinalIgnoreCase))
                        {
                            string location = line.Substring("LOCATION:".Length).Trim();
                            if (!locations.Contains(location))
                            {
                                locations.Add(location);
                            }
                        }
                    }
                }
            }

            var devices = new List<UPnPDevice>();
            foreach (string location in locations)
            {
                try
                {
                    string xml;
                    using (var web = new WebClient())
                    {
                        xml = web.DownloadString(location);
                    }
                    foreach (XElement device in XDocument.Parse(xml).Descendants().Where(e => e.Name.LocalName == "device"))
                    {
                        if (Child(device, "deviceType") != typeUri)
                        {
                            continue;
                        }
                        string presentation = Child(device, "presentationURL");
                        if (!string.IsNullOrEmpty(presentation))
                        {
                            presentation = new Uri(new Uri(location), presentation).ToString();
                        }
                        devices.Add(new UPnPDevice
                        {
                            FriendlyName = Child(device, "friendlyName") ?? string.Empty,
                            ModelNumber = Child(device, "modelNumber") ?? string.Empty,
                            PresentationURL = presentation,
                        });
                    }
                }
                catch (Exception)
                {
                    // A device whose description can't be read is left out, as it would not answer.
                }
            }
            return new UPnPDevices(devices);
        }

        private static string Child(XElement device, string name)
        {
            XElement child = device.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return child == null ? null : child.Value.Trim();
        }
    }
}
