/*
 * Runs a command-line client that reads a control XML file and a data XML file, sends both texts
 * to the form web service's processForm operation on the test or live system, and writes the
 * returned text to a response file. Main checks the arguments, calls ReadFileContent for each
 * input, picks the client from the optional sixth argument and then writes the result, while
 * ProcessException logs an exception together with each of its inner exceptions. Every outcome
 * ends the process through Environment.Exit with its own code: 0 success, 1 wrong argument count,
 * 2 missing input file, 3 read failure, 4 service call failure, 5 write failure.
 */
using log4net;
using log4net.Config;
using System;
using System.Text;
using System.IO;

namespace BrineRel
{
    /// <summary>
    /// 1.  call console prg: <br/>
    ///     ZALRAVIOESConsoleDemo user password controlxml.file dataxml.file /
    ///       response.file <optional: live or test>
    /// </summary>
    class WebserviceClientConsoleDemo
    {
        /// <summary>
        /// instance du logger Log4Net pour les logs
        /// </summary>
        static ILog _logger;

        /// <summary>
        /// Main never returns normally, because every branch ends in Environment.Exit, so the exit
        /// code is the only result a calling script sees.
        /// </summary>
        static void Main(string[] args)
        {
            // Init logger configuration
            XmlConfigurator.Configure();

            // Instantiate logger
            _logger = LogManager.GetLogger(typeof(WebserviceClientConsoleDemo));

            // Five arguments target the test system and a sixth names the system explicitly; four
            // or seven arguments, for example, fall to the usage branch and exit with code 1.
            if (args.Length >= 5 && args.Length < 7)        // either 5 or 6 params allowed
            {
                string userName = args[0];
                string userPwd = args[1];
                string ctrlXmlFile = args[2];
                string dataXmlFile = args[3];
                string responseXmlFile = args[4];
                // Left empty when no system is named, which the dispatch below treats the same as
                // test.
                string systemName = string.Empty;
                if (args.Length == 6)
                {
                    systemName = args[5];      // value is live or test
                }
                
                StringBuilder ctrlXmlString = new StringBuilder();
                StringBuilder dataXmlString = new StringBuilder();
                StringBuilder responseXmlString = new StringBuilder();
                FileInfo ctrlXmlFileInfo = new FileInfo(ctrlXmlFile);
                FileInfo dataXmlFileInfo = new FileInfo(dataXmlFile);
                FileInfo responseXmlFileInfo = new FileInfo(responseXmlFile);
                
                // Only the two input files must exist; the response file is created or replaced
                // later.
                if (ctrlXmlFileInfo.Exists && dataXmlFileInfo.Exists)
                {
                    _logger.Debug("controxml.file and dataxml.file exist");
                    // read the xml control file
                    try
                    {
                        // ReadFileContent handles its own read errors by logging and exiting with
                        // code 3, so a failed read never reaches the catch below.
                        ReadFileContent(ref ctrlXmlString, ctrlXmlFileInfo);
                         // read the xml data file
                        ReadFileContent(ref dataXmlString, dataXmlFileInfo);
                        // The comparison is ordinal and case-sensitive, so "Live" or "TEST"
                        // matches neither branch.
                        if (string.IsNullOrEmpty(systemName) || systemName.Equals("test"))
                        {
                            using (ZALRAVIOTestsystem.FormWebServiceClient myWebSrv = new ZALRAVIOTestsystem.FormWebServiceClient())
                            {
                                // Credentials are set before the first call opens the channel; the
                                // using block disposes the client after that single call.
                                myWebSrv.ClientCredentials.UserName.UserName = userName;
                                myWebSrv.ClientCredentials.UserName.Password = userPwd;

                                // call the web service
                                responseXmlString.Append(myWebSrv.processForm(ctrlXmlString.ToString(), dataXmlString.ToString()));
                                _logger.Debug("(test) web service method: processform called");
                            }
                        }
                        else if(systemName.Equals("live"))
                        {
                            using (ZALRAVIOLivesystem.FormWebServiceClient myWebSrv = new ZALRAVIOLivesystem.FormWebServiceClient())
                            {
                                myWebSrv.ClientCredentials.UserName.UserName = userName;
                                myWebSrv.ClientCredentials.UserName.Password = userPwd;

                                // call the web service
                                responseXmlString.Append(myWebSrv.processForm(ctrlXmlString.ToString(), dataXmlString.ToString()));
                                _logger.Debug("(live) web service method: processform called");
                            }
                        }
                        else
                        {
                            // An unknown system name is thrown inside the try, so it is logged
                            // with the credential message and ends with exit code 4, not 1.
                            throw new ArgumentOutOfRangeException("args");
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Web service call failed - please check the user credentials. If the error persists please call the technical support team.");
                        ProcessException(ex);
                        // exit the console app - return code 4 -> web service call failed
                        Environment.Exit(4);
                    }
                                        
                    // write result to file
                    try
                    {
                        // This step runs only after the service call has returned; any earlier
                        // response file is deleted before the new one is written.
                        if (responseXmlFileInfo.Exists)
                        {
                            responseXmlFileInfo.Delete();
                            _logger.Debug("Existing file deleted: " + responseXmlFile);
                        }
                        using (FileStream myStream = new FileStream(responseXmlFile, FileMode.Create, FileAccess.Write))
                        {

                            // The response is written as UTF-16 little-endian text, and
                            // StreamWriter puts that encoding's byte order mark at the start of
                            // the new file.
                            using (StreamWriter writer = new StreamWriter(myStream, Encoding.Unicode))
                            {
                                writer.Write(responseXmlString.ToString());
                                // now write the buffer
                                writer.Flush();
                            }
                        }
                        _logger.Debug("result written to file: " + responseXmlFile);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Unnable to write result to file: " + responseXmlFile);
                        ProcessException(ex);
                        // exit the console app - return code 5 -> writing of result file failed
                        Environment.Exit(5);
                    }
                    _logger.Info("web service call was successful");
                    // Code 0 is reached only after both the service call and the file write have
                    // succeeded.
                    Environment.Exit(0); // return code 0 -> success
                }
                else
                {
                    _logger.Error("controlxml and/or dataxml file(s) missing");
                    // exit...
                    Environment.Exit(2); // return code !0 -> error
                }
            }
            else
            {
                _logger.Error("Wrong number of parameters: ");
                if (args.Length > 0)
                {
                    _logger.Error(args.Length + " parameter(s) given");
                }
                else
                {
                    _logger.Error("Parameter list empty!");
                }
                _logger.Info("Call:");
                _logger.Info("ZALRAVIOESConsoleDemo <username> <password> <controlxml.file> <dataxml.file> <response.file> <optional: live or test>");
                Environment.Exit(1); // return code 1 -> like exception: illegal use of method
            }
        }

        /// <summary>
        /// Appends the file's text to the builder line by line, dropping the line breaks, so the
        /// lines are joined with no separator; for example the lines "&lt;a&gt;" and "&lt;/a&gt;"
        /// become "&lt;a&gt;&lt;/a&gt;". Any I/O failure is logged and ends the process with code 3
        /// instead of being returned to the caller.
        /// </summary>
        private static void ReadFileContent(ref StringBuilder inoutStringBuilder, FileInfo inXmlFile)
        {
            try
            {
                using (FileStream xmlFileStream = inXmlFile.OpenRead())
                {
                    using (StreamReader xmlFileReader = new StreamReader(xmlFileStream))
                    {
                        //  important to read the file from beginning
                        xmlFileReader.BaseStream.Seek(0, SeekOrigin.Begin);
                        // Peek returns -1 at end of stream, which ends the loop, so an empty file
                        // appends nothing.
                        while (xmlFileReader.Peek() > -1)
                        {
                            //  important to remove CR LF form the flow
                            inoutStringBuilder.Append(xmlFileReader.ReadLine());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("reading of xml file: " + inXmlFile.Name + " failed");
                ProcessException(ex);
                // exit the console app - return code 3 -> reading of xml file failed
                Environment.Exit(3);
            }
        }

        /// <summary>
        /// write all sub exceptions to the logger
        /// </summary>
        /// <param name="inException"></param>
        private static void ProcessException(Exception inException)
        {
            // Logs the exception itself first and then recurses into its inner exception, so a
            // chain of three nested exceptions writes three error entries, outermost first.
            _logger.Error("Exception: ", inException);
            if (inException.InnerException != null)
            {
                ProcessException(inException.InnerException);
            }
        }
    }
}
