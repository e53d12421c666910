/*
 * Runs an export as a BackgroundWorker job: each path in inputListFin goes to a destination picked
 * by iExportType, which is one of three kinds. These are PST stores built with Aspose
 * PersonalStorage, an IMAP account (a custom server, Gmail or Yahoo) reached through ImapClient,
 * or directories on disk, and the conversion of each source is handed to ReadFolderStructure.
 * Setup comes first (the shared store, or the IMAP login and its top folder), then one loop maps
 * each source's path, relative to its root, onto destination folders. Paths ending in wdseml are
 * grouped by parent directory into one display row, while every other path gets a row of its own,
 * and the parallel status and count lists follow those rows. The job runs off the main thread, so
 * every UI change is posted with BeginInvokeOnMainThread, and setup failures post alerts and send
 * the view back a step instead of finishing.
 */
using System;
using System.ComponentModel;
using System.IO;
using AppKit;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Storage.Pst;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        //BACKGROUND TASK  
        #region "BACKGROUND TASK"
        private void bkThreadTab4Next_DoWork(object sender, DoWorkEventArgs eArgs)
        {
            // The start banner has its own try, so a logging failure is recorded and the export
            // still goes ahead.
            try {
                //Log: Conversion start time
                Log.WriteLog("\n\n");
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("Start Date & Time : " + System.DateTime.Now.ToString());
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("\n");
            } catch (System.Exception excep) {
                // Each catch logs the whole exception text with a location tag such as
                // VC.Thread01, so every failure point can be told apart in the error log.
                string strLOG = string.Format("{0} exception caught", excep);
                Log.WriteErrorLog(" " + strLOG + " in VC.Thread01");
            }
            try {
                // All formatted forms of the current time for the current culture. Entry 15 is the
                // stamp reused below for the shared store file name and its display name, the IMAP
                // top folder and per-source store display names. The array is taken once, so every
                // name made in one run carries the same stamp.
                var strDateArray = DateTime.Now.GetDateTimeFormats();

                //Log Export Destination Type
                Log.WriteLog("Saving Type : " + GetExportTypeString(iExportType));
                Log.WriteLog("\n");

                try { 
                    // DisableLongFile is posted rather than called because UI work has to run on
                    // the main thread, while ThreadInitialization runs here on the worker. A
                    // failure in either is logged and the export carries on.
                    base.BeginInvokeOnMainThread(() => { DisableLongFile(); });
                    ThreadInitialization(); 
                } catch (System.Exception excep) {
                    string strLOG = string.Format("{0} exception caught", excep);
                    Log.WriteErrorLog(" " + strLOG + " in VC.Thread02");
                }

                //Tab3 inits
                try {
                    // fileFolderCounter is the index of the current display row (one per plain
                    // file or per wdseml folder group) and is where new row entries are inserted.
                    // srcFileCounter counts inputs handled so far, skipped ones included, and
                    // indexes inputListFinSuperRoot.
                    int fileFolderCounter = 0, srcFileCounter = 0; 

                    string strFileExtension, strFileName, strFilePath, exportPath, strActualSrcFilePath;
                    string strRelativePath;
                    PersonalStorage outPst = null;
                    FolderInfo pasteFolder = null, rootPasteFolder = null;
                    // Share of the progress bar each input adds: 4 inputs give 25.0, so after the
                    // third input FileProgress is 75. The division is done in double, so an empty
                    // list gives positive infinity instead of throwing, and the loop below then
                    // runs zero times.
                    ProgressValue = (100.0 / inputListFin.Count);
                    var totfilecount = inputListFin.Count;

                    //If pst is out put type, then create a pst file 
                    if (iExportType == 0 && bSelectedCheckBox1Val != true) {  //PST type
                        string PersonalStoreName = strDateArray[15];
                        string strPSTfilePath = strDestFilePath + "/" + PersonalStoreName + "_TalsaTix.pst";
                        int iFileIncr = 1;
                        // Picks a file name not yet on disk by adding a counter: if the plain name
                        // and the _1 name both exist, the store is created under the _2 name.
                        while (File.Exists(strPSTfilePath)) {
                            strPSTfilePath = strDestFilePath + "/" + PersonalStoreName + "_TalsaTix_" + iFileIncr.ToString() + ".pst";
                            iFileIncr = iFileIncr + 1;
                        }
                        try {
                            // The store's root folder becomes both the current target and the
                            // reset point each loop pass goes back to, so every source's folder
                            // walk starts from the top of the store.
                            outPst = PersonalStorage.Create(strPSTfilePath, FileFormatVersion.Unicode);
                            pasteFolder = outPst.RootFolder;
                            rootPasteFolder = pasteFolder;
                            outPst.Store.ChangeDisplayName(PersonalStoreName + "_TalsaTix");
                        } catch (System.Exception excep) {
                            string strLOG = string.Format("{0} exception caught", excep);
                            Log.WriteErrorLog(" " + strLOG + " in VC.Thread03");
                            // The alert is modal but only posted, so the worker doesn't wait for
                            // it before queueing the UI reset below.
                            base.BeginInvokeOnMainThread(() => {
                                NSAlert alert = new NSAlert { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.Caution), MessageText = "Error in creating pst file." };
                                alert.RunModal();
                            });
                            // Without a store nothing can be written, so the whole worker ends
                            // here, and the UI goes back a step as after a failed sign-in, so the
                            // user can pick another destination.
                            base.BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                            base.BeginInvokeOnMainThread(() => { ShowXButton(); });
                            base.BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                            base.BeginInvokeOnMainThread(() => { this.BackButtonClick(null); });
                            return;
                        }
                    }

                    //EXCHANGE CONVERSION
                    if (iExportType == 12) { //view in exchange server
                        // Custom-server IMAP login, done only when there is something to export.
                        // Int32.Parse throws on port text that isn't a whole number; that
                        // exception reaches the outer catch below and takes the same
                        // alert-and-go-back path as a failed login.
                        try {
                            if(inputListFin.Count > 0) {
                            int imapPort = 993;
                            imapPort = Int32.Parse(this.IMAPPort);
                            try {
                                // Timeout is in milliseconds, so 40000 is forty seconds;
                                // SecurityOptions.Auto leaves the choice of TLS mode to the
                                // library.
                                imapClient = new ImapClient(this.IMAPHost, imapPort, this.IMAPEmail, this.IMAPPass);
                                imapClient.Timeout = 40000;
                                imapClient.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto;
                            } catch (System.Exception excep) {
                                string strLOG = string.Format("{0} exception caught", excep);
                                Log.WriteErrorLog(" " + strLOG + " in VC.Thread0201");
                                // The alert is chosen by searching the logged text, which holds
                                // the exception's type name and message. Text containing Invalid
                                // Credentials, in any letter case, gets the login alert; otherwise
                                // text containing TimeoutException gets the timeout alert, and
                                // anything else gets the general IMAP alert.
                                if (strLOG.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1) {
                                    base.BeginInvokeOnMainThread(() => { this.IMAPLoginAlert(); });
                                } else if (strLOG.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1) {
                                    base.BeginInvokeOnMainThread(() => { this.IMAPTimeOutAlert(); });
                                } else {
                                    base.BeginInvokeOnMainThread(() => { this.IMAPAlert(); });
                                }
                                // Same reset as a failed store creation: progress bar hidden, X
                                // button shown, Back enabled and a Back click made. The worker
                                // then returns without posting OnExportComplete.
                                base.BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                                base.BeginInvokeOnMainThread(() => { ShowXButton(); });
                                base.BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                                base.BeginInvokeOnMainThread(() => { this.BackButtonClick(null); });
                                return;
                            }
                            // Both reads sit inside the outer try, so any exception they raise
                            // goes through the same text checks and ends the export the same way.
                            string tok = imapClient.AccessToken;
                            IImapConnection IMAPconn = imapClient.CurrentConnection;
                            if (imapClient == null) {
                                string strLOG = string.Format("imapclient is null in VC.Thread0203");
                                Log.WriteErrorLog(strLOG);
                                base.BeginInvokeOnMainThread(() => { this.BackButtonClick(null); });
                                return;
                            }
                        }
                        } catch (System.Exception excep) {
                            // Handler for the whole login block, port parsing included. It mirrors
                            // the inner handler, so both failure points give the user the same
                            // alerts and the same way back.
                            string strLOG = string.Format("{0} exception caught", excep);
                            Log.WriteErrorLog(" " + strLOG + " in VC.Thread0204");
                            if (strLOG.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1) {
                                base.BeginInvokeOnMainThread(() => { this.IMAPLoginAlert(); });
                            }else if(strLOG.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1) {
                                base.BeginInvokeOnMainThread(() => { this.IMAPTimeOutAlert(); });
                            } else {
                                base.BeginInvokeOnMainThread(() => { this.IMAPAlert(); });
                            }
                            base.BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                            base.BeginInvokeOnMainThread(() => { ShowXButton(); });
                            base.BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                            base.BeginInvokeOnMainThread(() => { this.BackButtonClick(null); });
                            return;
                        }

                        // From here on strDestFilePath holds the name of the top IMAP folder, not
                        // a local path; the loop saves it as SuperRootPath and resets to it for
                        // each source.
                        strDestFilePath = "TalsaTix_" + strDateArray[15];

                        try {
                            // When the server's hierarchy delimiter is a dot, dots in the time
                            // stamp would split the name into nested folders, so they are turned
                            // into colons.
                            if (imapClient.Delimiter == ".") {
                                strDestFilePath = strDestFilePath.Replace(".", ":");
                            }
                            //Creating the folder in the account
                            if (!bDefaultFolder) {
                                // When CreateIMAPFolder returns 1, the name is tried again with
                                // INBOX. in front. The ref parameter lets the method change the
                                // name it was given, and whatever is left in strDestFilePath is
                                // what later folders hang from. With bDefaultFolder set no top
                                // folder is made, and failures here are only logged, so the loop
                                // still runs.
                                if (this.CreateIMAPFolder(ref strDestFilePath, imapClient) == 1) {
                                    strDestFilePath = "INBOX." + strDestFilePath;
                                    this.CreateIMAPFolder(ref strDestFilePath, imapClient);
                                }
                            }
                        } catch (System.Exception excep) {
                            string strLOG = string.Format("{0} exception caught", excep);
                            Log.WriteErrorLog(" " + strLOG + " in VC.Thread020401");
                        }
                    }

                    //GMAIL CONVERSION
                    if (iExportType == 8) { //view in gmail
                        // Gmail login: same steps as the custom-server branch, but with a fixed
                        // host and port 993, and the Gmail domain appended when the user typed no
                        // @ at all.
                        try {
                            if (inputListFin.Count > 0) {
                                int imapPort = 993;
                                try {
                                    // The field itself is changed, so the completed address stays
                                    // in IMAPEmail afterwards; an address that already holds an @
                                    // is used as typed.
                                    if(IMAPEmail.LastIndexOf("@") == -1) {
                                        IMAPEmail += Constants.GMAIL_DOMAIN;
                                    }
                                    imapClient = new ImapClient(Constants.GMAIL_HOST, imapPort, this.IMAPEmail, this.IMAPPass);
                                    imapClient.Timeout = 40000;
                                    imapClient.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto;
                                } catch (System.Exception excep) {
                                    string strLOG = string.Format("{0} exception caught", excep);
                                    Log.WriteErrorLog(" " + strLOG + " in VC.Thread0201");
                                    if (strLOG.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1) {
                                        base.BeginInvokeOnMainThread(() => { this.IMAPLoginAlert(); });
                                    } else if (strLOG.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1) {
                                        base.BeginInvokeOnMainThread(() => { this.IMAPTimeOutAlert(); });
                                    } else {
                                        base.BeginInvokeOnMainThread(() => { this.IMAPAlert(); });
                                    }
                                    base.BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                                    base.BeginInvokeOnMainThread(() => { ShowXButton(); });
                                    base.BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                                    base.BeginInvokeOnMainThread(() => { this.BackButtonClick(null); });
                                    return;
                                }
                                string tok = imapClient.AccessToken;
                                IImapConnection IMAPconn = imapClient.CurrentConnection;
                                if (imapClient == null) {
                                    string strLOG = string.Format("imapclient is null in VC.Thread0203");
                                    Log.WriteErrorLog(strLOG);
                                    base.BeginInvokeOnMainThread(() => { this.BackButtonClick(null); });
                                    return;
                                }
                            }
                        } catch (System.Exception excep) {
                            // Mirrors the inner handler: alert chosen by text, UI sent back a
                            // step, worker returns.
                            string strLOG = string.Format("{0} exception caught", excep);
                            Log.WriteErrorLog(" " + strLOG + " in VC.Thread0204");
                            if (strLOG.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1) {
                                base.BeginInvokeOnMainThread(() => { this.IMAPLoginAlert(); });
                            } else if (strLOG.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1) {
                                base.BeginInvokeOnMainThread(() => { this.IMAPTimeOutAlert(); });
                            } else {
                                base.BeginInvokeOnMainThread(() => { this.IMAPAlert(); });
                            }
                            base.BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                            base.BeginInvokeOnMainThread(() => { ShowXButton(); });
                            base.BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                            base.BeginInvokeOnMainThread(() => { this.BackButtonClick(null); });
                            return;
                        }

                        // Gmail top folder: same stamp naming, delimiter swap and INBOX. retry as
                        // the custom-server branch.
                        strDestFilePath = "TalsaTix_" + strDateArray[15];

                        try {
                            if (imapClient.Delimiter == ".") {
                                strDestFilePath = strDestFilePath.Replace(".", ":");
                            }
                            //Creating the folder in the account
                            if (!bDefaultFolder) {
                                if (this.CreateIMAPFolder(ref strDestFilePath, imapClient) == 1) {
                                    strDestFilePath = "INBOX." + strDestFilePath;
                                    this.CreateIMAPFolder(ref strDestFilePath, imapClient);
                                }
                            }
                        } catch (System.Exception excep) {
                            string strLOG = string.Format("{0} exception caught", excep);
                            Log.WriteErrorLog(" " + strLOG + " in VC.Thread020401");
                        }
                    }

                    //Yahoo Mail CONVERSION
                    if (iExportType == 10) { //Export to Yahoo Mail
                        // Yahoo login, the same as the Gmail branch apart from the fixed host and
                        // the domain appended to a bare user name.
                        try {
                            if (inputListFin.Count > 0) {
                                int imapPort = 993;
                                try {
                                    if (IMAPEmail.LastIndexOf("@") == -1) {
                                        IMAPEmail += Constants.YAHOO_DOMAIN;
                                    }
                                    imapClient = new ImapClient(Constants.YAHOO_HOST, imapPort, this.IMAPEmail, this.IMAPPass);
                                    imapClient.Timeout = 40000;
                                    imapClient.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto;
                                } catch (System.Exception excep) {
                                    string strLOG = string.Format("{0} exception caught", excep);
                                    Log.WriteErrorLog(" " + strLOG + " in VC.Thread0201");
                                    if (strLOG.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1) {
                                        base.BeginInvokeOnMainThread(() => { this.IMAPLoginAlert(); });
                                    } else if (strLOG.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1) {
                                        base.BeginInvokeOnMainThread(() => { this.IMAPTimeOutAlert(); });
                                    } else {
                                        base.BeginInvokeOnMainThread(() => { this.IMAPAlert(); });
                                    }
                                    base.BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                                    base.BeginInvokeOnMainThread(() => { ShowXButton(); });
                                    base.BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                                    base.BeginInvokeOnMainThread(() => { this.BackButtonClick(null); });
                                    return;
                                }
                                string tok = imapClient.AccessToken;
                                IImapConnection IMAPconn = imapClient.CurrentConnection;
                                if (imapClient == null) {
                                    string strLOG = string.Format("imapclient is null in VC.Thread0203");
                                    Log.WriteErrorLog(strLOG);
                                    base.BeginInvokeOnMainThread(() => { this.BackButtonClick(null); });
                                    return;
                                }
                            }
                        } catch (System.Exception excep) {
                            // Mirrors the inner handler, so a failure anywhere in the Yahoo login
                            // gives the same alerts and the same return.
                            string strLOG = string.Format("{0} exception caught", excep);
                            Log.WriteErrorLog(" " + strLOG + " in VC.Thread0204");
                            if (strLOG.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1) {
                                base.BeginInvokeOnMainThread(() => { this.IMAPLoginAlert(); });
                            } else if (strLOG.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1) {
                                base.BeginInvokeOnMainThread(() => { this.IMAPTimeOutAlert(); });
                            } else {
                                base.BeginInvokeOnMainThread(() => { this.IMAPAlert(); });
                            }
                            base.BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                            base.BeginInvokeOnMainThread(() => { ShowXButton(); });
                            base.BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                            base.BeginInvokeOnMainThread(() => { this.BackButtonClick(null); });
                            return;
                        }

                        // Yahoo top folder, named and created the same way as for the other two
                        // IMAP targets.
                        strDestFilePath = "TalsaTix_" + strDateArray[15];

                        try {
                            if (imapClient.Delimiter == ".") {
                                strDestFilePath = strDestFilePath.Replace(".", ":");
                            }
                            //Creating the folder in the account
                            if (!bDefaultFolder) {
                                if (this.CreateIMAPFolder(ref strDestFilePath, imapClient) == 1) {
                                    strDestFilePath = "INBOX." + strDestFilePath;
                                    this.CreateIMAPFolder(ref strDestFilePath, imapClient);
                                }
                            }
                        } catch (System.Exception excep) {
                            string strLOG = string.Format("{0} exception caught", excep);
                            Log.WriteErrorLog(" " + strLOG + " in VC.Thread020401");
                        }
                    }

                    //Table #3 records starts //reading and converting all data entries of given source
                    string SuperRootPath = strDestFilePath;
                    // exportTypeI is chosen per source (0 mail, 1 .csv contacts, 2 .ics calendar).
                    // lastFolderFlag records whether the previous input was a wdseml message, so
                    // its group can be closed when a plain file follows. strActualSrcFilePath
                    // holds the previous input's parent directory, and fileI counts messages
                    // already handled in the open wdseml group.
                    int exportTypeI = 0;
                    int lastFolderFlag = 0;
                    strActualSrcFilePath = "";
                    int fileI = 0;
                    // Inputs are handled strictly in list order, and the grouping depends on it:
                    // messages of one folder have to be adjacent, since a change of parent
                    // directory closes the open group.
                    for (int i =0; i < inputListFin.Count; i++) {
                        // Set to 1 when this source's output cannot be made; the source is then
                        // not converted and its row shows "Failed".
                        int bFileRead = 0;
                        // A stop requested while the previous source ran takes effect here, before
                        // any row is added for this input.
                        if (StopFlag) {
                            break;
                        }

                        #region "checking whether the folder is structure"
                        // The suffix test is case-insensitive and has no dot, so any path ending
                        // in wdseml counts as one message of a folder rather than as a file of its
                        // own.
                        if (inputListFin[i].EndsWith("wdseml", StringComparison.CurrentCultureIgnoreCase)) {
                            folderFlag = 1;
                            // Runs only inside an open group (fileI not 0) after at least one
                            // input. When this message's parent differs from the previous input's,
                            // the previous group is closed: its row is marked Complete, its
                            // message total is set to the count seen, the three totals are logged
                            // and the row counters move on, so the block below opens a new row.
                            if (srcFileCounter > 0 && fileI != 0) {
                                string srcFileName = new FileInfo(inputListFin[i]).Name;
                                // Parent directory is found by cutting the file name and its
                                // separator off the end: for a/b/m.wdseml, named m.wdseml (8
                                // chars), the last 9 chars go, leaving a/b.
                                string srcFilePath = inputListFin[i].Remove(inputListFin[i].Length - srcFileName.Length - 1, (srcFileName.Length) + 1);
                                if (strActualSrcFilePath != srcFilePath) {
                                    ExportedStatusList[iFileCountVirtual] = "Complete";
                                    TotEmailCountList[iFileCountVirtual] = fileI;
                                    // A row whose total is 0 logs only the converted count;
                                    // otherwise it logs converted/total, such as 12/15.
                                    if (TotEmailCountList[iFileCountVirtual] == 0) {
                                        Log.WriteLog("Total Messages Converted : " + TotConvertedEmailCountList[iFileCountVirtual]);
                                    } else {
                                        Log.WriteLog("Total Messages Converted : " + TotConvertedEmailCountList[iFileCountVirtual] + "/" + TotEmailCountList[iFileCountVirtual]);
                                    }
                                    if (TotContactCountList[iFileCountVirtual] == 0) {
                                        Log.WriteLog("Total Contacts Converted : " + TotConvertedContactCountList[iFileCountVirtual]);
                                    } else {
                                        Log.WriteLog("Total Contacts Converted : " + TotConvertedContactCountList[iFileCountVirtual] + "/" + TotContactCountList[iFileCountVirtual]);
                                    }
                                    if (TotCalendarCountList[iFileCountVirtual] == 0) {
                                        Log.WriteLog("Total Calendar entries Converted : " + TotConvertedCalendarCountList[iFileCountVirtual]);
                                    } else {
                                        Log.WriteLog("Total Calendar entries Converted : " + TotConvertedCalendarCountList[iFileCountVirtual] + "/" + TotCalendarCountList[iFileCountVirtual]);
                                    }
                                    Log.WriteLog("\n");
                                    Log.WriteLog("Destination Path :" + strDestFilePath);
                                    Log.WriteLog("\n");
                                    if (iFileCount < totfilecount) {
                                        Log.WriteLog("----------------------------------------------");
                                    }
                                    fileFolderCounter += 1;
                                    iFileCountVirtual += 1;
                                    fileI = 0;
                                    iTotMailConverted = 0;
                                    iTotContactConverted = 0;
                                    iTotCalendarConverted = 0;
                                    fileI = 0;
                                }
                                // With product type 1 a folder group is capped at 25 messages;
                                // later messages of the same folder are skipped. They are still
                                // counted in srcFileCounter and iFileCount, so srcFileCounter
                                // keeps matching list positions and the last-input test still
                                // fires. A new folder resets fileI above, so the cap applies per
                                // folder.
                                if(strProductType=="1" && fileI >= 25) {
                                    srcFileCounter += 1;
                                    iFileCount += 1;
                                    continue;
                                }
                            }
                            // First message of a group: one row for the whole folder, showing its
                            // directory, is inserted at fileFolderCounter, and the per-row
                            // converted counters start from 0.
                            if (fileI == 0) {
                                string srcFileName = new FileInfo(inputListFin[i]).Name;
                                string srcFilePath = inputListFin[i].Remove(inputListFin[i].Length - srcFileName.Length - 1, (srcFileName.Length) + 1);
                                DisplayFileList.Insert(fileFolderCounter, srcFilePath);
                                ExportedStatusList.Insert(fileFolderCounter, "in progress");
                                iFileCountForDisplayVirtual += 1;
                                iTotMailConverted = 0;
                                iTotContactConverted = 0;
                                iTotCalendarConverted = 0;
                            }
                        } else {
                            // A plain file. If the previous input was a wdseml message, that group
                            // is closed first with the same steps as a change of folder, so a
                            // group never stays open across a plain file.
                            folderFlag = 0;
                            if (lastFolderFlag == 1) {
                                ExportedStatusList[iFileCountVirtual] = "Complete";
                                TotEmailCountList[iFileCountVirtual] = fileI;
                                if (TotEmailCountList[iFileCountVirtual] == 0) {
                                    Log.WriteLog("Total Messages Converted : " + TotConvertedEmailCountList[iFileCountVirtual]);
                                } else {
                                    Log.WriteLog("Total Messages Converted : " + TotConvertedEmailCountList[iFileCountVirtual] + "/" + TotEmailCountList[iFileCountVirtual]);
                                }
                                if (TotContactCountList[iFileCountVirtual] == 0) {
                                    Log.WriteLog("Total Contacts Converted : " + TotConvertedContactCountList[iFileCountVirtual]);
                                } else {
                                    Log.WriteLog("Total Contacts Converted : " + TotConvertedContactCountList[iFileCountVirtual] + "/" + TotContactCountList[iFileCountVirtual]);
                                }
                                if (TotCalendarCountList[iFileCountVirtual] == 0) {
                                    Log.WriteLog("Total Calendar entries Converted : " + TotConvertedCalendarCountList[iFileCountVirtual]);
                                } else {
                                    Log.WriteLog("Total Calendar entries Converted : " + TotConvertedCalendarCountList[iFileCountVirtual] + "/" + TotCalendarCountList[iFileCountVirtual]);
                                }
                                Log.WriteLog("\n");
                                Log.WriteLog("Destination Path :" + strDestFilePath);
                                Log.WriteLog("\n");
                                if (iFileCount < totfilecount) {
                                    Log.WriteLog("----------------------------------------------");
                                }
                                fileFolderCounter += 1;
                                iFileCountVirtual += 1;
                                fileI = 0;
                            }
                            // Each plain file gets a row of its own at fileFolderCounter, showing
                            // its full path with status in progress.
                            DisplayFileList.Insert(fileFolderCounter, inputListFin[i]);
                            iFileCountForDisplayVirtual += 1;
                            iTotMailConverted = 0;
                            iTotContactConverted = 0;
                            iTotCalendarConverted = 0;
                            fileI = 0;
                            ExportedStatusList.Insert(fileFolderCounter, "in progress");
                        }
                        #endregion
                        // Both resets are needed because the branches below move strDestFilePath,
                        // exportPath and pasteFolder deeper for the current source; without them
                        // the next source would nest under the previous one.
                        strDestFilePath = SuperRootPath;
                        pasteFolder = rootPasteFolder;
                        iFileCountForDisplay += 1;
                        // strActualSrcFilePath takes this input's parent directory only here,
                        // after the grouping test above has compared it with the previous input's
                        // value.
                        FileInfo fi = new FileInfo(inputListFin[i]);
                        strFileName = fi.Name;
                        strFileExtension = fi.Extension;
                        strActualSrcFilePath = inputListFin[i].Remove(inputListFin[i].Length - strFileName.Length - 1, (strFileName.Length) + 1);
                        
                        try {
                            // Status text such as 3/10, based on iFileCountForDisplay, which
                            // counts only inputs that got this far, so capped messages that were
                            // skipped are left out.
                            Tab4FilesCountStatusUpdateStr = iFileCountForDisplay.ToString();
                            Tab4FilesCountStatusUpdateStr += "/";
                            Tab4FilesCountStatusUpdateStr += inputListFin.Count.ToString();
                            Tab4FileStatusUpdateStr = inputListFin[i];
                            //UI Update  file locations and counts
                            base.BeginInvokeOnMainThread(() => { this.Tab4FileStatusUpdate(); });
                        } catch (System.Exception excep) {
                            string strLOG = string.Format("{0} exception caught", excep);
                            Log.WriteErrorLog(" " + strLOG + " in VC.Thread04");
                        }
                        // The extension tests use ==, so they are case-sensitive: Contacts.CSV
                        // stays type 0 and gets a plain folder.
                        exportTypeI = 0;
                        if(strFileExtension == ".csv") { //contact csv file
                            exportTypeI = 1;
                        }
                        if (strFileExtension == ".ics") { //calendar/task ics file
                            exportTypeI = 2;
                        }
                        // File name without its extension, so Inbox.csv becomes Inbox; used to
                        // name per-source stores.
                        string strFileTitle = strFileName.Remove(strFileName.Length - strFileExtension.Length, strFileExtension.Length);

                        string personalFolderName = strDateArray[15];
                        strFilePath = "";

                        exportPath = strDestFilePath;
                        // Path relative to this input's root, with the root and the separator
                        // after it removed. For root /p and input /p/Mail/Local.sbd/Inbox the
                        // result is Mail/Local.sbd/Inbox.
                        strRelativePath = inputListFin[i].Remove(0, inputListFinSuperRoot[srcFileCounter].Length + 1);
                        // Messages take their folder's relative path (file name cut off), so every
                        // message of a group maps to the same destination folder. With
                        // Tab1NextFlag 2 the extension is cut instead, so Inbox.mbox maps to a
                        // folder named Inbox.
                        if (strFileExtension == ".wdseml") {
                            strRelativePath = strRelativePath.Remove(strRelativePath.Length - strFileName.Length - 1, strFileName.Length + 1);
                        } else if (Tab1NextFlag == 2 && strFileExtension.Length > 0) {
                            strRelativePath = strRelativePath.Remove(strRelativePath.Length - strFileExtension.Length, strFileExtension.Length);
                        }
                        strFilePath = strRelativePath;
                        if (iExportType == 0) {
                            try {
                                // Per-source PST output: each source gets its own directory and
                                // its own store, named after the relative path and the file title.
                                if (bSelectedCheckBox1Val) {
                                    var IncrName = "";
                                    IncrName = exportPath + "/" + strFilePath;
                                    int iFileIncr = 1;
                                    var IncrBaseName = IncrName;
                                    try {
                                        // The directory name is made unique with a counter: if
                                        // Mail/Inbox exists, Mail/Inbox_1 is tried, then _2. If
                                        // creation fails, exportPath still takes the chosen name
                                        // below, but the source is flagged and not converted.
                                        while (Directory.Exists(IncrName)) {
                                            IncrName = IncrBaseName + "_" + iFileIncr.ToString();
                                            iFileIncr += 1;
                                        }
                                        Directory.CreateDirectory(IncrName);
                                    }catch(System.Exception excep) {
                                        string strLOG = string.Format("{0} exception caught", excep);
                                        Log.WriteErrorLog(" " + strLOG + " in VC.Thread05");
                                        // A source whose directory or store cannot be created is
                                        // not converted; the loop goes on with the next one.
                                        bFileRead = 1;
                                    }
                                    exportPath = IncrName;
                                    
                                    // Store file name inside the new directory, made unique the
                                    // same way, so Inbox.pst is used unless a file of that name
                                    // already exists.
                                    var strSourcePstPath = exportPath + "/" + strFileTitle + ".pst";
                                    iFileIncr = 1;
                                    while (File.Exists(strSourcePstPath)) {
                                        strSourcePstPath = exportPath + strFileTitle + "_" + iFileIncr.ToString() + ".pst";
                                        iFileIncr += 1;
                                    }
                                    try {
                                        // The previous source's store is released first.
                                        if (outPst != null) {
                                            outPst.Dispose();
                                        }
                                        outPst = PersonalStorage.Create(strSourcePstPath, FileFormatVersion.Unicode);
                                        pasteFolder = outPst.RootFolder;
                                        // Display name joins the run's stamp and the file title
                                        // with an underscore, so all stores from one run share a
                                        // prefix.
                                        outPst.Store.ChangeDisplayName(personalFolderName + "_" + strFileTitle);
                                    } catch(System.Exception excep) {
                                        string strLOG = string.Format("{0} exception caught", excep);
                                        Log.WriteErrorLog(" " + strLOG + " in VC.Thread06");
                                        bFileRead = 1;
                                    }

                                    // Walks the relative path one segment at a time from the new
                                    // store's root. Each segment before the last loses a trailing
                                    // .sbd and is reused if a subfolder of that name exists, or
                                    // added if not. For Mail/Local.sbd/Inbox the store gets Mail,
                                    // then Local, then Inbox.
                                    string remainingPath = strFilePath;
                                    int slashIndex = 1;
                                    try {
                                        while (slashIndex != -1) {
                                            slashIndex = remainingPath.IndexOf('/');
                                            if (slashIndex != -1) {
                                                string folderName = remainingPath.Substring(0, slashIndex);
                                                if (folderName.EndsWith(".sbd", StringComparison.CurrentCultureIgnoreCase)) {
                                                    folderName = folderName.Remove(folderName.Length - 4, 4);
                                                }
                                                FolderInfo subFolder = pasteFolder.GetSubFolder(folderName);
                                                if (subFolder == null) { //new
                                                    pasteFolder = pasteFolder.AddSubFolder(folderName);
                                                } else { //already exist
                                                    pasteFolder = subFolder;
                                                }
                                                remainingPath = remainingPath.Remove(0, slashIndex + 1);
                                            } else {
                                                // Last segment: if it is new, contacts and calendar
                                                // sources get a plain folder holding a typed child
                                                // of the same name (IPF.Contact or IPF.Appointment
                                                // container class), and pasteFolder points to that
                                                // child; other sources get one plain folder. An
                                                // existing folder is reused as it is, whatever its
                                                // class.
                                                FolderInfo subFolder = pasteFolder.GetSubFolder(remainingPath);
                                                if (subFolder == null) { //new
                                                    if (exportTypeI == 1) { //contacts
                                                        pasteFolder = pasteFolder.AddSubFolder(remainingPath);
                                                        pasteFolder = pasteFolder.AddSubFolder(remainingPath, "IPF.Contact");
                                                        break;
                                                    }
                                                    if (exportTypeI == 2) { //calendar/task/ics
                                                        pasteFolder = pasteFolder.AddSubFolder(remainingPath);
                                                        pasteFolder = pasteFolder.AddSubFolder(remainingPath, "IPF.Appointment");
                                                        break;
                                                    }
                                                    pasteFolder = pasteFolder.AddSubFolder(remainingPath);
                                                    break;
                                                }
                                                pasteFolder = subFolder; //folder that exist is updated as current
                                                break;
                                            }
                                        }
                                    } catch (System.Exception excep) {
                                        // Any failure in the walk, including a null pasteFolder
                                        // left after a failed store creation, flags the source, so
                                        // ReadFolderStructure is not called for it.
                                        string strLOG = string.Format("{0} exception caught", excep);
                                        Log.WriteErrorLog(" " + strLOG + " in VC.Thread07");
                                        bFileRead = 1;
                                    }
                                } else {
                                    // Shared store: the same walk, starting from the store root
                                    // that pasteFolder was reset to, so sources with the same
                                    // relative folders merge into the same store folders. An empty
                                    // last segment, as with an empty relative path, gets a fixed
                                    // fallback name.
                                    string remainingPath = strFilePath;
                                    int slashIndex = 1;
                                    try {
                                        while (slashIndex != -1) {
                                            slashIndex = remainingPath.IndexOf('/');
                                            if (slashIndex != -1) {
                                                string folderName = remainingPath.Substring(0, slashIndex);
                                                if (folderName.EndsWith(".sbd", StringComparison.CurrentCultureIgnoreCase)) {
                                                    folderName = folderName.Remove(folderName.Length - 4, 4);
                                                }
                                                FolderInfo subFolder = pasteFolder.GetSubFolder(folderName);
                                                if (subFolder == null) { //new
                                                    pasteFolder = pasteFolder.AddSubFolder(folderName);
                                                } else { //already exist
                                                    pasteFolder = subFolder;
                                                }
                                                remainingPath = remainingPath.Remove(0, slashIndex + 1);
                                            } else {
                                                if (remainingPath.Length <= 0) {
                                                    remainingPath = "TalsaTix";
                                                }
                                                FolderInfo subFolder = pasteFolder.GetSubFolder(remainingPath);
                                                if (subFolder == null) { //new
                                                    if (exportTypeI == 1) {
                                                        pasteFolder = pasteFolder.AddSubFolder(remainingPath);
                                                        pasteFolder = pasteFolder.AddSubFolder(remainingPath, "IPF.Contact");
                                                        break;
                                                    }
                                                    if (exportTypeI == 2) {
                                                        pasteFolder = pasteFolder.AddSubFolder(remainingPath);
                                                        pasteFolder = pasteFolder.AddSubFolder(remainingPath, "IPF.Appointment");
                                                        break;
                                                    }
                                                    pasteFolder = pasteFolder.AddSubFolder(remainingPath);
                                                    break;
                                                }
                                                pasteFolder = subFolder; //folder that exist is updated as current
                                                break;
                                            }
                                        }
                                    } catch (System.Exception excep) {
                                        string strLOG = string.Format("{0} exception caught", excep);
                                        Log.WriteErrorLog(" " + strLOG + " in VC.Thread08");
                                        bFileRead = 1;
                                    }
                                }
                            } catch (System.Exception excep) {
                                // Catch for the whole PST branch; it also flags the source so it
                                // shows as Failed.
                                string strLOG = string.Format("{0} exception caught", excep);
                                Log.WriteErrorLog(" " + strLOG + " in VC.Thread09");
                                bFileRead = 1;
                            }
                        } else if(iExportType == 12) { //export to exchange
                            // IMAP target folder for this source, placed under the top folder, or
                            // at the account's top level when bDefaultFolder is set.
                            string strImapFolderName = strDestFilePath;
                            if (bDefaultFolder) {
                                strImapFolderName = "";
                            }
                            string oldSubFolderName = "";
                            int subFolderBooleanStatus = 0;
                            int subfolderindex = 0;
                            // Only the first .sbd is located. The part before it keeps just its
                            // last segment, the text after .sbd and its separator (index + 5) is
                            // appended, and any other .sbd is removed. For
                            // Mail/Local.sbd/Work.sbd/Inbox, .sbd is at 10, Mail/Local becomes
                            // Local and the text from 15 is Work.sbd/Inbox, giving
                            // Local/Work/Inbox. With no / before the .sbd the name stays at the
                            // top folder.
                            subfolderindex = strFilePath.IndexOf(".sbd", StringComparison.CurrentCultureIgnoreCase);
                            if (subfolderindex != -1) {
                                subFolderBooleanStatus += 1;
                                if (subFolderBooleanStatus == 1) {
                                    oldSubFolderName = strFilePath.Remove(subfolderindex);
                                    int slashIndex = oldSubFolderName.LastIndexOf("/");
                                    if(slashIndex != -1) {
                                        string remainingImapFolderName = strFilePath.Substring(subfolderindex + 5);
                                        oldSubFolderName = oldSubFolderName.Substring(slashIndex + 1) + "/" + remainingImapFolderName;
                                        oldSubFolderName = oldSubFolderName.Replace(".sbd", "");
                                        if (bDefaultFolder) {
                                            strImapFolderName = oldSubFolderName;
                                        } else {
                                            strImapFolderName = strImapFolderName + "/" + oldSubFolderName;
                                        }
                                    }
                                }
                            } else {
                                // No .sbd: the folder is named by the inputListFinRoot entry of
                                // the current row, on its own or under the top folder.
                                if (bDefaultFolder) {
                                    strImapFolderName = inputListFinRoot[fileFolderCounter];
                                } else {
                                    strImapFolderName = strImapFolderName + "/" + inputListFinRoot[fileFolderCounter];
                                }
                            }

                            try {
                                //Creating the folder in the account
                                if (imapClient.Delimiter == ".") {
                                    strDestFilePath = strDestFilePath.Replace(".", ":");
                                }
                                // Same INBOX. retry as for the top folder. exportPath then carries
                                // the IMAP folder name, not a local path, into
                                // ReadFolderStructure, and a failure flags the source as Failed.
                                if (this.CreateIMAPFolder(ref strImapFolderName, imapClient) == 1) {
                                    strImapFolderName = "INBOX." + strImapFolderName;
                                    this.CreateIMAPFolder(ref strImapFolderName, imapClient);
                                }
                                exportPath = strImapFolderName; //variable is getting used in later code
                            } catch (System.Exception excep) {
                                string strLOG = string.Format("{0} exception caught", excep);
                                Log.WriteErrorLog(" " + strLOG + " in VC.Thread020401");
                                bFileRead = 1;
                            }
                        } else if (iExportType == 8) { //gmail
                            // Gmail folder mapping: the same steps, names and retry as the
                            // custom-server branch above.
                            string strImapFolderName = strDestFilePath;
                            if (bDefaultFolder) {
                                strImapFolderName = "";
                            }
                            string oldSubFolderName = "";
                            int subFolderBooleanStatus = 0;
                            int subfolderindex = 0;
                            subfolderindex = strFilePath.IndexOf(".sbd", StringComparison.CurrentCultureIgnoreCase);
                            if (subfolderindex != -1) {
                                subFolderBooleanStatus += 1;
                                if (subFolderBooleanStatus == 1) {
                                    oldSubFolderName = strFilePath.Remove(subfolderindex);
                                    int slashIndex = oldSubFolderName.LastIndexOf("/");
                                    if(slashIndex != -1) {
                                        string remainingImapFolderName = strFilePath.Substring(subfolderindex + 5);
                                        oldSubFolderName = oldSubFolderName.Substring(slashIndex + 1) + "/" + remainingImapFolderName;
                                        oldSubFolderName = oldSubFolderName.Replace(".sbd", "");
                                        if (bDefaultFolder) {
                                            strImapFolderName = oldSubFolderName;
                                        } else {
                                            strImapFolderName = strImapFolderName + "/" + oldSubFolderName;
                                        }
                                    }
                                }
                            } else {
                                if (bDefaultFolder) {
                                    strImapFolderName = inputListFinRoot[fileFolderCounter];
                                }else {
                                    strImapFolderName = strImapFolderName + "/" + inputListFinRoot[fileFolderCounter];
                                }
                            }
                            try {
                                //Creating the folder in the account
                                if (imapClient.Delimiter == ".") {
                                    strDestFilePath = strDestFilePath.Replace(".", ":");
                                }
                                if (this.CreateIMAPFolder(ref strImapFolderName, imapClient) == 1) {
                                    strImapFolderName = "INBOX." + strImapFolderName;
                                    this.CreateIMAPFolder(ref strImapFolderName, imapClient);
                                }
                                exportPath = strImapFolderName; //variable is getting used in later code
                            } catch (System.Exception excep) {
                                string strLOG = string.Format("{0} exception caught", excep);
                                Log.WriteErrorLog(" " + strLOG + " in VC.Thread020401");
                                bFileRead = 1;
                            }
                        } else if (iExportType == 10) { //yahoo
                            // Yahoo folder mapping: the same steps, names and retry as the
                            // custom-server branch above.
                            string strImapFolderName = strDestFilePath;
                            if (bDefaultFolder) {
                                strImapFolderName = "";
                            }
                            string oldSubFolderName = "";
                            int subFolderBooleanStatus = 0;
                            int subfolderindex = 0;
                            subfolderindex = strFilePath.IndexOf(".sbd", StringComparison.CurrentCultureIgnoreCase);
                            if (subfolderindex != -1) {
                                subFolderBooleanStatus += 1;
                                if (subFolderBooleanStatus == 1) {
                                    oldSubFolderName = strFilePath.Remove(subfolderindex);
                                    int slashIndex = oldSubFolderName.LastIndexOf("/");
                                    if (slashIndex != -1) {
                                        string remainingImapFolderName = strFilePath.Substring(subfolderindex + 5);
                                        oldSubFolderName = oldSubFolderName.Substring(slashIndex + 1) + "/" + remainingImapFolderName;
                                        oldSubFolderName = oldSubFolderName.Replace(".sbd", "");
                                        if (bDefaultFolder) {
                                            strImapFolderName = oldSubFolderName;
                                        } else {
                                            strImapFolderName = strImapFolderName + "/" + oldSubFolderName;
                                        }
                                    }
                                }
                            } else {
                                if (bDefaultFolder) {
                                    strImapFolderName = inputListFinRoot[fileFolderCounter];
                                } else {
                                    strImapFolderName = strImapFolderName + "/" + inputListFinRoot[fileFolderCounter];
                                }
                            }
                            try {
                                //Creating the folder in the account
                                if (imapClient.Delimiter == ".") {
                                    strDestFilePath = strDestFilePath.Replace(".", ":");
                                }
                                if (this.CreateIMAPFolder(ref strImapFolderName, imapClient) == 1) {
                                    strImapFolderName = "INBOX." + strImapFolderName;
                                    this.CreateIMAPFolder(ref strImapFolderName, imapClient);
                                }
                                exportPath = strImapFolderName; //variable is getting used in later code
                            } catch (System.Exception excep) {
                                string strLOG = string.Format("{0} exception caught", excep);
                                Log.WriteErrorLog(" " + strLOG + " in VC.Thread020401");
                                bFileRead = 1;
                            }
                        } else { //mbox, windows,thunderbird, zimbra
                            // Local output: every .sbd is removed from the relative path, so
                            // Local.sbd/Work.sbd/Inbox becomes Local/Work/Inbox under the
                            // destination directory.
                            try {
                                string strSourceDir = "";
                                int sbdIndex = 0;
                                while (sbdIndex != -1) {
                                    sbdIndex = strFilePath.IndexOf(".sbd", StringComparison.CurrentCultureIgnoreCase);
                                    if (sbdIndex != -1) {
                                        strFilePath = strFilePath.Remove(sbdIndex, 4);
                                    }
                                }
                                strSourceDir = exportPath + "/" + strFilePath;

                                int iFileIncr = 1;
                                var IncrBaseName = strSourceDir;
                                // An existing directory gets a counter suffix (Inbox, Inbox_1, and
                                // so on), so a second source with the same path doesn't mix into
                                // the first. A wdseml message stops at the first check and reuses
                                // the directory, so all messages of a folder land in one place;
                                // Directory.CreateDirectory doesn't fail when the directory
                                // already exists.
                                while (Directory.Exists(strSourceDir)) {
                                    if (strFileExtension == ".wdseml") {
                                        break;
                                    }
                                    strSourceDir = IncrBaseName + "_" + iFileIncr.ToString();
                                    iFileIncr += 1;
                                }
                                Directory.CreateDirectory(strSourceDir);
                                exportPath = strSourceDir;
                            } catch (System.Exception excep) {
                                // A failure is only logged: bFileRead stays 0, so the source is
                                // still converted, with exportPath left at the destination root.
                                string strLOG = string.Format("{0} exception caught", excep);
                                Log.WriteErrorLog(" " + strLOG + " in VC.Thread10");
                            }
                        }

                        // A plain file logs its own path; a wdseml group logs its folder only
                        // once, on its first message.
                        if (folderFlag == 0) {
                            Log.WriteLog("Thunderbird File Path: " + inputListFin[i]);
                            Log.WriteLog("\n");
                        } else {
                            if(fileI == 0) {
                                string strThunderBirdFolderPath = "";
                                strThunderBirdFolderPath = inputListFin[i].Remove(inputListFin[i].Length - strFileName.Length - 1, (strFileName.Length) + 1);
                                Log.WriteLog("Thunderbird Folder Path: " + strThunderBirdFolderPath);
                                Log.WriteLog("\n");
                            }
                        }

                        try {
                            // For a new row, entries are inserted at fileFolderCounter into all
                            // seven count lists, keeping them in step with DisplayFileList and
                            // ExportedStatusList. Later messages of a group reuse that row's
                            // entries.
                            if(fileI == 0) {
                                TotConvertedEmailCountList.Insert(fileFolderCounter, iTotMailConverted);
                                TotConvertedCalendarCountList.Insert(fileFolderCounter, iTotCalendarConverted);
                                TotConvertedContactCountList.Insert(fileFolderCounter, iTotContactConverted);
                                TotEmailCountList.Insert(fileFolderCounter, 0);
                                TotContactCountList.Insert(fileFolderCounter, 0);
                                TotCalendarCountList.Insert(fileFolderCounter, 0);
                                TotOtherCountList.Insert(fileFolderCounter, 0);
                            }
                            //Calling the Tab4 converting function for source i 
                            int fileCountofImport = 0;
                            // ReadFolderStructure gets the message's 1-based position in its group
                            // (1 for the first, 3 for the third) or 0 for a plain file.
                            if(folderFlag == 1) {
                                fileCountofImport = fileI + 1;
                            }
                            // A flagged source is not converted, but it still counts toward
                            // progress below.
                            if (bFileRead == 0) {
                                ReadFolderStructure(fileFolderCounter, iExportType, pasteFolder, exportPath, inputListFin[i], "", fileCountofImport, "");
                            }
                            // Progress follows inputs reached: the 3rd of 4 inputs gives 25 × 3 =
                            // 75.
                            FileProgress = ProgressValue * iFileCountForDisplay;
                        } catch (System.Exception excep) {
                            string strLOG = string.Format("{0} exception caught", excep);
                            Log.WriteErrorLog(" " + strLOG + " in VC.Thread11");
                        }
                        // A plain file ends its row here, so the row index moves on; a wdseml
                        // message leaves the row open and adds one to the group's message count.
                        srcFileCounter++;
                        if (folderFlag == 0) {
                            fileFolderCounter++;
                            lastFolderFlag = 0;
                        } else {
                            lastFolderFlag = 1;
                            fileI += 1;
                        }

                        // Row status after this input: Aborted wins over Failed. Complete is set
                        // for a plain file, or for a group only when this was the last input,
                        // since a group otherwise closes when the next folder or a plain file
                        // arrives.
                        if(StopFlag) {
                            ExportedStatusList[iFileCountVirtual] = "Aborted";
                        } else if (bFileRead == 1) {
                            ExportedStatusList[iFileCountVirtual] = "Failed";
                        } else if(folderFlag == 0 || totfilecount == srcFileCounter) {
                            ExportedStatusList[iFileCountVirtual] = "Complete";
                        }
                        try {
                            //Updating the UI 
                            base.BeginInvokeOnMainThread(() => { this.UpdateExportStatus(); });
                            base.BeginInvokeOnMainThread(() => { this.UpdateProgressBar(); });
                        } catch (System.Exception excep) {
                            string strLOG = string.Format("{0} exception caught", excep);
                            Log.WriteErrorLog(" " + strLOG + " in VC.Thread12");
                        }
                        

                        // Summary for a row that ends now. A group's message total is the number
                        // of messages it handled, so a group of 3 is logged as converted/3.
                        if (folderFlag == 0 || totfilecount == srcFileCounter) {
                            if(folderFlag == 1) {
                                TotEmailCountList[iFileCountVirtual] = fileI;
                            }
                            if (TotEmailCountList[iFileCountVirtual] == 0) {
                                Log.WriteLog("Total Messages Converted : " + TotConvertedEmailCountList[iFileCountVirtual]);
                            } else {
                                Log.WriteLog("Total Messages Converted : " + TotConvertedEmailCountList[iFileCountVirtual] + "/" + TotEmailCountList[iFileCountVirtual]);
                            }
                            if (TotContactCountList[iFileCountVirtual] == 0) {
                                Log.WriteLog("Total Contacts Converted : " + TotConvertedContactCountList[iFileCountVirtual]);
                            } else {
                                Log.WriteLog("Total Contacts Converted : " + TotConvertedContactCountList[iFileCountVirtual] + "/" + TotContactCountList[iFileCountVirtual]);
                            }
                            if (TotCalendarCountList[iFileCountVirtual] == 0) {
                                Log.WriteLog("Total Calendar entries Converted : " + TotConvertedCalendarCountList[iFileCountVirtual]);
                            } else {
                                Log.WriteLog("Total Calendar entries Converted : " + TotConvertedCalendarCountList[iFileCountVirtual] + "/" + TotCalendarCountList[iFileCountVirtual]);
                            }
                            Log.WriteLog("\n");
                            Log.WriteLog("Destination Path :" + strDestFilePath);
                            Log.WriteLog("\n");
                        }

                        // iFileCount counts every input handled here. iFileCountVirtual, the row
                        // being written, moves on here only for plain files, because groups move
                        // it when they are closed above.
                        iFileCount++;
                        if(folderFlag == 0) {
                            iFileCountVirtual++;
                        }
                        //UI
                        if (folderFlag == 0 || totfilecount == srcFileCounter) {
                            // The separator line is logged only while more inputs remain, so the
                            // last summary is not followed by one.
                            if (iFileCount < totfilecount) {
                                Log.WriteLog("----------------------------------------------");
                            }
                        }
                    }

                    // Disposes whichever store is still open: the shared one, or the last
                    // per-source store, since each earlier one was disposed when the next was
                    // created.
                    if (outPst != null) {
                        outPst.Dispose();
                    }

                    // Normal end: status refresh and then the completion handler, posted in that
                    // order. This is reached after a stop as well, and the log line below tells
                    // the two apart.
                    try {
                        //Updating the UI 
                        base.BeginInvokeOnMainThread(() => { this.UpdateExportStatus(); });
                        base.BeginInvokeOnMainThread(() => { this.OnExportComplete(); });
                    } catch (System.Exception excep) {
                        string strLOG = string.Format("{0} exception caught", excep);
                        Log.WriteErrorLog(" " + strLOG + " in VC.Thread13");
                    }

                    if (StopFlag) {
                        Log.WriteLog("Conversion aborted.");
                    } else {
                        Log.WriteLog("Conversion completed successfully");
                    }
                    Log.WriteLog("----------------------------------------------");
                } catch(System.Exception excep) {
                    // Anything that escapes the loop, such as an index error in the row lists,
                    // ends with the error completion handler instead of the normal one.
                    base.BeginInvokeOnMainThread(() => { OnExportCompleteInCaseOfError(); });
                    string strLOG = string.Format("{0} exception caught", excep);
                    Log.WriteErrorLog(" " + strLOG + " in VC.Thread14");
                }
            } catch(System.Exception excep) {
                // Last-resort handler for the steps outside the inner try, such as logging the
                // export type. It hides the progress bar and posts the normal completion.
                base.BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                base.BeginInvokeOnMainThread(() => { OnExportComplete(); });
                string strLOG = string.Format("{0} exception caught", excep);
                Log.WriteErrorLog(" " + strLOG + " in VC.Thread15 func");
            }
        }
        #endregion
    }
}
