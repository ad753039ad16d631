/*
 * A console entry point that checks its two arguments and moves logging into a log folder taken
 * from the second argument. It then hands the '|'-separated fields of that argument to SrvProps or
 * ClientProps, depending on whether the first argument is "srv" or "client". SrvProps stores its
 * fields as values under HKLM\Software\Sentinel through RegistryProperties. Any exception ends the
 * run: it is printed, logged and followed by a 20-second wait, and the finally block prints a
 * closing line on both paths.
 */
using System;
using System.Windows.Forms;
using Sentinel;
using dk.welvelio.Property;
using System.IO;
using System.Threading;
using Microsoft.Win32;

using dk.welvelio.Log;
using dk.dalvilix.Util;


namespace SetProperties
{
    class PropertyWriter
    {

        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                

                // Logging goes to a fixed file until the log folder named in the second argument
                // is known and created.
                Logs.setLog(new FileLog(@"c:\SetProperties.log"));
                Logs.doTryLog(String.Format("Starting SetProperties with {0} arguments", args.Length), LogSeverity.Important);
                foreach(string element in args)
                {
                    // Only the text before the first '|' is logged, so the second argument shows
                    // only its log folder, not the later fields such as the database user and
                    // password.
                    Logs.doTryLog("Arg: " + element.Split('|')[0], LogSeverity.Important);
                }


                // Example of a valid call: "srv" "C:\logs|123|dbhost|user|pw|C:\db", with the mode
                // first and all fields joined by '|' in one argument.
                if (args.Length != 2)
                    throw new Exception(String.Format("SetProperties skal kaldes med 2 argumenter, ikke {0}", args.Length));


                if (args[0] != "client" && args[0] != "srv")
                    throw new Exception("Første argument "+args[0]+" til SetProperties er ikke korrekt");

                string[] arguments = null;
                char[] splitter = { '|' };
                // Field 0 is the log folder; the whole array, field 0 included, goes to the
                // property writer, which reads the fields by position.
                arguments = args[1].Split(splitter);

                string logpath = arguments[0];
                if (!Directory.Exists(logpath))
                {
                    FileUtil.CreateFolder(logpath);
                }

                // From here on, log lines go to SetProperties.Log inside the folder given in field
                // 0.
                Logs.setLog(new FileLog(logpath+@"\SetProperties.Log"));

                if (args[0] == "srv")
                {
                    new SrvProps().SetProperties(arguments);
                }
                else
                {
                    new ClientProps().SetProperties(arguments);
                }


                
                return;

            }
            catch (Exception e)
            {
                // On any failure the error is printed and logged, and the console stays open for
                // 20 seconds before the method returns.
                Console.Write(e.ToString());
                Logs.doTryLog(e.Message, LogSeverity.Error);
                Thread.Sleep(20000);
                return;

            }
            finally
            {
                // Runs on both the success path and the error path.
                Console.WriteLine();
                Console.WriteLine("Afslutter SetProperties");

            }
        }
    }

    public class SrvProps
    {

        public SrvProps()
        {
  
        }

        /// <summary>
        /// props[0] is the log folder and is skipped. Fields 1 to 5 are required, so an array with
        /// fewer than 6 entries throws IndexOutOfRangeException, which Main catches and logs.
        /// Fields 3 and 4 are written encrypted, because the third argument of Add is true.
        /// </summary>
        public void SetProperties(String[] props)
        {

            // Because the key path contains "software\", RegistryProperties also writes each value
            // to the matching WOW6432Node path.
            IProperties regProp = new RegistryProperties(Registry.LocalMachine, @"Software\Sentinel");

            regProp.Add(Constants.ydernumrePropName, props[1]);
            regProp.Add(Constants.databaseServerNamePropName, props[2]);
            regProp.Add(Constants.databaseUserPropName, props[3], true);
            regProp.Add(Constants.databasePasswordPropName, props[4], true);
            regProp.Add(Constants.databaseFilepathPropName, props[5]);

            // Field 6 is optional; with seven fields, the local server port is stored as well.
            if (props.Length > 6)
            {
                // er der evt. en LocalServer adresse???
                regProp.Add(Constants.localServerPortPropName, props[6]);

            }
           


            // For RegistryProperties this does nothing, because each Add has already written its
            // value to the registry.
            regProp.Flush();


        }

    }
}
