/*
 * Runs a map-driven translation from the command line, taking a map file path first and optional
 * name=value pairs after it. Main hands the arguments to Run, which prints a banner and checks
 * that a path was given. It then collects the named parameters, loads the map, applies the command
 * line to the map's properties, and runs the job's input pass followed by its output pass.
 * Warnings gathered by the job are printed, and the stoponwarnings parameter turns them into a
 * failure. The result is 0 on success and -1 on a missing path, warnings treated as errors, or any
 * exception.
 */
using System;
using System.Collections.Generic;
using axTrans.Map;
using axTrans.Core;
using axTrans.Exceptions;

namespace xtranrun
{
    public class axTranslatorRun
    {
        /// <summary>
        /// Wraps a single map path in a one-element array so it goes through the same path as a
        /// command line, with no named parameters.
        /// </summary>
        public int Run(string strFileName)
        {
            string[] args = new string[1];
            args[0] = strFileName;

            return Run(args);
        }

        protected int Run(string[] args)
        {
            // Display copyright message
            Console.Out.WriteLine("");
            Console.Out.WriteLine(" Copyright (C) 1998-2018 Raldebex Inc.");
            Console.Out.WriteLine("");

            // check to see if there's proper number of parameters
            if (args.Length == 0)
            {
                Console.Out.WriteLine("Parameter is missing. Map file should be the first parameter");
                Console.Out.WriteLine("");
                Console.Out.WriteLine("mapfilename.xmp [optional_named_parameter1=value1] [optional_named_parameter2=value2][...]");
                Console.Out.WriteLine("");
                Console.Out.WriteLine("Example:");
                Console.Out.WriteLine("xtranrun.exe C:\\test\\mymap.xmp License=GFFDGFVERE");
                Console.Out.WriteLine("License key can be found in Map Editor Options screen");
                Console.Out.WriteLine("");

                return -1;
            }

            Console.Out.WriteLine("Extreme Translator processing...");

            string file = args[0];

            axInputParams inputParams = new axInputParams();
            inputParams.RuntimeMode = axRuntimeMode.Production;

            // Starts at 1 because index 0 holds the map path.
            for (int i = 1; i < args.Length; i++)
            {
                string strParam = args[i];

                // skip the Job ID parameter
                if (strParam.ToUpper().StartsWith("ID:")) continue;
              
                // Splits at the first '=', so "License=A=B" gives name "License" and value "A=B";
                // arguments with no '=' or a leading '=' are dropped without notice.
                int index = strParam.IndexOf('=');
  
                if (index > 0)
                {
                    string strLeft = strParam.Substring(0, index);
                    string strRight = strParam.Substring(index + 1);

                    inputParams.Add(strLeft, strRight);
                }
            }

            axMap map = null;
            try
            {
                map = axMapFile.Load(file, true);

                axCommandLineParser cmdLineParser = new axCommandLineParser();

                // Gets the full args array, including the map path and any ID: argument, not the
                // filtered parameters.
                cmdLineParser.SetMapProperties(map, args);

                axTranslatorJob job = new axTranslatorJob();
                // RunOutput consumes the table produced here, so the input pass must run first
                // with the same map and parameters.
                axIDFTable table = job.RunInput(inputParams, map);
                job.RunOutput(inputParams, map, table);

                if (job.ExceptionCount == 0) Console.Out.WriteLine("Completed without warnings.");
                else
                {
                    for (int i = 0; i < job.ExceptionCount; i++)
                    {
                        axExpList list = job.GetExceptionList(i);
                        Console.Out.WriteLine(list.ToString());
                    }
  
                    // Checked only when warnings exist, so a clean run ignores this flag.
                    if ( inputParams.IsParam("stoponwarnings"))
                    {
                        Console.Out.WriteLine("Error because of warnings.");  
                        return -1;        
                    }
                }

                Console.Out.WriteLine("Completed");
            }
            catch (Exception ex)
            {
                // Failures from loading, property setup or either pass all end here with -1.
                Console.Out.WriteLine("Error. " + ex.Message);
                Console.Out.WriteLine("Stack Trace: " + ex.StackTrace);

                return -1;
            }

            return 0;
        }


		[STAThread]
        private static int Main(string[] args)
        {
            axTranslatorRun runProc = new axTranslatorRun();
            int nExitCode = runProc.Run(args);

            // Sets the process exit code as well as returning it.
            System.Environment.ExitCode = nExitCode;

            return nExitCode;
        }
    }
}
