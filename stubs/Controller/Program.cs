// Stand-in for the device controller program: UDP link and typed commands; see README.
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Controller
{
    /// <summary>
    /// Sends the device packet to 127.0.0.1:25008 every 20 ms, prints the app's packets from
    /// 127.0.0.1:25106 when they change, and applies commands typed on standard input.
    /// </summary>
    public static class Program
    {
        private const string Usage = "commands: hand x y z | move x y seconds | ratio v | sensors <sensorError> <padStatus> | "
            + "battery <sensor 0-3> <percent> | rssi <sensor 0-3> <value> | mac <hex> | quit "
            + "(sensors: 0 master, 1 upper arm, 2 forearm, 3 pad)";

        public static void Main()
        {
            DeviceController device = new DeviceController();
            UdpClient receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 25106));
            new Thread(() => Send(device)) { IsBackground = true }.Start();
            new Thread(() => Receive(device, receiver)) { IsBackground = true }.Start();
            Console.WriteLine("controller: sending to 127.0.0.1:25008, listening on 127.0.0.1:25106");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    return;
                }
                if (line.Trim().Length > 0 && !device.Apply(line))
                {
                    Console.WriteLine(Usage);
                }
            }
            // Standard input closed: keep the link running until the process is killed.
            Thread.Sleep(Timeout.Infinite);
        }

        private static void Send(DeviceController device)
        {
            using UdpClient sender = new UdpClient();
            IPEndPoint app = new IPEndPoint(IPAddress.Loopback, 25008);
            byte[] bytes = new byte[DeviceController.PacketFloats * 4];
            Stopwatch clock = Stopwatch.StartNew();
            long next = 0;
            while (true)
            {
                Buffer.BlockCopy(device.BuildPacket(), 0, bytes, 0, bytes.Length);
                try
                {
                    sender.Send(bytes, bytes.Length, app);
                }
                catch (SocketException)
                {
                    // Nobody listening yet; the next packet tries again.
                }
                next += 20;
                long wait = next - clock.ElapsedMilliseconds;
                if (wait > 0)
                {
                    Thread.Sleep((int)wait);
                }
            }
        }

        private static void Receive(DeviceController device, UdpClient receiver)
        {
            IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                byte[] datagram = receiver.Receive(ref from);
                foreach (string field in device.ReadAppPacket(datagram, datagram.Length))
                {
                    Console.WriteLine("app: " + field);
                }
            }
        }
    }
}
