using System;

namespace Ixvotor.Core.Common.Example
{
    /// <summary>
    /// Converts a value with its unit into a target unit: Example "1500 mV" V prints "1.500000000 V".
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                string target = args[1];
                double value = IxvotorUnit.Convert(args[0], target);
                Console.WriteLine(Printf.Exec(IxvotorUnit.GetPrintFormat(target), value) + " " + target);
                return 0;
            }
            catch (ArgumentException ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
