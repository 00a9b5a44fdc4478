/*
 * Exposes the Icones bitmaps, which sit in an internal class, as public static Image properties.
 * Each bitmap is fetched from the resources once, when the static fields initialize, and every
 * later property read returns that same Image object.
 */
namespace TaskQueue.Monitor.Controls
{
    using System.Drawing;

    /// <summary>
    /// Classe proxy d'accès aux icones
    /// </summary>
    public class IconesProxy
    {
        /// <summary>
        /// Each field calls its Icones getter once, so all callers share these Image objects;
        /// disposing one breaks it for every later user.
        /// </summary>
        private static Image taskqueue = Icones.Taskqueue;
        private static Image ko = Icones.Ko;
        private static Image ok = Icones.Ok;
        private static Image run = Icones.Run;
        private static Image wait = Icones.Wait;
        private static Image stop = Icones.Stop;
        private static Image ico16_Stop = Icones.Ico16_Stop;
        private static Image ico16_Play = Icones.Ico16_Play;
        private static Image ico16_Pause = Icones.Ico16_Pause;
        /// <summary>
        /// The lower-case resource names miniclose and minirestore are read here but published as
        /// MiniClose and MiniRestore.
        /// </summary>
        private static Image miniClose = Icones.miniclose;
        private static Image miniRestore = Icones.minirestore;

        public static Image Taskqueue
        {
            get { return taskqueue; }
        }

        public static Image Ko
        {
            get { return ko; }
        }

        public static Image Ok
        {
            get { return ok; }
        }

        public static Image Run
        {
            get { return run; }
        }

        public static Image Wait
        {
            get { return wait; }
        }
        public static Image Stop
        {
            get { return stop; }
        }

        public static Image Ico16_Stop
        {
            get { return ico16_Stop; }
        }

        public static Image Ico16_Play
        {
            get { return ico16_Play; }
        }

        public static Image Ico16_Pause
        {
            get { return ico16_Pause; }
        }

        public static Image MiniClose
        {
            get { return miniClose; }
        }

        public static Image MiniRestore
        {
            get { return miniRestore; }
        }
    }
}
