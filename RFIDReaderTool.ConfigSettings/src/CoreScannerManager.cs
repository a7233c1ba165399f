/*
 * Manages one shared scanner-driver wrapper: it opens and closes a driver session, turns the XML
 * scanner list the driver returns into ScannerInfo entries, and runs firmware updates on several
 * scanners at once. Init opens the session, attaches private handlers to the wrapper's
 * plug-and-play and progress events, and registers for driver events. The handlers re-raise those
 * events to this class's subscribers, and DeInit detaches them and closes the session. Update jobs
 * come from CSV text through LoadFirmwareUpdateList. DoFirmwareUpdate runs them as one background
 * task per scanner and keeps the UI message loop running while it waits, and
 * AbortAllFirmwareUpdate stops them and sets a flag that ends that wait.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using System;
using System.Linq;

namespace RFIDReaderTool.ConfigSettings
{
    public class CoreScannerManager
    {
        #region Declarations
        /// <summary>
        /// The wrapper is static, so every instance of this class shares one driver object, its
        /// event list and its firmware update list.
        /// </summary>
        static CoreScannerWrapper coreScannerObj = new CoreScannerWrapper();
        /// <summary>
        /// Session handle that OpenScanner fills in Init; DeInit passes it back to CloseScanner.
        /// </summary>
        private int appHandle = 0;
        /// <summary>
        /// Set by AbortAllFirmwareUpdate and checked by the wait loop in DoFirmwareUpdate; reset at
        /// the start of each update run.
        /// </summary>
        private bool firmwareUpdateAborted = false;
        /// <summary>
        /// Static map from scanner ID to that scanner's update task. It is keyed by ID, so two jobs
        /// with the same scanner ID make Dictionary.Add throw.
        /// </summary>
        static Dictionary<int, Task<int>> firmwareUpdateTaskList = new Dictionary<int, Task<int>>();
        #endregion Declarations

        #region Event Handlers
        /// <summary>
        /// Raised with this manager as sender. OnPNPEvent, by contrast, passes on the wrapper's own
        /// sender.
        /// </summary>
        public event CoreScannerWrapper.ProgressEventHandler OnFirmwareUpdateProgressEvent;
        public event CoreScannerWrapper.PNPEventHandler OnPNPEvent;
        #endregion Event Handlers

        #region CoreScanner Wrapper
        /// <summary>
        /// The function initializes the CoreScannerDriver module and communicates the Connection Details that would establish all the requisite communication paths.
        /// </summary>
        /// <returns>
        /// Returns 0 for success.Returns Error number in case of failure.
        /// </returns>
        public int Init()
        {
            // OpenScanner writes the session handle through ref. Events are wired only on success;
            // otherwise its error code is returned unchanged.
            int rc = coreScannerObj.OpenScanner(ref this.appHandle);
            if (rc == (int)ScannerApiError.SUCCESS)
            {
                // Handlers are attached before RegisterAllForEvents, so events that arrive once
                // registration succeeds already have a handler to forward them.
                coreScannerObj.OnPNPEvent += new CoreScannerWrapper.PNPEventHandler(coreScannerObj_OnPNPEvent);
                coreScannerObj.OnFirmwareUpdateProgressEvent += new CoreScannerWrapper.ProgressEventHandler(coreScannerObj_OnFirmwareUpdateProgressEvent);
                // On a successful open, Init returns the registration result, not the open result.
                return coreScannerObj.RegisterAllForEvents();
            }

            return rc;
        }

        /// <summary>
        /// The function releases the API module and communication paths. 
        /// </summary>
        /// <returns>
        /// Returns 0 for success.Returns Error number in case of failure.
        /// </returns>
        public int DeInit()
        {
            // A new delegate instance still removes the handler added in Init, because delegate
            // equality compares target and method.
            coreScannerObj.OnPNPEvent -= new CoreScannerWrapper.PNPEventHandler(coreScannerObj_OnPNPEvent);
            coreScannerObj.OnFirmwareUpdateProgressEvent -= new CoreScannerWrapper.ProgressEventHandler(coreScannerObj_OnFirmwareUpdateProgressEvent);
            return coreScannerObj.CloseScanner(ref this.appHandle);
        }

        /// <summary>
        /// The function returns the list of connected scanners. This function returns a superset of devices connected to the host over all connectivity mechanisms.
        /// </summary>
        /// <param name="scannerList">List of scanners</param>
        /// <returns>
        /// Returns 0 for success.Returns Error number in case of failure.
        /// </returns>
        public int DiscoverScanners(Dictionary<int, ScannerInfo> scannerList)
        {
            // Starts as FAILURE, so an exception thrown by GetScanners itself yields that code. An
            // exception while parsing is swallowed, and rc keeps the GetScanners result, with the
            // list holding only the scanners added before the failure.
            int rc = (int)ScannerApiError.FAILURE;
            try
            {
                //Get the list of scanners
                string scannerArr = "";
                short noOfScanner = 0;
                // The caller's dictionary is emptied first, so after any error it is empty or
                // partly filled.
                scannerList.Clear();
                // The driver returns the scanner descriptions as one XML string and their number
                // separately.
                rc = coreScannerObj.GetScanners(ref scannerArr, out noOfScanner);
                if (rc == (int)ScannerApiError.SUCCESS)
                {
                    // A successful call that finds no scanners is reported as DEVICE_NOT_FOUND,
                    // and the list stays empty.
                    if (noOfScanner == 0)
                    {
                        return (int)ScannerApiError.DEVICE_NOT_FOUND;
                    }

                    //Get scanner values into scannerList
                    XDocument doc = new XDocument();
                    doc = XDocument.Parse(scannerArr);
                    // Only scanner elements directly under a root scanners element are read; any
                    // other layout yields no entries.
                    var xmlScanners = doc.Elements("scanners").Elements("scanner");

                    foreach (XElement xScanner in xmlScanners)
                    {

                        // A scanner element without a type attribute makes this throw, which ends
                        // the loop through the catch below.
                        string scannerType = xScanner.Attribute("type").Value;

                        // Scanners with an empty type or with type USBHIDKB are left out of the
                        // list.
                        if (!string.IsNullOrEmpty(scannerType) && scannerType != "USBHIDKB")
                        {
                            // The scannerID element is required and must parse as an integer. It
                            // becomes the dictionary key, so a repeated ID throws in Add.
                            int scannerId = int.Parse(xScanner.Element("scannerID").Value);
                            string modelNo = "";
                            // Each optional element (model number, serial number, DoM, GUID,
                            // firmware) becomes an empty string when absent.
                            if (xScanner.Element("modelnumber") != null)
                            {
                                modelNo = xScanner.Element("modelnumber").Value;
                            }
                            string serialNo = "";
                            if (xScanner.Element("serialnumber") != null)
                            {
                                serialNo = xScanner.Element("serialnumber").Value;
                            }
                            string dominoCode = "";
                            if (xScanner.Element("DoM") != null)
                            {
                                dominoCode = xScanner.Element("DoM").Value;
                            }
                            string guid = "";
                            if (xScanner.Element("GUID") != null)
                            {
                                guid = xScanner.Element("GUID").Value;
                            }

                            string scannerfirmware = "";
                            if (xScanner.Element("firmware") != null)
                            {
                                scannerfirmware = xScanner.Element("firmware").Value;
                            }

                            scannerList.Add(scannerId, new ScannerInfo { ScannerID = scannerId, ModelNumber = modelNo, Serial = serialNo, GUID = guid, ScannerType = scannerType, Firmware = scannerfirmware, DoM = dominoCode });
                        }

                    }
                }
            }
            catch (Exception)
            {
            }

            return rc;
        }

        /// <summary>
        /// Helper Function to handle async tasks for Firmware Updates
        /// </summary>
        private int UpdateFirmwareTask(object obj)
        {
            // Runs on a thread-pool thread. The job object is handed to the wrapper with its file,
            // scanner ID and wrapper already set, and the wrapper's return code becomes the task
            // result.
            return ((FirmwareParamInfo)obj).CoreScannerObj.UpdateFirmwareFile(ref obj);
        }

        /// <summary>
        /// Each line of the text is "file,scannerId"; for example "fw.dat,3" gives FirmwareFile
        /// "fw.dat" and ScannerId 3. Fields after the second are ignored. A line without a comma,
        /// including a blank line, throws IndexOutOfRangeException, and a non-numeric ID throws
        /// FormatException; either leaves the list with the lines read so far.
        /// </summary>
        public void LoadFirmwareUpdateList(string csvFirmwareInfo, List<FirmwareParamInfo> firmwareUpdateInfoList)
        {
            // The list is cleared first, so it ends up holding only jobs from this text.
            firmwareUpdateInfoList.Clear();
            string line = "";
            StringReader reader = new StringReader(csvFirmwareInfo);
            while ((line = reader.ReadLine()) != null)
            {
                string[] tokens = line.Split(',');
                string fwFile = tokens[0];
                int fwScannerId = int.Parse(tokens[1]);
                firmwareUpdateInfoList.Add(new FirmwareParamInfo(fwFile, fwScannerId));
            }
        }

        public void DoFirmwareUpdate(List<FirmwareParamInfo> firmwareUpdateInfoList)
        {
            // Reset here so an abort from an earlier run does not stop this one.
            firmwareUpdateAborted = false;
            // An empty job list throws before any task starts or any shared state changes.
            if (firmwareUpdateInfoList.Count <= 0)
            {
                throw new Exception("No scanner firmware update tasks found.");
            }

            // Both the task map and the wrapper's own update list are reset before new tasks
            // start.
            firmwareUpdateTaskList.Clear();
            //Clear list first
            coreScannerObj.ClearFirmwareUpdateList();
            foreach (FirmwareParamInfo fw in firmwareUpdateInfoList)
            {
                // Each job gets the shared wrapper, so its task can call the wrapper and
                // AbortAllFirmwareUpdate can reach it later.
                fw.CoreScannerObj = coreScannerObj;
                // Task.Run starts each update at once. The foreach variable is a fresh copy on
                // every pass, so each lambda captures its own job.
                firmwareUpdateTaskList.Add(fw.ScannerId, Task.Run(() => this.UpdateFirmwareTask(fw)));
            }

            //Wait until all tasks complete.
            bool isCompleted = false;
            // run loop until all firmware updates complete.
            while (isCompleted == false && firmwareUpdateAborted == false)
            {
                // using doevents to avoid blocking of GUI.
                Application.DoEvents();
                // Each pass pumps pending window messages and then sleeps 10 ms. This keeps the UI
                // responsive and lets an abort raised from a UI handler during DoEvents end the
                // loop at the next check.
                Thread.Sleep(10);
                // A fresh array is built from the task map on every pass.
                Task[] tasks = firmwareUpdateTaskList.Values.ToList().ToArray();
                // WaitAll with a 10 ms timeout returns false while any task is still running. If a
                // task faulted, WaitAll throws AggregateException out of this method once all
                // tasks have finished.
                isCompleted = Task.WaitAll(tasks, 10);
            }

            // if not aborted go through and collect results.
            if (firmwareUpdateAborted == false)
            {
                for (int iFw = 0; iFw < firmwareUpdateInfoList.Count; iFw++)
                {
                    //Check the results
                    int tempFwScannerId = firmwareUpdateInfoList[iFw].ScannerId;
                    // The job's scanner ID is looked up in the task map. If found, the job gets
                    // that task's return code and the inner loop breaks. Otherwise the job is
                    // marked FW_SCANNER_NOT_FOUND and the method returns, leaving the remaining
                    // jobs at -1.
                    foreach (KeyValuePair<int, Task<int>> taskItem in firmwareUpdateTaskList)
                    {
                        if (firmwareUpdateTaskList.ContainsKey(tempFwScannerId))
                        {
                            // Result does not block here, because the wait loop ends only after
                            // every task has completed.
                            firmwareUpdateInfoList[iFw].StatusResult = firmwareUpdateTaskList[tempFwScannerId].Result;
                            break;
                        }
                        else {
                            firmwareUpdateInfoList[iFw].StatusResult = (int)ScannerApiError.FW_SCANNER_NOT_FOUND;
                            return;
                        }

                    }
                }
            }
            else {
                // After an abort, every job is marked WARN_FIRMWARE_CANCELLED whether or not its
                // task had finished; the tasks are not awaited.
                foreach (FirmwareParamInfo fw in firmwareUpdateInfoList)
                {
                    fw.StatusResult = (int)ScannerApiError.WARN_FIRMWARE_CANCELLED;
                }
            }
        }

        /// <summary>
        /// Forwards driver plug-and-play events with the original sender, and does nothing when
        /// there are no subscribers.
        /// </summary>
        void coreScannerObj_OnPNPEvent(object sender, PNPEventArgs e)
        {
            if (this.OnPNPEvent != null)
            {
                this.OnPNPEvent(sender, e);
            }
        }
        /// <summary>
        /// Asks each job's wrapper to abort that scanner's update, then sets the flag that ends
        /// DoFirmwareUpdate's wait loop. CoreScannerObj is assigned only in DoFirmwareUpdate, so
        /// for a job that never went through it this call throws NullReferenceException.
        /// </summary>
        public void AbortAllFirmwareUpdate(List<FirmwareParamInfo> firmwareUpdateInfoList)
        {
            foreach (FirmwareParamInfo fw in firmwareUpdateInfoList)
            {
                fw.CoreScannerObj.AbortFirmwareUpdate(fw.ScannerId);
            }

            firmwareUpdateAborted = true;
        }

        /// <summary>
        /// Re-raises progress with this manager as sender, so subscribers see the manager rather
        /// than the wrapper.
        /// </summary>
        void coreScannerObj_OnFirmwareUpdateProgressEvent(object sender, ProgressInfoEventArgs prg)
        {
            if (this.OnFirmwareUpdateProgressEvent != null)
            {
                this.OnFirmwareUpdateProgressEvent(this, prg);
            }
        }
        #endregion CoreScanner Wrapper
    }
}
