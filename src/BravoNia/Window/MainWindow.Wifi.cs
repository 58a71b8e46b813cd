using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows;

namespace BravoNia.Window
{
    /// <summary>
    /// The Wi-Fi link of one supply: its module connects to this computer on TCP port 8080 (the
    /// device port that CheckRunningProcess looks at), and SendPortData writes to the sockets
    /// taken in here.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Wi-Fi chosen: waits for Wi-Fi modules on port 8080. When another program holds the
        /// port, the information window says so and its OK leads to CheckRunningProcess.
        /// </summary>
        private void OnWifiSelectChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (wifiListener == null)
                {
                    wifiListener = new TcpListener(IPAddress.Any, 8080);
                    wifiListener.Start();
                    Thread acceptThread = new Thread(AcceptWifiClients);
                    acceptThread.IsBackground = true;
                    acceptThread.Start();
                }
            }
            catch (SocketException)
            {
                wifiListener = null;
                isProcessCheckPending = true;
                ShowInformation("PromptTitle", "IsOpenProcessHint");
            }
        }

        private void AcceptWifiClients()
        {
            try
            {
                while (true)
                {
                    Socket client = wifiListener.AcceptSocket();
                    this.Dispatcher.BeginInvoke(new Action(() => clientSockets.Add(client)));
                    Thread receiveThread = new Thread(() => ReceiveWifiData(client));
                    receiveThread.IsBackground = true;
                    receiveThread.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hands what a module sends on to the same path as the serial port's bytes, until the
        /// module goes away.
        /// </summary>
        private void ReceiveWifiData(Socket client)
        {
            byte[] buffer = new byte[1024];
            try
            {
                int count;
                while ((count = client.Receive(buffer)) > 0)
                {
                    byte[] data = new byte[count];
                    Array.Copy(buffer, data, count);
                    DispatchReceived(data);
                }
            }
            catch (Exception)
            {
            }
            client.Close();
            this.Dispatcher.BeginInvoke(new Action(() => clientSockets.Remove(client)));
        }

        /// <summary>
        /// Connects over Wi-Fi like OnUsbConnectClick over USB; the 15-byte identification reply
        /// finishes it (HandleResponse). A second click disconnects.
        /// </summary>
        private void OnWifiConnectClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!isWifiConnected)
                {
                    USBSelect.IsEnabled = false;
                    WifiSelect.IsEnabled = true;
                    useWifi = true;
                    slaveAddress = int.Parse(WifiSlaveAddress.Text);
                    responseTimer.Interval = TimeSpan.FromSeconds(1);
                    // The five identification registers from 0x0000 (15-byte reply).
                    SendPortData(BuildCommand("0300000005"), true, false);
                }
                else
                {
                    CloseConnection();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the window that sets up the supply's Wi-Fi module.
        /// </summary>
        private void OnWifiNetworkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                wifiNetworkWindow.Owner = this;
                wifiNetworkWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wifiNetworkWindow.ShowDialog();
            }
            catch (Exception)
            {
            }
        }
    }
}
