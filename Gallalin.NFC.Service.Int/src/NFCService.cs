/*
 * Service host: OnStart creates the worker, OnStop stops it, and Main hands the process to the
 * service controller.
 */
using System.ServiceProcess;

namespace Gallalin.NFC.Service.Int
{
    /// <summary>
    /// Service host of the worker (Debian: mono-service Gallalin.NFC.Service.Int.exe).
    /// </summary>
    public class NFCService : ServiceBase
    {
        private DFNFCworkerC m_Worker;

        public NFCService()
        {
            ServiceName = "GallalinNFC";
        }

        protected override void OnStart(string[] args)
        {
            // Constructing the worker is all OnStart does; OnStop later calls Stop on this same
            // instance.
            m_Worker = new DFNFCworkerC();
        }

        protected override void OnStop()
        {
            m_Worker.Stop();
        }

        static void Main()
        {
            ServiceBase.Run(new NFCService());
        }
    }
}
