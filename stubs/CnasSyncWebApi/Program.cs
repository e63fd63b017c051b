// Starts the stand-in CNAS web API (see CnasSyncServer) until Enter is pressed or the process ends.
using CnasSynchrousModel;
using System;
using System.Threading;

namespace CnasSyncWebApi
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 6)
            {
                Console.Error.WriteLine("usage: CnasSyncWebApi.exe <prefix, e.g. http://127.0.0.1:8765/> <db host> <db port> <database> <user> <password>");
                return 2;
            }
            using (new CnasSyncServer(args[0], new DataBaseInfo { DBHost = args[1], DBPort = args[2], DBName = args[3], DBUser = args[4], DBPwd = args[5] }))
            {
                Console.WriteLine("CnasSyncWebApi listening on " + args[0]);
                if (Console.In.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
