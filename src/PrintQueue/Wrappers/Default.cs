/*
 * Entry point that only checks its arguments, expecting a property file name, and throws if none
 * are given.
 */
using System;
using FiscalPrint.Wrappers;
using FiscalPrint.Printers;

using FiscalPrint.Config;

using KafkaQueue.Implementations;

namespace PrintQueue.Wrappers
{
    public class Default
    {
        public static void Main(string[] args)
        {
            if (null == args) {
                throw new Exception ("Arguments Not Found");
            }
            // An empty array throws here; with arguments present, Main returns without further
            // work.
            if (args == null || args.Length == 0)
            {
                throw new Exception("Arguments Must Be: [property file name]");
            }
        }     
    }
}
