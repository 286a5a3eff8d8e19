// Stand-in for the cDoc reflection tool that hGen runs as: cDoc.exe "<assembly>" /Out:"<xml>".
// It writes the assembly's cDoc XML (see Reflector.cs); exit code 0 on success.
using System;

namespace hGenStubs
{
    public static class cDoc
    {
        public static int Main(string[] args)
        {
            string asmPath = null, outPath = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("/Out:", StringComparison.OrdinalIgnoreCase))
                {
                    outPath = arg.Substring(5);
                }
                else
                {
                    asmPath = arg;
                }
            }
            if (asmPath == null || outPath == null)
            {
                Console.Error.WriteLine("Usage: cDoc.exe <assembly> /Out:<xml file>");
                return 2;
            }
            try
            {
                Reflector.Describe(asmPath).Save(outPath);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("cDoc: could not reflect over " + asmPath + ": " + ex.Message);
                return 1;
            }
            return 0;
        }
    }
}
