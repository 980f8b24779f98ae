using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Concurrent;

namespace App.Commands
{
    class WorkerConnection
    {
        public const double DefaultTimeout = 30.0;

        System.Diagnostics.Process process;
        System.IO.Pipes.AnonymousPipeServerStream inputPipe;
        System.IO.Pipes.AnonymousPipeServerStream outputPipe;
        System.Net.Sockets.TcpClient tcpClient;
        System.Net.Sockets.NetworkStream networkStream;
        System.Threading.AutoResetEvent signalEvent;
        string name;
        double timeout;
        System.Collections.Concurrent.BlockingCollection<CommandMessage> receiveQueue;
        System.Collections.Concurrent.BlockingCollection<CommandMessage> sendQueue;
        CommandMessage currentMessage;
        System.Threading.Thread worker;
        object sendLock;
        System.Nullable<DateTime> lastActivity;
        object receiveLock;
        object stateLock;

        bool isClientConnected;

        int retryCount;
        System.Nullable<DateTime> lastRetryTime;
        System.Nullable<DateTime> lastClientRead;
       
        public WorkerConnection(Process process, AnonymousPipeServerStream inputPipe, AnonymousPipeServerStream outputPipe)
        {
            Process = process;
            InputPipe = inputPipe;
            OutputPipe = outputPipe;

            Timeout = DefaultTimeout;
            Name = "";
            ReceiveQueue = new BlockingCollection<CommandMessage>();

            // thread syncronization
            SendLock = new object();
            ReceiveLock = new object();
            StateLock = new object();

            SignalEvent = new AutoResetEvent(false);
        }

        public Process Process
        {
            get { return process; }
            private set { process = value; }
        }
        public AnonymousPipeServerStream InputPipe
        {
            get { return inputPipe; }
            private set { inputPipe = value; }
        }
        public AnonymousPipeServerStream OutputPipe
        {
            get { return outputPipe; }
            private set { outputPipe = value; }
        }
        public TcpClient TcpClient
        {
            get { return tcpClient; }
            set { tcpClient = value; }
        }
        public NetworkStream NetworkStream
        {
            get { return networkStream; }
            set { networkStream = value; }
        }
        public AutoResetEvent SignalEvent
        {
            get { return signalEvent; }
            set { signalEvent = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public double Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }
        public BlockingCollection<CommandMessage> ReceiveQueue
        {
            get { return receiveQueue; }
            private set { receiveQueue = value; }
        }
        public BlockingCollection<CommandMessage> SendQueue
        {
            get { return sendQueue; }
            set { sendQueue = value; }
        }
        public CommandMessage CurrentMessage
        {
            get { return currentMessage; }
            set { currentMessage = value; }
        }
        public Thread Worker
        {
            get { return worker; }
            set { worker = value; }
        }
        public object SendLock
        {
            get { return sendLock; }
            private set { sendLock = value; }
        }
        public System.Nullable<DateTime> LastActivity
        {
            get { return lastActivity; }
            set { lastActivity = value; }
        }
        public object ReceiveLock
        {
            get { return receiveLock; }
            private set { receiveLock = value; }
        }
        public object StateLock
        {
            get { return stateLock; }
            private set { stateLock = value; }
        }
        public bool IsClientConnected
        {
            get { return isClientConnected; }
            set { isClientConnected = value; }
        }
        public int RetryCount
        {
            get { return retryCount; }
            set { retryCount = value; }
        }
        public System.Nullable<DateTime> LastRetryTime
        {
            get { return lastRetryTime; }
            set { lastRetryTime = value; }
        }
        // the time of the last packet read from the client (checked by the connection watchdog)
        public System.Nullable<DateTime> LastClientRead
        {
            get { return lastClientRead; }
            set { lastClientRead = value; }
        }
    }
}
