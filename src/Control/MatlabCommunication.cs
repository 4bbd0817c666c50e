using UnityEngine;
using System.Net.Sockets;
using System.Threading;
using System.IO.MemoryMappedFiles;
using System;
using Control;

namespace Control
{
    /// <summary>
    /// Runs two background threads. One receives 54-float packets on local port 25008, and the
    /// other sends the DataToMatlab packet to local port 25106. DataFromMatlab and DataToMatlab
    /// must sit on the same GameObject, because they are found with GetComponent.
    /// </summary>
    public class MatlabCommunication : MonoBehaviour
    {
        /* This is a base class that communicates with the Matlab code to receive and send data over UDP.
        * It is imperative that the Matlab code is currectlt set up for all the class functions to operate properly.
        */
        const int PortReceive = 25008;  // Port used to receive messages from Matlab
        const int NumReceiveFloats = 54;  // Number of floats that we expect to reviece from Matlab
        private bool _isReceivingThreadRunning = false;
        private Thread _UDPThreadReceive;
        private Socket _receivingSocket;

        DataFromMatlab _dataFromMatlab;

        const int PortSend = 25106;  // Port used to send messages to Matlab
        private bool _isSendingThreadRunning = false;
        private Thread _UDPThreadSend;
        private UdpClient _sendingSocket;

        DataToMatlab _dataToMatlab;


        void Awake()
        {
            _dataFromMatlab = GetComponent<DataFromMatlab>();
            _dataToMatlab = GetComponent<DataToMatlab>();
        }

        void Start()
        {
            //create separate threads to receive and send data
            try
            {
                _UDPThreadReceive = new Thread(StartReceive);
                // Background threads do not keep the process alive when the application exits.
                _UDPThreadReceive.IsBackground = true;

                // The flag is set before the thread starts, or its loop could see false and end at once.
                _isReceivingThreadRunning = true;
                _UDPThreadReceive.Start();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            try
            {
                _UDPThreadSend = new Thread(StartSend);
                _UDPThreadSend.IsBackground = true;
                _isSendingThreadRunning = true;
                _UDPThreadSend.Start();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

        }

        void StartReceive()
        {
            /* Function that handles receiving thread */

            // Allocating buffer for incoming bytes from Matlab program: one float per expected value
            byte[] data = new byte[4 * NumReceiveFloats];

            // Creating local endpoint on Unity, which represents the IP address and port
            // of this machine which to receive the data. The IPAddress is an object that
            // contains the address of the endpoint.
            var localEP = new System.Net.IPEndPoint(System.Net.IPAddress.Parse("127.0.0.1"), PortReceive);

            // This is the socket instance used to be able to receive data from Matlab
            _receivingSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            // Checking if the receiving socket is operating properly
            try
            {
                // Allow the local address to be reused by the receiving socket
                _receivingSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

                // Bind (attach) the local endpoint to the receiving socket
                _receivingSocket.Bind(localEP);

                // Create remote endpoint, which represents the IP address and port
                // of the remote machines running the Matlab code. This program
                // receives any received data irrespective of where it was being sent from
                System.Net.EndPoint remoteEP = new System.Net.IPEndPoint(System.Net.IPAddress.Parse("127.0.0.1"), 0);

                // Instance to the socket that will be receiving output from the Matlab code
                try
                {
                    // Blocks until the first datagram arrives, then stays in the receive loop
                    // until the running flag is cleared.
                    ReadData(ref data, ref remoteEP);
                }
                catch (ThreadAbortException)
                {

                }
                catch (Exception e)
                {
                    // A socket closed by OnApplicationQuit ends the pending call; that is not logged.
                    if (_isReceivingThreadRunning) Debug.LogError(e);
                }
            }
            catch (ThreadAbortException)
            {

            }
            catch (SocketException e)
            {
                Debug.LogError(e.Message);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        void ReadData(ref byte[] data, ref System.Net.EndPoint remote)
        {
            // This first datagram goes into the 216-byte buffer and is not stored.
            _receivingSocket.ReceiveFrom(data, ref remote);

            // As long as the receiving thread is still running
            while (_isReceivingThreadRunning)
            {
                System.Threading.Thread.Sleep(10);
                // A fresh zeroed buffer is used each pass. A datagram shorter than 216 bytes
                // leaves its missing floats at 0 rather than at the previous packet's values.
                // Datagrams up to 1024 bytes fit, and only the first 54 floats are decoded.
                data = new byte[1024];
                try
                {
                    if (_receivingSocket != null)
                    {
                        _receivingSocket.ReceiveFrom(data, ref remote);
                    }
                    float[] results = new float[NumReceiveFloats];


                    for (int i = 0; i < results.Length; i++)
                    {
                        // Decodes float i from byte offset i * 4 in machine byte order, matching
                        // the sender's BitConverter encoding.
                        results[i] = BitConverter.ToSingle(data, i * 4);
                    }

                    // StoreData runs on this thread, not the Unity main thread.
                    _dataFromMatlab.StoreData(results);
                }
                catch (ThreadAbortException)
                {
                    Debug.Log("Receiving thread was aborted.");
                }
                catch (Exception e)
                {
                    // A socket closed by OnApplicationQuit ends the pending call; that is not logged.
                    if (_isReceivingThreadRunning) Debug.LogError(e);
                }
            }
            if (_receivingSocket != null)
            {
                _receivingSocket.Close();
            }
        }
        void StartSend()
        {
            // create a udp client
            _sendingSocket = new UdpClient();
            // address to send
            var serverEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse("127.0.0.1"), PortSend);

            while (_isSendingThreadRunning)
            {
                // The 20 ms pause plus send time gives at most about 50 packets per second.
                System.Threading.Thread.Sleep(20);

                byte[] sdData = _dataToMatlab.GetByteDataArray();
                //send the data
                try
                {
                    if (_sendingSocket != null)
                    {
                        _sendingSocket.Send(sdData, sdData.Length, serverEndPoint);
                    }
                }
                catch (ThreadAbortException)
                {
                    Debug.Log("Sending thread was aborted.");
                }
                catch (Exception e)
                {
                    // A socket closed by OnApplicationQuit ends the pending call; that is not logged.
                    if (_isSendingThreadRunning) Debug.LogError(e);
                }

            }
            if (_sendingSocket != null)
            {
                _sendingSocket.Close();
            }
        }

        /// <summary>
        /// Only clears the flags. Each loop exits after its current sleep or blocking receive
        /// returns.
        /// </summary>
        private void CloseConnection()
        {
            _isSendingThreadRunning = false;
            _isReceivingThreadRunning = false;
        }

        /// <summary>
        /// Flags are cleared first so woken loops stop. Closing the receiving socket also ends
        /// a pending ReceiveFrom with an exception.
        /// </summary>
        void OnApplicationQuit()
        {
            _isReceivingThreadRunning = false;

            if (_receivingSocket != null)
            {
                _receivingSocket.Close();
            }

            _isSendingThreadRunning = false;
            if (_sendingSocket != null)
            {
                _sendingSocket.Close();
            }

        }
    }
}
