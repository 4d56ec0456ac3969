/*
 * Runs the update process. The constructor parses the language and current version from the
 * command line. Update probes the server for Build+1 and returns without showing anything if it is
 * absent; otherwise it collects every consecutive build that exists, with its size, and shows the
 * form. Confirming starts a BackgroundWorker that runs AUClient.exe once per found update,
 * estimates progress from the growing AutoUpdateFiles folder, and deletes files listed in a .dif
 * file. The list of sizes is filled on the UI thread before the worker starts, and the worker
 * reaches the form only through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace RentaZo.UpdateRunner
{
    internal class UpdateRunner
    {
        /// <summary>
        /// One entry per available update: version is the text of the UpdateVersion element, and
        /// size is the sum of every Size attribute in its UpdateConfig.xml. The sizes weight the
        /// global progress bar.
        /// </summary>
        private class UpdateSize
        {
            public string version;
            public long size;
        }


        private enum UpdateResult
        {
            Successfull,
            Cancelled,
            Failed
        };

        /// <summary>
        /// Both delegates wrap calls that the worker passes to Control.Invoke so they run on the UI
        /// thread.
        /// </summary>
        public delegate void LogDelegate(string log);
        public delegate void SetProgressDelegate(int i);
        
        private AutoUpdateForm updateForm;
        private System.ComponentModel.BackgroundWorker updateWorker;
        /// <summary>
        /// The full probe URL is pathBeginning + "1.4.8" + pathEnding. The version is appended
        /// directly, so a configured UpdatePath needs its own trailing slash, as the default has.
        /// </summary>
        private static string pathBeginning = System.Configuration.ConfigurationManager.AppSettings["UpdatePath"] ?? "http://updates.example/autoupdate/";
        private static string pathEnding = "/UpdateConfig.xml";
        /// <summary>
        /// Filled in ascending version order by GetAvailableUpdates; RunUpdates installs in this
        /// order and uses the index to know which update is last.
        /// </summary>
        private List<UpdateSize> sizes = new List<UpdateSize>();

        private RentaZoVersion origMqVersion;


        /// <summary>
        /// args[0] is the language and args[1] is "Major.Minor.Build". For example, "2.10.7" splits
        /// at the first dot to give 2, leaves "10.7", splits again to give 10, and parses the rest
        /// as 7. Fewer than two arguments or fewer than two dots throws here.
        /// </summary>
        public UpdateRunner(string[] args)
        {
            UpdateResourceManager.Lang = args[0];


            string mqVerstr = args[1];
            int indx = mqVerstr.IndexOf('.');
            int mqMajorVer, mqMinorVer, mqBuildVer;
            string substr = mqVerstr.Substring(0, indx);
            mqMajorVer = Int32.Parse(substr);
            mqVerstr = mqVerstr.Remove(0, indx + 1);
            indx = mqVerstr.IndexOf('.');
            substr = mqVerstr.Substring(0, indx);
            mqMinorVer = Int32.Parse(substr);
            mqVerstr = mqVerstr.Remove(0, indx + 1);
            mqBuildVer = Int32.Parse(mqVerstr);

            origMqVersion = new RentaZoVersion(mqMajorVer,mqMinorVer,mqBuildVer);

        }

        public void Update()
		{
            // Probing before the form is created means no window appears when the next build is
            // absent.
            if (!CheckForUpdates())
            {
                return;
            }
           
            updateForm = new AutoUpdateForm();
            updateForm.UpdateConfirmed += new AutoUpdateForm.UpdateResultHandler(UpdateConfirmed);
            updateForm.UpdateDenied += new AutoUpdateForm.UpdateResultHandler(UpdateDenied);
            // The extra newline plus LogMessage's own newline leaves a blank line after this
            // message.
            updateForm.LogMessage(UpdateResourceManager.GetString("AutomaticUpdate.SearchingForUpdates") + "\n");
            // The handlers and the form already exist, so found updates can be logged into it
            // before Application.Run shows it and blocks until it closes.
            GetAvailableUpdates();
            Application.Run(updateForm);            
		}

        /// <summary>
        /// Swaps the close button's handler from UpdateDenied to UpdateCanceled, so during
        /// installation the button cancels the worker instead of closing the form. Removing by a
        /// new delegate instance works because delegate equality compares target and method. The
        /// worker receives the form as its argument. Because it is started from the UI thread,
        /// RunWorkerCompleted (UpdateFinished) runs back on that thread.
        /// </summary>
        private void UpdateConfirmed()
        {
            updateForm.UpdateDenied -= new AutoUpdateForm.UpdateResultHandler(UpdateDenied);
            updateForm.UpdateDenied += new AutoUpdateForm.UpdateResultHandler(UpdateCanceled);
            updateForm.ChangeStatusToUpdate();
            updateWorker = new System.ComponentModel.BackgroundWorker();
            updateWorker.WorkerSupportsCancellation = true;
            updateWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(RunUpdates);
            updateWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(UpdateFinished);

            // Creates an empty dummy.exe in the current directory that exists while the worker
            // runs; UpdateFinished deletes it.
            System.IO.File.Create("dummy.exe").Close();
            updateWorker.RunWorkerAsync(updateForm);
        }

        /// <summary>
        /// Runs on the worker thread and leaves its outcome in args.Result. Each update runs
        /// AUClient.exe with "CheckBackground" and polls until it exits. It then replaces
        /// AUClient.exe if a new copy was left in Temp, deletes the files listed by the first .dif
        /// file, and checks that the installed version changed. Invoke blocks the worker until the
        /// UI thread handles each call.
        /// </summary>
        private void RunUpdates(Object o, System.ComponentModel.DoWorkEventArgs args)
        {
            AutoUpdateForm f = args.Argument as AutoUpdateForm;
            f.Invoke(new LogDelegate(f.LogMessage), "");
            f.Invoke(new SetProgressDelegate(SetGlobalProgress), 0);
            f.Invoke(new LogDelegate(f.LogMessage), UpdateResourceManager.GetString("AutomaticUpdate.InstallingUpdates") + "\n");
            // For example, updates of 300 and 700 bytes give allUpdatesSize 1000, and
            // allSizeCurrent becomes 300 after the first finishes.
            long allUpdatesSize = 0;
            long allSizeCurrent = 0;

            foreach (UpdateSize us in sizes)
            {
                allUpdatesSize += us.size;
            }

            for (int i = 0; i < sizes.Count; i++)
            {
                // Cancellation is checked here between updates and inside the polling loop; a
                // cancel request is not seen anywhere else.
                if (updateWorker.CancellationPending)
                {

                    args.Result=UpdateResult.Cancelled;
                    return;
                }
                long oneUpdateSize = sizes[i].size;
                long thisSoFar = 0;
                f.Invoke(new SetProgressDelegate(SetCurrentProgress), 0);

                f.Invoke(new LogDelegate(f.LogMessage), String.Format(UpdateResourceManager.GetString("AutomaticUpdate.UpdateToVersion"), sizes[i].version));

                // The version before this update, kept to detect whether AUClient actually changed
                // ClientUpdateStatus.xml.
                string currentVerNum = getActualVersionNumFromXml();


                System.IO.FileInfo fi = new System.IO.FileInfo("AUClient.exe");
                if (!fi.Exists)
                {
                    args.Result=UpdateResult.Failed;
                    return;
                }
                System.Diagnostics.ProcessStartInfo processInfo =new System.Diagnostics.ProcessStartInfo("AUClient.exe","CheckBackground");
                System.Diagnostics.Process proc;
                proc = new System.Diagnostics.Process();
                proc.StartInfo = processInfo;

                proc.Start();

                // Every 100 ms, the recursive size of AutoUpdateFiles is measured, and thisSoFar
                // keeps only the largest value seen, so the bars never move backward when files
                // are removed. Example: the second update has a size of 700, and 350 bytes are
                // present, so current shows 50. Global is (300+350)/1000, which gives 65.
                while (!proc.HasExited)
                {
                    System.Threading.Thread.Sleep(100);
                    System.IO.DirectoryInfo di = new System.IO.DirectoryInfo("AutoUpdateFiles");
                    long downloadedSize = Size(di);
                    if (downloadedSize >= thisSoFar)
                    {
                        thisSoFar = downloadedSize;
                    }

                    double ratio;
                    int percent;
                    ratio = (double)thisSoFar / oneUpdateSize;
                    percent = (int)(ratio * 100);

                    f.Invoke(new SetProgressDelegate(SetCurrentProgress), percent);
                    ratio = (double)(allSizeCurrent + thisSoFar) / allUpdatesSize;
                    percent = (int)(ratio * 100);
                    f.Invoke(new SetProgressDelegate(SetGlobalProgress), percent);

                    if (updateWorker.CancellationPending)
                    {
                        // The external process is killed so cancellation does not wait for
                        // AUClient to finish.
                        proc.Kill();
                        proc.Dispose();
                        args.Result=UpdateResult.Cancelled;
                        return;
                    }
                }
                proc.Dispose();

                // The full declared size is credited once the process exits, whatever was
                // measured.
                allSizeCurrent += oneUpdateSize;
                // If AUClient left a new copy of itself in Temp, it replaces the running one. The
                // delete is retried up to 50 times, 100 ms apart, while the exited process may
                // still hold the file. On the 50th failure the exception leaves DoWork and
                // UpdateFinished reports Failed.
                System.IO.FileInfo fi2 = new System.IO.FileInfo("Temp\\AUClient.exe");
                if (fi2.Exists)
                {
                    for (int tries = 1; ; tries++)
                    {
                        try
                        {
                            new System.IO.FileInfo("AUClient.exe").Delete();
                            break;
                        }
                        catch (Exception e)
                        {
                            if (tries == 50)
                            {
                                throw;
                            }
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    
                    fi2.MoveTo("AUClient.exe");
                }
                System.IO.DirectoryInfo Tmp = new System.IO.DirectoryInfo("Temp");

                if (Tmp.Exists)
                {
                    // DirectoryInfo.Delete without recursion removes only an empty directory; if
                    // Temp still holds files, it throws, and the run ends as Failed.
                    Tmp.Delete();
                }
                System.Xml.XmlTextReader xmlreader = null;
                try
                {
                    // Only the first .dif file is used. When none exists, the empty array makes
                    // [0] throw IndexOutOfRangeException, which the catch below absorbs, so the
                    // deletion step is skipped.
                    fi = new System.IO.DirectoryInfo(Environment.CurrentDirectory).GetFiles("*.dif")[0];

                    xmlreader = new System.Xml.XmlTextReader(new System.IO.StreamReader(fi.Name));
                    xmlreader.XmlResolver = null;


                    // The reader skips to the first node named files, then reads group elements
                    // until the closing files tag. Each group's type attribute picks a base
                    // folder. Its children give name and path, read until the node named filedir
                    // ends the group.
                    while (xmlreader.Name != "files")
                    {
                        xmlreader.Read();
                    }
                    xmlreader.Read();
                    while (xmlreader.Name != "files")
                    {
                        xmlreader.MoveToAttribute("type");
                        string pathForFile = getSpecialPath(xmlreader.Value);
                        string path = "";
                        if (pathForFile != "")
                        {
                            path += System.IO.Path.DirectorySeparatorChar;
                        }

                        xmlreader.Read();
                        while (xmlreader.Name != "filedir")
                        {
                            xmlreader.MoveToAttribute("name");
                            string filename = xmlreader.Value;
                            xmlreader.MoveToAttribute("path");
                            string pathfromxml = xmlreader.Value;
                            // The path is built as base + path attribute + separator (only when a
                            // base exists) + name. With an empty base, it is relative to the
                            // current directory; with a Program Files base, path "\App" and name
                            // "a.dll" give "<ProgramFiles>\App\a.dll".
                            System.IO.FileInfo deletefile = new System.IO.FileInfo(pathForFile + pathfromxml + path + filename);
                            // A file is deleted only when its resolved full path lies under the
                            // base folder; entries that climb out with ".." are skipped.
                            if (deletefile.Exists && IsInsideFolder(pathForFile, deletefile.FullName))
                            {
                                deletefile.Delete();
                            }

                            xmlreader.Read();
                        }

                        xmlreader.Read();

                    }

                    xmlreader.Close();

                    // Removing the processed .dif lets the next iteration pick up the next one.
                    fi.Delete();
                }
                catch (IndexOutOfRangeException ex)
                {
                }
                finally
                {
                    if (xmlreader != null)
                    {
                        xmlreader.Close();
                    }
                }

               
                string newverstr = getActualVersionNumFromXml();
                // An unchanged version stops the run as Failed unless this was the last update.
                // For example, with three updates, no change at i=0 fails, while no change at i=2
                // still ends as Successfull.
                if (currentVerNum == newverstr)
                {
                    if (i != (sizes.Count - 1))
                    {
                        args.Result=UpdateResult.Failed;
                        return;
                    }
                }


            }
            // Forces both bars full, since the size-based estimates can end below 100.
            f.Invoke(new SetProgressDelegate(SetCurrentProgress), 100);
            f.Invoke(new SetProgressDelegate(SetGlobalProgress), 100);
            args.Result=UpdateResult.Successfull;
        }

        /// <summary>
        /// Sums file lengths recursively. Files and subdirectories are each wrapped in their own
        /// catch, so a missing or unreadable directory contributes 0; before AUClient creates
        /// AutoUpdateFiles, this returns 0.
        /// </summary>
        public static long Size(System.IO.DirectoryInfo dirInfo)
        {
            long size = 0;
            try
            {
                foreach (System.IO.FileInfo file in dirInfo.GetFiles())
                {
                    size += file.Length;
                }
            }
            catch
            {
            }

            try
            {
                foreach (System.IO.DirectoryInfo dirInf in dirInfo.GetDirectories())
                {
                    size += Size(dirInf);
                }
            }
            catch
            {
            }
            return size;
        }


        /// <summary>
        /// Runs on the UI thread after the worker ends. args.Error is checked first because reading
        /// Result when DoWork threw raises an exception, and any thrown exception counts as Failed.
        /// </summary>
        private void UpdateFinished(Object o, System.ComponentModel.RunWorkerCompletedEventArgs args)
        {
			System.IO.File.Delete("dummy.exe");
            updateForm.LogMessage("");
            UpdateResult res = args.Error != null ? UpdateResult.Failed : (UpdateResult)args.Result;
            switch (res)
            {
                case UpdateResult.Cancelled:
                    updateForm.LogError(UpdateResourceManager.GetString("AutomaticUpdate.UpdateCanceled"));
                    break;
                case UpdateResult.Failed:
                    updateForm.LogError(UpdateResourceManager.GetString("AutomaticUpdate.Error"));
                    break;
                case UpdateResult.Successfull:
                    updateForm.LogMessage(UpdateResourceManager.GetString("AutomaticUpdate.UpdateInstalled"));
                    break;
            }
            // Shows the version from ClientUpdateStatus.xml and falls back to the command-line
            // version when the file or its element is missing.
            string currentVerstr = getActualVersionNumFromXml();
            if (currentVerstr == "")
            {
                currentVerstr = origMqVersion.ToString();
            }
            updateForm.LogMessage("");
            updateForm.LogMessage(String.Format(UpdateResourceManager.GetString("AutomaticUpdate.CurrentVersion"), currentVerstr));
           
            switch (res)
            {
                case UpdateResult.Cancelled:
                    if (updateForm.CloseOnFinish)
                    {
                        updateForm.Close();
                    }
                    else
                    {
                        updateForm.ChangeStatusToClose();
                    }
                    break;
                case UpdateResult.Failed:
                    // Failed never closes the form automatically, even with CloseOnFinish set, so
                    // the error stays visible.
                    updateForm.ChangeStatusToClose();
                    break;
                case UpdateResult.Successfull:
                    if (updateForm.CloseOnFinish)
                    {
                        updateForm.Close();
                    }
                    else
                    {
                        updateForm.ChangeStatusToClose();
                    }
                    break;
            }
            // Restores the pre-install wiring so the button closes the form again.
            updateForm.UpdateDenied += new AutoUpdateForm.UpdateResultHandler(UpdateDenied);
            updateForm.UpdateDenied -= new AutoUpdateForm.UpdateResultHandler(UpdateCanceled);
        }

        private void SetGlobalProgress(int val)
        {
            updateForm.GlobalProgress = val;
        }

        private void SetCurrentProgress(int val)
        {
            updateForm.CurrentProgress = val;
        }

        /// <summary>
        /// Probes Build+1 repeatedly from the original version. For example, 1.4.7 tries 1.4.8,
        /// then 1.4.9, and stops at the first missing build. When a probe fails, mqVersion is null
        /// and GetUpdateSize turns the resulting exception into null, which ends the loop. An
        /// UpdateConfig with neither element also ends it.
        /// </summary>
        private void GetAvailableUpdates()
        {
            RentaZoVersion mqVersion = new RentaZoVersion(origMqVersion.Major, origMqVersion.Minor, origMqVersion.Build); 
            while (true)
            {

                RentaZoVersion mqtempVersion = new RentaZoVersion(mqVersion.Major, mqVersion.Minor, mqVersion.Build + 1); //verziószám aktuális+1
                mqVersion = null;
                if (CheckPathForUpdate(pathBeginning + mqtempVersion.ToString() + pathEnding))
                {
                    mqVersion = mqtempVersion;
                }

                UpdateSize us = GetUpdateSize(mqVersion);



                if (us == null)
                {
                    break;
                }

                updateForm.LogMessage(String.Format(UpdateResourceManager.GetString("AutomaticUpdate.UpdateFound"), us.version, us.size));
                sizes.Add(us);
            }
        }

        /// <summary>
        /// Reads the whole UpdateConfig.xml. The UpdateVersion element's text becomes version, and
        /// every other element with a Size attribute adds to size; for example, Size="300" and
        /// Size="400" give 700. Any exception, whether network, XML, number format or a null
        /// version, returns null. XmlResolver is set to null so no external DTD or entity is
        /// fetched.
        /// </summary>
        private UpdateSize GetUpdateSize(RentaZoVersion version)
        {
            UpdateSize us = null;
            System.Net.WebClient client = new System.Net.WebClient();
            System.IO.Stream updateStream = null;
            try
            {
                updateStream = client.OpenRead(pathBeginning + version.ToString() + pathEnding);
                System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(updateStream);
                reader.XmlResolver = null;

                while (!reader.EOF)
                {
                    reader.Read();

                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (reader.Name == "UpdateVersion")
                        {
                            if (us == null)
                            {
                                us = new UpdateSize();
                            }
                            us.version = reader.ReadString();
                        }
                        else if (reader.MoveToAttribute("Size"))
                        {
                            if (us == null)
                            {
                                us = new UpdateSize();
                            }
                            us.size = us.size + Int64.Parse(reader.Value);
                        }
                    }
                }
                reader.Close();
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (updateStream != null)
                {
                    updateStream.Close();
                }
                client.Dispose();
            }
            return us;
        }

        private void UpdateDenied()
        {
            // Closing the form makes Application.Run in Update return, which ends Main.
            updateForm.Close();
        }

        private void UpdateCanceled()
        {
            // Only requests cancellation, and only while the worker runs; RunUpdates notices it at
            // its checkpoints and ends as Cancelled.
            if (updateWorker.IsBusy)
            {
                updateWorker.CancelAsync();
            }
        }

        private bool CheckForUpdates()
        {
            // Only the next build is probed, so 1.4.7 checks 1.4.8; a new Minor or Major version
            // alone is never found.
            RentaZoVersion mqtemp= new RentaZoVersion(origMqVersion.Major, origMqVersion.Minor, origMqVersion.Build + 1); //verziószám aktuális+1

            return CheckPathForUpdate(pathBeginning + mqtemp.ToString() + pathEnding);
        }

        /// <summary>
        /// A URL counts as available when OpenRead succeeds. A WebException, such as a missing file
        /// or no connection, gives false.
        /// </summary>
        private bool CheckPathForUpdate(string path)
        {
            try
            {
                System.Net.WebClient client = new System.Net.WebClient();
                System.IO.Stream str = client.OpenRead(path);
                str.Close();
                client.Dispose();
                return true;
            }
            catch (System.Net.WebException ex)
            {
            }
            return false;
        }


        /// <summary>
        /// Reads ClientUpdateLog.txt and returns the first whitespace-delimited token after "Remote
        /// version :". For example, "Remote version :  1.4.8" gives "1.4.8". IndexOf's -1 plus 16
        /// is 15, which signals the marker is absent and returns null. A missing file returns "".
        /// Appending "\r\n" to each line ensures a whitespace ends the token scan.
        /// </summary>
        private string getActualVersionNumFromLog()
        {
            System.IO.FileInfo fi = new System.IO.FileInfo("ClientUpdateLog.txt");
            string ver = "";
            if (fi.Exists)
            {
                System.IO.StreamReader sr = new System.IO.StreamReader("ClientUpdateLog.txt");
                string alltext = "";
                while (!sr.EndOfStream)
                {
                    alltext = alltext + sr.ReadLine() + "\r\n";
                }
                sr.Close();
                int indx;
                indx = alltext.IndexOf("Remote version :") + 16;
                if (indx == 15)
                {
                    return null;
                }
                while (Char.IsWhiteSpace(alltext[indx]))
                {
                    indx++;
                }
                while (!Char.IsWhiteSpace(alltext[indx]))
                {
                    ver += alltext[indx++];
                }
            }
            return ver;
        }

        /// <summary>
        /// Returns the text directly inside the first ApplicationVersion node of
        /// ClientUpdateStatus.xml. It returns "" when the file is missing, the node is absent or
        /// empty, or the XML is malformed (XmlException is absorbed).
        /// </summary>
        private string getActualVersionNumFromXml()
        {
            System.IO.FileInfo fi = new System.IO.FileInfo("ClientUpdateStatus.xml");
            string ver = "";
            System.Xml.XmlTextReader xmlReader=null;
            if (fi.Exists)
            {
                xmlReader = new System.Xml.XmlTextReader(new System.IO.StreamReader("ClientUpdateStatus.xml"));
                xmlReader.XmlResolver = null;
                try
                {
                    while ((xmlReader.Name != "ApplicationVersion") && !xmlReader.EOF)
                    {
                        xmlReader.Read();
                    }
                    xmlReader.Read();
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                    {
                        ver = xmlReader.Value;
                    }
                }
                catch (System.Xml.XmlException)
                {
                }
            }
            // The catch also absorbs the Close call on a null reader when the file does not exist.
            try
            {
                xmlReader.Close();
            }
            catch (Exception ex)
            { }
            return ver;
        }

        /// <summary>
        /// Blocking form of one RunUpdates iteration: it runs AUClient and waits for it to exit,
        /// swaps in the new AUClient.exe, removes Temp and applies the .dif deletions. It does no
        /// progress reporting, no cancellation and no version comparison.
        /// </summary>
        private void runOneUpdate(string oldversion)
        {
            //Frissító exe indítása
            System.Diagnostics.ProcessStartInfo processinfo;
            System.Diagnostics.Process proc;
            processinfo = new System.Diagnostics.ProcessStartInfo("AUClient.exe", "CheckBackground");
            proc = new System.Diagnostics.Process();
            proc.StartInfo = processinfo;

            proc.Start();
            proc.WaitForExit();
            proc.Dispose();

            System.IO.FileInfo fi = new System.IO.FileInfo("Temp\\AUClient.exe");
            if (fi.Exists)
            {
                // Same retry rule as in RunUpdates: 50 attempts, 100 ms apart, then the exception
                // propagates.
                for (int tries = 1; ; tries++)
                {
                    try
                    {
                        new System.IO.FileInfo("AUClient.exe").Delete();
                        break;
                    }
                    catch (Exception e)
                    {
                        if (tries == 50)
                        {
                            throw;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                }

                fi.MoveTo("AUClient.exe");
            }
            System.IO.DirectoryInfo Tmp = new System.IO.DirectoryInfo("Temp");

            if (Tmp.Exists)
            {
                Tmp.Delete();
            }


            string newverstr = getActualVersionNumFromXml();


            //régi fájlok törlése
            System.Xml.XmlTextReader xmlreader = null;
            try
            {
                // No .dif file makes [0] throw IndexOutOfRangeException, which is caught below, so
                // nothing is deleted.
                fi = new System.IO.DirectoryInfo(Environment.CurrentDirectory).GetFiles("*.dif")[0];

                xmlreader = new System.Xml.XmlTextReader(new System.IO.StreamReader(fi.Name));
                xmlreader.XmlResolver = null;


                while (xmlreader.Name != "files")
                {
                    xmlreader.Read();
                }
                xmlreader.Read();
                while (xmlreader.Name != "files")
                {
                    xmlreader.MoveToAttribute("type");
                    string pathForFile = getSpecialPath(xmlreader.Value);
                    string path = "";
                    if (pathForFile != "")
                    {
                        path += System.IO.Path.DirectorySeparatorChar;
                    }

                    xmlreader.Read();
                    while (xmlreader.Name != "filedir")
                    {
                        xmlreader.MoveToAttribute("name");
                        string filename = xmlreader.Value;
                        xmlreader.MoveToAttribute("path");
                        string pathfromxml = xmlreader.Value;
                        System.IO.FileInfo deletefile = new System.IO.FileInfo(pathForFile + pathfromxml + path + filename);
                        if (deletefile.Exists && IsInsideFolder(pathForFile, deletefile.FullName))
                        {
                            deletefile.Delete();
                        }

                        xmlreader.Read();
                    }

                    xmlreader.Read();

                }

                xmlreader.Close();
                fi.Delete();
            }
            catch (IndexOutOfRangeException ex)
            {
            }
            finally
            {
                if (xmlreader != null)
                {
                    xmlreader.Close();
                }
            }

        }

        /// <summary>
        /// The root is baseFolder, or the current directory when it is "", normalized to a full
        /// path ending in a separator. The trailing separator keeps "C:\App\" from matching
        /// "C:\AppData\x". With the root "C:\App\", "..\x.dll" resolves to "C:\x.dll" and returns
        /// false. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string fullPath)
        {
            string root = baseFolder == "" ? Environment.CurrentDirectory : baseFolder;
            root = System.IO.Path.GetFullPath(root + System.IO.Path.DirectorySeparatorChar);
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                root += System.IO.Path.DirectorySeparatorChar;
            }
            return System.IO.Path.GetFullPath(fullPath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Maps a .dif type attribute to a base folder. ApplicationDir returns "", meaning paths
        /// stay relative to the current directory. An unknown type throws a plain Exception that
        /// the IndexOutOfRangeException catch does not absorb, so the run ends as Failed.
        /// </summary>
        private string getSpecialPath(string type)
        {
            switch (type)
            {
                case ("ApplicationDir"):
                    {
                        return "";
                        break;
                    }
                case ("CommonAppDataDir"):
                    {
                        return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        break;
                    }
                case ("CommonDesktopDir"):
                    {
                        string actualDesktopDirName =new System.IO.DirectoryInfo (Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)).Name;
                        // Replaces the last folder name of CommonApplicationData, wherever that
                        // name occurs in the path, with the name of the user's desktop folder. For
                        // example, "X\Data" with a desktop folder named "Desktop" gives
                        // "X\Desktop".
                        return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).Replace(new System.IO.DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)).Name, actualDesktopDirName);
                        break;
                    }
                case ("CommonProgramFilesDir"):
                    {
                        return Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                        break;
                    }
                case ("CurrentDrive"):
                    {
                        // The first two characters of the current directory, such as "C:".
                        return Environment.CurrentDirectory.Substring(0, 2);
                        break;
                    }
                case ("Desktop"):
                    {
                        return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                        break;
                    }
                case ("ProgramFilesDir"):
                    {
                        return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                        break;
                    }
                case ("StartMenu"):
                    {
                        return Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
                        break;
                    }
                case ("System"):
                    {
                        return Environment.GetFolderPath(Environment.SpecialFolder.System);
                        break;
                    }
                case ("WinDir"):
                    {
                        return Environment.GetEnvironmentVariable("SystemRoot");
                        break;
                    }
                default:
                    throw new Exception("Invalid SpecialDirType");
            }
        }
    }

}
