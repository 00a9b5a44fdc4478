/*
 * Sends queued UDP datagrams from a background loop. The queue, wake-up event and running flag are
 * all static, so every instance shares one queue and one running state. Enqueue adds a SendData
 * only while running and signals the event. Run waits on that event, then dequeues and sends one
 * item at a time. Stop and Shutdown clear the flag, drop pending items, raise PrepareShutDown and
 * set the event so the waiting loop can exit.
 */
namespace TaskQueue.Network.Udp {
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    using TaskQueue.Threads;

    public class QueuedSender : Threads.IRunnable
    {
        private static object queueLocker = new object();
        private static Queue<ISend> sendQueue = new Queue<ISend>();
        private static AutoResetEvent wakeUp = new AutoResetEvent(false);

        /// <summary>
        /// The public constructor starts the loop immediately through ThreadRunner.
        /// </summary>
        public QueuedSender() : this(true) { }

        /// <summary>
        /// Passing false creates an instance without starting a loop; Shutdown uses this.
        /// </summary>
        private QueuedSender(bool run) { if (run) RunAsync(); }

        public void RunAsync()
        {
            TaskQueue.Threads.ThreadRunner.RunAsync(this);
        }

        #region Singleton
        /// <summary>
        /// Creates a throwaway instance, which starts no loop, only to reach the shared static state
        /// and stop the loop.
        /// </summary>
        public static void Shutdown()
        {
            System.Console.WriteLine("Shutdown QueuedSender");
            QueuedSender q = new QueuedSender(false);
            q.Stop();
        }

        //シャットダウン準備が始まることを通知するイベント
        public static event EventHandler PrepareShutDown;
        /// <summary>
        /// Handler exceptions are swallowed, and the sender argument is null because the event is
        /// static.
        /// </summary>
        private static void FirePrepareShutDown()
        {
            try
            {
                if (PrepareShutDown != null)
                {
                    PrepareShutDown(null, new EventArgs());
                }
            }
            catch { }
        }

        #endregion
        #region Enqueue
        /// <summary>
        /// Returns null and queues nothing when the loop is not running. Otherwise it returns a
        /// copy of the queued struct. WakeUp takes queueLocker again on the same thread, which the
        /// reentrant lock allows.
        /// </summary>
        public SendData? Enqueue(Socket socket, byte[] buffer, int offset, int count, SocketFlags flag, EndPoint endPoint)
        {
            SendData? result = null;

            lock (queueLocker)
            {
                if (this.IsRunning)
                {
                    SendData request = new SendData(socket, buffer, offset, count, flag, endPoint);

                    sendQueue.Enqueue(request);
                    result = request;
                }

                QueuedSender.WakeUp();
            }
            return result;
        }
        /// <summary>
        /// Returns null when stopped or when the queue is empty. An empty queue also resets the
        /// event, so the next Wait blocks.
        /// </summary>
        private ISend Dequeue()
        {
            ISend result = null;
            lock (queueLocker)
            {
                if (this.IsRunning)
                {
                    int cnt = sendQueue.Count;
                    if (cnt > 0)
                    {
                        result = sendQueue.Dequeue();
                    }
                    if (cnt == 0) { wakeUp.Reset(); }
                }
            }

            return result;
        }
        /// <summary>
        /// Sets the event only when items are waiting.
        /// </summary>
        public static void WakeUp()
        {
            bool bResult = false;
            lock (queueLocker)
            {
                bResult = (sendQueue.Count != 0);
                if (bResult) { wakeUp.Set(); }
            }
        }

        /// <summary>
        /// Counts the queue under the lock but waits outside it, so Enqueue can take the lock and
        /// set the event. When items are already pending, the loop yields instead of blocking.
        /// </summary>
        private void Wait()
        {
            bool bResult = false;
            lock (queueLocker)
            {
                bResult = (sendQueue.Count == 0);
            }
            if (bResult) { wakeUp.WaitOne(); }
            else { TaskQueue.Threads.ThreadHandler.Yield(); }
        }

        private static object runningLocker = new object();
        private static bool running = false;

        public bool IsRunning
        {
            get
            {
                bool result = false;
                lock (runningLocker)
                {
                    result = running;
                }
                return result;
            }
            set
            {
                lock (runningLocker)
                {
                    running = value;
                }
            }
        }

        /// <summary>
        /// Only a call made while running has any effect. PrepareShutDown handlers run while
        /// queueLocker is held, and the event is set after the lock is released, so a loop blocked
        /// in Wait wakes, finds IsRunning false and ends.
        /// </summary>
        public void Stop()
        {
            if (!IsRunning) { return; }
            this.IsRunning = false;
            lock (queueLocker)
            {
                sendQueue.Clear();
                FirePrepareShutDown();
                TaskQueue.Threads.ThreadHandler.Yield(100);
            }
            wakeUp.Set();
        }
        #endregion

        #region Event

        //スレッドが開始されていることを通知するイベント
        public static event EventHandler QueuedSenderStarted;
        private void FireQueuedSenderStarted()
        {
            if (QueuedSenderStarted == null) { return; }

            try
            {
                QueuedSenderStarted(this, new EventArgs());
            }
            catch { }
        }

        #endregion

        #region Implementation of Runnable
        /// <summary>
        /// Static, so dequeue-and-send pairs are serialized across all instances.
        /// </summary>
        private static object sendLocker = new object();
        public void Run()
        {

            // A Run call made while the flag is already set returns at once without entering the
            // loop.
            if (IsRunning) { return; }
            this.IsRunning = true;

            try
            {
                FireQueuedSenderStarted();

                while (this.IsRunning)
                {
                    this.Wait();
                    lock (sendLocker)
                    {
                        ISend data = this.Dequeue();
                        // The result of Send is discarded, so a datagram that fails to send is
                        // dropped.
                        if (data != null) { data.Send(); }
                    }
                }
            }
            finally
            {
                System.Console.WriteLine("QueuedSender Deamon stopped");
            }
        }

        #endregion

    }
    public interface ISend { bool Send(); }
    public struct SendData : ISend {
        private Socket Socket;
        public byte[] Buffer;
        public int Offset;
        public int Count;
        public SocketFlags Flag;
        public EndPoint EndPoint;
        public SendData(Socket socket, byte[] buffer, int offset, int count, SocketFlags flag, EndPoint endPoint)
        {
            this.Socket = socket;
            this.Buffer = buffer;
            this.Offset = offset;
            this.Count = count;
            this.Flag = flag;
            this.EndPoint = endPoint;
        }

        #region ISend メンバ

        /// <summary>
        /// Writes "*" to the console for each attempt and returns false on any exception from
        /// SendTo.
        /// </summary>
        public bool Send()
        {
            bool result = false;
            try
            {
                System.Console.Write("*");
                this.Socket.SendTo(this.Buffer, this.Offset, this.Count, this.Flag, this.EndPoint);
                result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        #endregion
    }
}
