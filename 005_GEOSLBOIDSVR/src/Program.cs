/*
 * Console entry point that reads a listen URL and a database path from the command line, builds an
 * LbStandardOidListener from them and calls RunIt. Any third argument turns on full exception
 * output. If construction or RunIt throws, the program prints the error, the usage text and a key
 * prompt.
 */
using System;
using GeosLbOidLib;

namespace GEOS_LB_OIDSVR
    {
    class Program
        {

        GeosLbOidLib.LbStandardOidListener mServer;
        String mServiceUrl;
        String mLocation;
        Boolean mDebug;

        static void Main(string[] args)
            {
            Program p = new Program();
            p.program(args);
            }

        void cr()
            {
            Console.WriteLine("GEOS Pro Standardoid Server. (copyright Northwind Labs 2016-2018)");
            }

        void Usage()
            {
            cr();
            Console.WriteLine("Usage:");
            Console.WriteLine("");
            Console.WriteLine("  GEOS_Pro_OIDServer <Url to Listen> <Path to Database Files>");
            Console.WriteLine("");
            Console.WriteLine("Url examples:");
            Console.WriteLine("http://localhost:61777/my_own_oids (local use only) or");
            Console.WriteLine("http://*:7654/my_oid_service (needs admin rights)");

            }

        void program(string[] args)
            {
            // With fewer than two arguments it prints usage and returns without creating a
            // listener.
            if (args.Length < 2) { Usage(); return; }

            cr();
            mServiceUrl = args[0];
            mLocation = args[1];
            mDebug = false;
            // The third argument's value is never read, so any value, even an empty string, sets
            // debug mode.
            if (args.Length > 2) { mDebug = true; }

            try
                {
                mServer = new GeosLbOidLib.LbStandardOidListener(mServiceUrl, mLocation);
                mServer.RunIt();
                }
            catch (Exception e)
                {
                Console.WriteLine("");
                if (mDebug)
                    {
                    // ToString adds the exception type and stack trace, where the non-debug branch
                    // shows only the source and message.
                    Console.WriteLine(e.ToString());
                    }
                else
                    {
                    Console.WriteLine(e.Source + ": ");
                    Console.WriteLine(e.Message);
                    }
                Console.WriteLine("");
                Usage();
                Console.WriteLine("");
                Console.WriteLine("Waiting for a key ...");
                // Waiting for a key keeps the console open so the error can be read before the
                // process ends.
                Console.ReadKey();
                }
            }
        }
    }
