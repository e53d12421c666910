/*
 * Runs the background export of queued mailbox files and message folders to an online mailbox, and
 * also holds helpers for CSV rows, message file names and an encrypted product config file. The
 * worker signs in first, then walks inputListFin in order. Each input either becomes its own
 * status row or joins the open row of its folder, and the row's counters live in parallel lists
 * indexed by statusIndex. Folder creation and message reading are left to CreateFolderOut and
 * ReadFolderStructure. Progress, status and completion are pushed to the UI through
 * BeginInvokeOnMainThread, because this code runs off the main thread.
 */
using Aspose.Email.Mapi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Aspose.Email.Storage.Pst;
using Aspose.Email;
using System.Threading;
using AppKit;
using Foundation;
using System.Globalization;
using System.ComponentModel;


namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// DoWork handler, so it runs on a worker thread, and every UI call below goes through
        /// BeginInvokeOnMainThread. It signs in first. Then each input gets its destination folder,
        /// is read through ReadFolderStructure, and has its row status and counters updated. It
        /// uses shared fields set before it starts: inputListFin, inputListFinSuperRoot,
        /// iExportType, strDestFilePath, StopFlag and the row lists. It also advances shared
        /// counters such as iFileCount and iFileCountVirtual.
        /// </summary>
        void bkThreadTab4Next_DoWorkGraph(object sender, DoWorkEventArgs eArgs)
        {
            // The run header is logged in a try of its own, so a logging failure does not stop the
            // export.
            try
            {
                Log.WriteLog("\n\n");
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("Start Date & Time : " + DateTime.Now.ToString());
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("\n");
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in VC.Thread01");
            }
            try
            {
                // Captured once, so every input in this run uses the same formatted timestamp
                // strings. Entry 15 becomes the destination base at the assignment of
                // DirectoryPath.
                string[] strDateArray = DateTime.Now.GetDateTimeFormats();
	
                Log.WriteLog("Saving Type : " + GetExportTypeString(iExportType));
                Log.WriteLog("\n");
	
	                try
                    {
                        // The UI change is queued and ThreadInitialization runs on this thread at
                        // once. Neither waits for the other, and an error in either is only
                        // logged.
                        BeginInvokeOnMainThread(() => { DisableLongFile(); });
                        
                        ThreadInitialization();
                    }
                    catch (Exception ex)
                    {
                        string str = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + str + " in VC.Thread02");
                    }
                    try
                    {
                        int statusIndex = 0;
                        int folderCount = 0;
                        PersonalStorage pst = null;
                        // Percent added per input, used for FileProgress. Four inputs give 25
                        // each. The division is on doubles, so an empty list gives positive
                        // infinity instead of throwing.
                        ProgressValue = 100d / inputListFin.Count;
                        int iTotCount = inputListFin.Count;
                        FolderInfo pasteFolder = null;
                        FolderInfo rootPasteFolder = null;

                        // Only export types 9 and 11 go on to sign in and export. Any other type
                        // resets the UI and returns before the loop. With types 9 or 11 and an
                        // empty list, the loop does nothing and the run goes straight to
                        // completion.
                        if (iExportType == 9 || iExportType == 11)
                        {
                            if (inputListFin.Count > 0)
                            {
                                try
                                {
                                    // Cleared before the login task starts, because the wait loop
                                    // below uses a non-zero value as its signal to continue.
                                    Constants.iAsyncThreadRet = 0;
                                    int ret = 1;
                                    Task<int> loginTask = Task.Run(Tab2Graph_Login);
                                    // Polls every 100 ms and blocks this worker thread until
                                    // Constants.iAsyncThreadRet becomes non-zero. Nothing in this
                                    // method sets it, so the loop ends only when something else
                                    // does.
                                    while (Constants.iAsyncThreadRet == 0)
                                    {
                                        System.Threading.Thread.Sleep(100);
                                    }
                                    // The window is brought to the front once the wait ends,
                                    // whether or not the login succeeded.
                                    BeginInvokeOnMainThread(() => { BringWindowFront(); });
                                    // Result blocks until the login task has finished. A result of
                                    // 1 means failure. Any other result still counts as failure
                                    // unless Constants.resultTar holds an access token.
                                    if (loginTask.Result == 1)
                                    {
                                        ret = 1;
                                    }
                                    else
                                    {
                                        if(Constants.resultTar.AccessToken != null)
                                        {
                                            // The Graph object is built only after a token exists,
                                            // since the export below needs it.
                                            CreateMSGraphObjTar();
                                            ret = 0;
                                        }
                                        else
                                        {
                                            ret = 1;
                                        }
                                    }
                                    
                                    
                                    // On a failed login the user is alerted, the progress and
                                    // buttons are restored, and navigation goes back. The method
                                    // returns without writing the completion lines to the log.
                                    if (ret == 1)
                                    {
                                        BeginInvokeOnMainThread(() => { IMAPAlert(); });
                                        BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                                        BeginInvokeOnMainThread(() => { ShowXButton(); });
                                        BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                                        BeginInvokeOnMainThread(() => { BackButtonClick(null); });
                                        return;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception while signing in is handled like a failed
                                    // login: it is logged, and the same UI reset runs before
                                    // returning.
                                    string str = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + str + " in VC.Thread0201");
                                    BeginInvokeOnMainThread(() => { IMAPAlert(); });
                                    BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                                    BeginInvokeOnMainThread(() => { ShowXButton(); });
                                    BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                                    BeginInvokeOnMainThread(() => {  BackButtonClick(null); });
                                    
                                    return;
                                }
                            }
                        }
                        else
                        {
                            {
                                // Any export type other than 9 or 11 only resets the UI and
                                // returns. No files are processed.
                                BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                                BeginInvokeOnMainThread(() => { ShowXButton(); });
                                BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                                BeginInvokeOnMainThread(() => { BackButtonClick(null); });
                                
                                return;
                                
                            }
                        }

                        // The starting destination is kept so it can be restored at the top of
                        // each iteration. The iteration then replaces strDestFilePath with
                        // DirectoryPath.
                        string strRootDestFilePath = strDestFilePath;
                        // Set to 1 after a folder message is handled. While it stays 1, that
                        // folder's status row is still open and must be closed when a mailbox file
                        // follows.
                        int lastFolderFlag = 0;
                        string prevFolderPath = "";
                        // Number of messages handled so far in the current folder. Zero marks the
                        // first message of a new folder, which is when a new status row is
                        // inserted.
                        int folderEmailCount = 0;
                        // Entry 15 of the timestamp formats captured at the start becomes the base
                        // of every destination folder path. If the array has fewer entries, the
                        // exception ends the run through the outer handler.
                        string DirectoryPath = strDateArray[15];

                        // Every iteration increments folderCount exactly once, either in the skip
                        // branch or after reading. So folderCount is the index of the current
                        // file, and inputListFinSuperRoot[folderCount] is read as that file's
                        // root.
                        foreach (string file in inputListFin)
                        {
                            int bFileRead = 0;
                            // A stop request ends the loop before the next input is touched. The
                            // completion steps after the loop still run.
                            if (StopFlag)
                            {
                                break;
                            }
                            // A name ending in wdseml, checked case-insensitively, is one message
                            // file inside a folder. Several of them share one status row. Any
                            // other input is a mailbox file with its own row.
                            if (file.EndsWith("wdseml", StringComparison.OrdinalIgnoreCase))
                            {
                                folderFlag = 1;
                                // Only when a folder row is already open (messages counted) can
                                // the folder have changed. The first input and the first message
                                // of a folder skip this check.
                                if (folderCount > 0 && folderEmailCount != 0)
                                {
                                    string currentFileName = new FileInfo(file).Name;
                                    // Cuts "/name" off the end to get the parent folder. For
                                    // "/a/b/x.wdseml" (length 13, name length 8) it removes 9
                                    // characters from index 4, leaving "/a/b".
                                    string currentFolderPath = file.Remove(file.Length - currentFileName.Length - 1, currentFileName.Length + 1);
                                    // A new parent folder closes the previous folder's row. The
                                    // row is marked Complete, its message total is stored and its
                                    // totals are logged. Then the row index moves on and the
                                    // counters reset, so the current message opens a new row
                                    // below.
                                    if (prevFolderPath != currentFolderPath)
                                    {
                                        ExportedStatusList[iFileCountVirtual] = "Complete";
                                        TotEmailCountList[iFileCountVirtual] = folderEmailCount;

                                        if (TotEmailCountList[iFileCountVirtual] == 0)
                                            Log.WriteLog("Total Messages Converted : " + TotConvertedEmailCountList[iFileCountVirtual].ToString());
                                        else
                                            Log.WriteLog("Total Messages Converted : " + TotConvertedEmailCountList[iFileCountVirtual].ToString() + "/" + TotEmailCountList[iFileCountVirtual].ToString());

                                        if (TotContactCountList[iFileCountVirtual] == 0)
                                            Log.WriteLog("Total Contacts Converted : " + TotConvertedContactCountList[iFileCountVirtual].ToString());
                                        else
                                            Log.WriteLog("Total Contacts Converted : " + TotConvertedContactCountList[iFileCountVirtual].ToString() + "/" + TotContactCountList[iFileCountVirtual].ToString());

                                        if (TotCalendarCountList[iFileCountVirtual] == 0)
                                            Log.WriteLog("Total Calendar entries Converted : " + TotConvertedCalendarCountList[iFileCountVirtual].ToString());
                                        else
                                            Log.WriteLog("Total Calendar entries Converted : " + TotConvertedCalendarCountList[iFileCountVirtual].ToString() + "/" + TotCalendarCountList[iFileCountVirtual].ToString());

                                        Log.WriteLog("\n");
                                        Log.WriteLog("Destination Path :" + strDestFilePath);
                                        Log.WriteLog("\n");
                                        if (iFileCount < iTotCount)
                                            Log.WriteLog("----------------------------------------------");

                                        // The folder row is closed here, so both the display index
                                        // and the virtual row index move to the next row.
                                        statusIndex++;
                                        iFileCountVirtual++;
                                        folderEmailCount = 0;
                                        iTotMailConverted = 0;
                                        iTotContactConverted = 0;
                                        iTotCalendarConverted = 0;
                                        folderEmailCount = 0;
                                    }
                                    // With product type "1", a folder takes at most 25 messages.
                                    // Further messages in the same folder are counted as processed
                                    // but never read. The counter resets on a folder change, so
                                    // each folder gets its own 25.
                                    if (strProductType == "1" && folderEmailCount >= 25)
                                    {
                                        folderCount++;
                                        iFileCount++;
                                        continue;
                                    }
                                }

                                // The first message of a folder (or of the first folder) opens the
                                // folder's row. The row shows the folder path with status "in
                                // progress" and starts with zeroed converted counters.
                                if (folderEmailCount == 0)
                                {
                                    string messageFileName = new FileInfo(file).Name;
                                    string messageFolderPath = file.Remove(file.Length - messageFileName.Length - 1, messageFileName.Length + 1);
                                    DisplayFileList.Insert(statusIndex, messageFolderPath);
                                    ExportedStatusList.Insert(statusIndex, "in progress");
                                    iFileCountForDisplayVirtual++;

                                    iTotMailConverted = 0;
                                    iTotContactConverted = 0;
                                    iTotCalendarConverted = 0;
                                }
                            }
                            else
                            {
                                // A mailbox file. Any folder row still open from earlier messages
                                // must be closed before this file gets its own row.
                                folderFlag = 0;
                                if (lastFolderFlag == 1)
                                {
                                    // Same closing steps as on a folder change: mark Complete,
                                    // store the folder's message total, log the totals and advance
                                    // the row indexes.
                                    ExportedStatusList[iFileCountVirtual] = "Complete";
                                    TotEmailCountList[iFileCountVirtual] = folderEmailCount;

                                    if (TotEmailCountList[iFileCountVirtual] == 0)
                                        Log.WriteLog("Total Messages Converted : " + TotConvertedEmailCountList[iFileCountVirtual].ToString());
                                    else
                                        Log.WriteLog("Total Messages Converted : " + TotConvertedEmailCountList[iFileCountVirtual].ToString() + "/" + TotEmailCountList[iFileCountVirtual].ToString());

                                    if (TotContactCountList[iFileCountVirtual] == 0)
                                        Log.WriteLog("Total Contacts Converted : " + TotConvertedContactCountList[iFileCountVirtual].ToString());
                                    else
                                        Log.WriteLog("Total Contacts Converted : " + TotConvertedContactCountList[iFileCountVirtual].ToString() + "/" + TotContactCountList[iFileCountVirtual].ToString());

                                    if (TotCalendarCountList[iFileCountVirtual] == 0)
                                        Log.WriteLog("Total Calendar entries Converted : " + TotConvertedCalendarCountList[iFileCountVirtual].ToString());
                                    else
                                        Log.WriteLog("Total Calendar entries Converted : " + TotConvertedCalendarCountList[iFileCountVirtual].ToString() + "/" + TotCalendarCountList[iFileCountVirtual].ToString());

                                    Log.WriteLog("\n");
                                    Log.WriteLog("Destination Path :" + strDestFilePath);
                                    Log.WriteLog("\n");
                                    if (iFileCount < iTotCount)
                                        Log.WriteLog("----------------------------------------------");                                    

                                    statusIndex++;
                                    iFileCountVirtual++;
                                    folderEmailCount = 0;
                                }
                                // Each mailbox file gets its own row, inserted at the current
                                // index with status "in progress".
                                DisplayFileList.Insert(statusIndex, file);
                                iFileCountForDisplayVirtual++;
                                iTotMailConverted = 0;
                                iTotContactConverted = 0;
                                iTotCalendarConverted = 0;
                                folderEmailCount = 0;
                                ExportedStatusList.Insert(statusIndex, "in progress");
                            }

                            // Restores the root destination and paste folder before each input, so
                            // changes made for one input do not carry into the next.
                            strDestFilePath = strRootDestFilePath;
                            pasteFolder = rootPasteFolder;
                            iFileCountForDisplay++;
                            FileInfo fileInfo = new FileInfo(file);
                            string strFileName = fileInfo.Name;
                            string strFileExtension = fileInfo.Extension;
                            // Stored for the next iteration's folder-change test, using the same
                            // parent-path cut as above.
                            prevFolderPath = file.Remove(file.Length - strFileName.Length - 1, strFileName.Length + 1);
                            try
                            {
                                // Builds the "done/total" text, for example "3/10". The UI reads
                                // it, together with Tab4FileStatusUpdateStr, when the queued
                                // Tab4FileStatusUpdate runs.
                                Tab4FilesCountStatusUpdateStr = iFileCountForDisplay.ToString();
                                Tab4FilesCountStatusUpdateStr += "/";
                                Tab4FilesCountStatusUpdateStr += inputListFin.Count.ToString();

                                Tab4FileStatusUpdateStr = file;
                                BeginInvokeOnMainThread(() => { Tab4FileStatusUpdate(); });
                            }
                            catch (Exception ex)
                            {
                                string str = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + str + " in VC.Thread04");
                            }

                            // Every input's destination starts from DirectoryPath, not from the
                            // root destination restored above.
                            strDestFilePath = DirectoryPath;
                            string strEmailFolder = "";
                            string localPath = strDestFilePath;
                            string filePath = file;

                            // Strips the file's root folder and the separator after it. Root "/in"
                            // and file "/in/Inbox.sbd/Sub" give "Inbox.sbd/Sub". The root must be
                            // a real prefix of the file path, or the remaining path is wrong.
                            filePath = file.Remove(0, inputListFinSuperRoot[folderCount].Length+1);
                            
                            
                            if (strFileExtension == ".wdseml")
                            {
                                // For a message file, its own name is dropped so that only the
                                // relative folder path is left.
                                filePath = filePath.Remove(filePath.Length - strFileName.Length - 1, strFileName.Length + 1);
                            }
                            else if (Tab1NextFlag == 2 && strFileExtension.Length > 0)
                            {
                                // When Tab1NextFlag is 2, the extension is dropped so the mailbox
                                // file's name becomes the folder name. "Work.mbox" becomes "Work".
                                filePath = filePath.Remove(filePath.Length - strFileExtension.Length, strFileExtension.Length);
                            }

                            strEmailFolder = filePath;

                            string newFolderIdGraph = string.Empty;
                            try
                            {
                                string strTemp = "";
                                int pos = 0;
                                // Removes every ".sbd" case-insensitively until none is left, so
                                // "Inbox.sbd/Sub.SBD/X" becomes "Inbox/Sub/X".
                                while (pos != -1)
                                {
                                    pos = strEmailFolder.IndexOf(".sbd", StringComparison.OrdinalIgnoreCase);
                                    if (pos != -1)
                                        strEmailFolder = strEmailFolder.Remove(pos, 4);
                                }
                                // With bDefaultFolder set, the relative folder path is used alone.
                                // Otherwise it is nested under DirectoryPath with a "/" between.
                                if (bDefaultFolder)
                                {
                                    strTemp = strEmailFolder;
                                }
                                else
                                    strTemp = localPath + "/" + strEmailFolder;
                                
                                localPath = strTemp;
                                // newFolderIdGraph is set only for mail. On the non-mail path it
                                // stays empty when passed to ReadFolderStructure.
                                if(NonMailFlag == false)
                                {
                                    // For mail, the destination folder is created from the built
                                    // path, and its id is passed to ReadFolderStructure below. If
                                    // this throws, the id stays empty and only a log line is
                                    // written.
                                    newFolderIdGraph = CreateFolderOut(localPath);
                                }
                                else
                                {
                                    // The non-mail path runs the async lookup synchronously on
                                    // this worker thread and discards its result.
                                    Task<string> task = Task.Run(async () => await FindContactFolder("test"));
                                    task.GetAwaiter().GetResult();
                                }
                                
                            }
                            catch (Exception ex)
                            {
                                string str = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + str + " in VC.Thread10");
                            }

                            // A mailbox file logs its own path. A folder logs its path only once,
                            // on its first message.
                            if (folderFlag == 0)
                            {
                                Log.WriteLog("Thunderbird File Path: " + file);
                                Log.WriteLog("\n");
                            }
                            else
                            {
                                if(folderEmailCount == 0)
                                {
                                    string strThunderBirdFolderPath = "";
                                    strThunderBirdFolderPath = file.Remove(file.Length - strFileName.Length - 1, strFileName.Length + 1);
                                    Log.WriteLog("Thunderbird Folder Path: " + strThunderBirdFolderPath);
                                    Log.WriteLog("\n");
                                }
                            }


                            try
                            {
                                // A new row gets one zeroed slot in each of the seven counter
                                // lists at statusIndex. This keeps those lists in step with
                                // DisplayFileList and ExportedStatusList for the later reads by
                                // iFileCountVirtual.
                                if (folderEmailCount == 0)
                                {
                                    TotConvertedEmailCountList.Insert(statusIndex, iTotMailConverted);
                                    TotConvertedCalendarCountList.Insert(statusIndex, iTotCalendarConverted);
                                    TotConvertedContactCountList.Insert(statusIndex, iTotContactConverted);
                                    TotEmailCountList.Insert(statusIndex, 0);
                                    TotContactCountList.Insert(statusIndex, 0);
                                    TotCalendarCountList.Insert(statusIndex, 0);
                                    TotOtherCountList.Insert(statusIndex, 0);
                                }

                                int fileCountInFolder = 0;
                                // A message's 1-based position in its folder: the third message
                                // passes 3. A mailbox file passes 0.
                                if(folderFlag == 1)
                                {
                                    fileCountInFolder = folderEmailCount + 1;
                                }
                                else
                                {
                                    fileCountInFolder = 0;
                                }
                                // bFileRead is never set to 1 in this method, so every input
                                // reaches ReadFolderStructure.
                                if (bFileRead == 0)
                                {
                                    ReadFolderStructure(statusIndex, iExportType, pasteFolder, localPath, file, "", fileCountInFolder, newFolderIdGraph);
                                }
                                // Overall progress comes from the number of inputs started so far.
                                // With 4 inputs, the third sets 75.
                                FileProgress = ProgressValue * iFileCountForDisplay;
                            }
                            catch (Exception ex)
                            {
                                string str = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + str + " in VC.Thread11");
                            }
                            
                            // This must stay the only increment on the reading path. It keeps
                            // folderCount equal to the index of the next input, and it makes
                            // inputListFin.Count == folderCount true only after the last input.
                            folderCount++;
                            // A mailbox file closes its row at once. A folder row stays open
                            // (lastFolderFlag = 1) until the folder changes, a mailbox file
                            // follows, or the input list ends.
                            if (folderFlag == 0)
                            {
                                statusIndex++;
                                lastFolderFlag = 0;
                            }
                            else
                            {
                                lastFolderFlag = 1;
                                folderEmailCount++;
                            }
                            
                            // Abort takes priority over the other outcomes. A mailbox file
                            // completes at once. A folder row is marked Complete here only when
                            // its message is the last input, because otherwise it closes later.
                            if (StopFlag == true)
                            {
                                ExportedStatusList[iFileCountVirtual] = "Aborted";
                            }
                            else if (bFileRead == 1)
                            {
                                ExportedStatusList[iFileCountVirtual] = "Failed";
                            }
                            else if (folderFlag == 0 || inputListFin.Count == folderCount)
                            {
                                ExportedStatusList[iFileCountVirtual] = "Complete";
                            }

                            try
                            {
                                // Both UI refreshes are queued without waiting, so the loop goes
                                // on while the main thread redraws.
                                BeginInvokeOnMainThread(() => { UpdateExportStatus(); });
                                BeginInvokeOnMainThread(() => { UpdateProgressBar(); });
                            }
                            catch (Exception ex)
                            {
                                string str = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + str + " in VC.Thread12");
                            }
                            // Totals for the row that closed in this iteration are logged here: a
                            // mailbox file, or a folder whose message was the last input. For the
                            // folder, the message total comes from folderEmailCount, which already
                            // includes this message.
                            if (folderFlag == 0 || inputListFin.Count == folderCount)
                            {
                                if (folderFlag == 1)
                                {
                                    TotEmailCountList[iFileCountVirtual] = folderEmailCount;
                                }
                                // A total of 0 means the total is unknown, so only the converted
                                // count is logged. Otherwise it is logged as converted/total, for
                                // example "12/15".
                                if (TotEmailCountList[iFileCountVirtual] == 0)
                                    Log.WriteLog("Total Messages Converted : " + TotConvertedEmailCountList[iFileCountVirtual].ToString());
                                else
                                    Log.WriteLog("Total Messages Converted : " + TotConvertedEmailCountList[iFileCountVirtual].ToString() + "/" + TotEmailCountList[iFileCountVirtual].ToString());

                                if (TotContactCountList[iFileCountVirtual] == 0)
                                    Log.WriteLog("Total Contacts Converted : " + TotConvertedContactCountList[iFileCountVirtual].ToString());
                                else
                                    Log.WriteLog("Total Contacts Converted : " + TotConvertedContactCountList[iFileCountVirtual].ToString() + "/" + TotContactCountList[iFileCountVirtual].ToString());

                                if (TotCalendarCountList[iFileCountVirtual] == 0)
                                    Log.WriteLog("Total Calendar entries Converted : " + TotConvertedCalendarCountList[iFileCountVirtual].ToString());
                                else
                                    Log.WriteLog("Total Calendar entries Converted : " + TotConvertedCalendarCountList[iFileCountVirtual].ToString() + "/" + TotCalendarCountList[iFileCountVirtual].ToString());
                                Log.WriteLog("\n");
                                Log.WriteLog("Destination Path :" + strDestFilePath);
                                Log.WriteLog("\n");
                            }
                            
                            // iFileCount counts every input. iFileCountVirtual counts rows, so it
                            // moves here only for mailbox files, because folder rows advance when
                            // they close.
                            iFileCount++;
                            if (folderFlag == 0)
                            {
                                iFileCountVirtual++;
                            }
                            // A separator is logged between rows, but not after the last input.
                            if (folderFlag == 0 || inputListFin.Count == folderCount)
                            {
                                if (iFileCount < iTotCount)
                                    Log.WriteLog("----------------------------------------------");
                            }
                        }
                        
                        if (pst != null)
                            pst.Dispose(); // RELEASE THE FILE LOCK

                        // Final status refresh and completion are queued to the main thread after
                        // the loop, whether it finished or was stopped.
                        try
                        {
                            BeginInvokeOnMainThread(() => { UpdateExportStatus(); });
                            BeginInvokeOnMainThread(() => { OnExportComplete(); });
                        }
                        catch (Exception ex)
                        {
                            string str = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + str + " in VC.Thread13");
                        }
                        // The log tells a stopped run from a finished one only by StopFlag.
                        // Per-input failures were logged separately in the loop.
                        if (StopFlag == true)
                        {
                            Log.WriteLog("Conversion aborted.");
                        }
                        else
                        {
                            Log.WriteLog("Conversion completed successfully");
                        }
                        Log.WriteLog("----------------------------------------------");
                    }
                catch (Exception ex)
                {
                    // Any exception not caught inside the loop ends the whole run and goes through
                    // the error completion path, not the normal one.
                    BeginInvokeOnMainThread(() => { OnExportCompleteInCaseOfError(); });
                    string str = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + str + " in VC.Thread14");
                }
            }
            catch (Exception ex)
            {
                // Outermost fallback: it hides the progress bar and completes normally, then logs
                // the error.
                BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                BeginInvokeOnMainThread(() => { OnExportComplete(); });
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in VC.Thread15 func");
            }
        }

        /// <summary>
        /// Builds one quoted CSV row from a MAPI message. The fields are delivery time, subject,
        /// body, sender, To, Cc and attachment names, with the folder path added only when
        /// attachments were listed. Every attachment with a name is saved into strFolderPath. Each
        /// field is wrapped in double quotes and followed by a comma, so the row ends with a comma.
        /// A field that throws, for example on a null property, becomes "" so the columns stay in
        /// place.
        /// </summary>
        public string GetCSVStringFromEmail(MapiMessage mapiMessageObj, MailMessage mailMessageObj, string strFolderPath)
        {
            string strData = string.Empty;
            try
            {
                char quotes = '"';
                char comma = ',';
                try
                {
                    DateTime deliveryTime  = mapiMessageObj.DeliveryTime;
                    // Uses DateTime.ToString() with no format, so the text follows the current
                    // culture.
                    strData = strData + quotes.ToString() + deliveryTime.ToString() + quotes.ToString() + comma.ToString();
                }
                catch
                {
			        strData = strData + quotes.ToString() + quotes.ToString() + comma.ToString();
                }
                
                try
                {
                    // Embedded quotes are doubled, the CSV way of escaping them, so a subject like
                    // say "hi" stays one field.
                    strData = strData + quotes.ToString() + mapiMessageObj.Subject.Replace("\"", "\"\"") + quotes.ToString() + comma.ToString();
                }
                catch
                {
			        strData = strData + quotes.ToString() + quotes.ToString() + comma.ToString();
                }
                
                try
                {
                    // Quotes are removed rather than escaped, and a body longer than 32500
                    // characters is cut to its first 32500.
                    string emailbody = mapiMessageObj.Body;
                    emailbody = emailbody.Replace("\"", "");
                    if (emailbody.Length > 32500)
                        emailbody = emailbody.Remove(32500);
                    strData = strData + quotes.ToString() + emailbody + quotes.ToString() + comma.ToString();
                }
                catch
                {
			        strData = strData + quotes.ToString() + quotes.ToString() + comma.ToString();
                }
                
                try
                {
                    string fromMailId = mapiMessageObj.SenderEmailAddress;
                    // Quotes are removed and commas become semicolons, so an address list stays
                    // one field even if the quoting is read loosely. The To and Cc fields below
                    // get the same treatment.
                    fromMailId = fromMailId.Replace("\"", ""); fromMailId = fromMailId.Replace(",", ";");
                    strData = strData + quotes.ToString() + fromMailId + quotes.ToString() + comma.ToString();
                }
                catch
                {
			        strData = strData + quotes.ToString() + quotes.ToString() + comma.ToString();
                }
                
                try
                {
                    string toMailId = mapiMessageObj.DisplayTo;
                    toMailId = toMailId.Replace("\"", ""); toMailId = toMailId.Replace(",", ";");
                    strData = strData + quotes.ToString() + toMailId + quotes.ToString() + comma.ToString();
                }
                catch
                {
			        strData = strData + quotes.ToString() + quotes.ToString() + comma.ToString();
                }
                
                try
                {
                    string ccMailId = mapiMessageObj.DisplayCc;
                    ccMailId = ccMailId.Replace("\"", ""); ccMailId = ccMailId.Replace(",", ";");
                    strData = strData + quotes.ToString() + ccMailId + quotes.ToString() + comma.ToString();
                }
                catch
                {
			        strData = strData + quotes.ToString() + quotes.ToString() + comma.ToString();
                }
                
                string attachmentStr = string.Empty;
                try
                {
                    // The names are listed with "; " after each, so two attachments give "a.pdf;
                    // b.png; ". If enumeration throws partway, the field becomes "" but the names
                    // already gathered still trigger the folder column below.
                    foreach (MapiAttachment attachment in mapiMessageObj.Attachments)
                    {
                        string fileName = string.Empty;
                        // The first non-null name wins, in this order: long file name, display
                        // name, short file name. An attachment with none of them is neither listed
                        // nor saved.
                        if (attachment.LongFileName != null)
                        {
                            fileName = attachment.LongFileName;
                        }
                        else if (attachment.DisplayName != null)
                        {
                            fileName = attachment.DisplayName;
                        }
                        else if (attachment.FileName != null)
                        {
                            fileName = attachment.FileName;
                        }
                        if (fileName.Length > 0)
                        {
                            // The CSV lists the name as found. Only the copy used for saving has
                            // the characters below replaced.
                            attachmentStr = attachmentStr + fileName;
                            attachmentStr = attachmentStr + "; ";
                            fileName.Trim();
                            // Characters not allowed in file names, plus tab and newline, become
                            // "_". So "a:b?.txt" is saved as "a_b_.txt".
                            fileName = fileName.Replace(':', '_');
                            fileName = fileName.Replace('*', '_');
                            fileName = fileName.Replace('?', '_');
                            fileName = fileName.Replace('>', '_');
                            fileName = fileName.Replace('<', '_');
                            fileName = fileName.Replace('|', '_');
                            fileName = fileName.Replace('"', '_');
                            fileName = fileName.Replace('\\', '_');
                            fileName = fileName.Replace('/', '_');
                            fileName = fileName.Replace('\t', '_');
                            fileName = fileName.Replace('\n', '_');
                            try
                            {
                                // A failed save is logged and the loop goes on, so one bad
                                // attachment does not drop the others or the row.
                                attachment.Save(strFolderPath + "/" + fileName);
                            }
                            catch(Exception ex)
                            {
                                string str = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + str + " in ThreadRunFunc60 func");
                            }
				
                            
                        }
                    }
                    strData = strData + quotes.ToString() + attachmentStr + quotes.ToString() + comma.ToString();
                }
                catch(Exception ex)
                {
                    strData = strData + quotes.ToString() + quotes.ToString() + comma.ToString();

                    string str = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + str + " in ThreadRunFunc61 func");
                }
                

                try
                {
                    // The folder path column is added only when at least one attachment name was
                    // listed. Rows without attachments therefore have one column fewer.
                    if(attachmentStr.Length > 0)
                    {
                        strData = strData + quotes.ToString() + strFolderPath + quotes.ToString() + comma.ToString();
                    }
                }
                catch(Exception ex)
                {
                    string str = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + str + " in ThreadRunFunc62 func");
                }   
                
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in ThreadRunFunc63 func");
            }
            return strData;
        }

        /// <summary>
        /// Builds the base file name for a saved message from the naming convention in
        /// SelectedNamingCon (0–9). Any other value returns an empty string. The subject and sender
        /// have file-name-illegal characters replaced with "_". Date parts are not zero-padded, so
        /// day 5 and month 3 appear as 5 and 3.
        /// </summary>
        public string GetSavingName(MapiMessage mapiMessage, MailMessage mailMessage, int iFileNo)
        {
            string strSavingName = string.Empty;
            
            string strSubject = string.Empty;
            string strFrom = string.Empty;
            string d = string.Empty;
            string m = string.Empty;
            string y = string.Empty;
            string h = string.Empty;
            string min = string.Empty;
            string sec = string.Empty;
            
            try
            {
                // An empty subject is left as "", so the name still keeps its "_" separators. Any
                // exception here leaves the subject empty and is only logged.
                if (mailMessage.Subject.Length > 0)
                {
                    strSubject = mailMessage.Subject;
                    strSubject = strSubject.Trim();
                    strSubject = strSubject.Replace(':', '_');
                    strSubject = strSubject.Replace('*', '_');
                    strSubject = strSubject.Replace('?', '_');
                    strSubject = strSubject.Replace('>', '_');
                    strSubject = strSubject.Replace('<', '_');
                    strSubject = strSubject.Replace('|', '_');
                    strSubject = strSubject.Replace('"', '_');
                    strSubject = strSubject.Replace('\\', '_');
                    strSubject = strSubject.Replace('/', '_');
                    strSubject = strSubject.Replace('\t', '_');
                    strSubject = strSubject.Replace('\n', '_');
                }
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in GetSavingName01 func");
            }
            

            try
            {
                // Uses the string form of the sender, trimmed and cleaned the same way as the
                // subject.
                if (mailMessage.From.ToString().Length > 0)
                {
                    strFrom = mailMessage.From.ToString();
                    strFrom = strFrom.Trim();
                    strFrom = strFrom.Replace(':', '_');
                    strFrom = strFrom.Replace('*', '_');
                    strFrom = strFrom.Replace('?', '_');
                    strFrom = strFrom.Replace('>', '_');
                    strFrom = strFrom.Replace('<', '_');
                    strFrom = strFrom.Replace('|', '_');
                    strFrom = strFrom.Replace('"', '_');
                    strFrom = strFrom.Replace('\\', '_');
                    strFrom = strFrom.Replace('/', '_');
                    strFrom = strFrom.Replace('\t', '_');
                    strFrom = strFrom.Replace('\n', '_');
                }
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in GetSavingName02 func");
            }

            try
            {
                // The delivery time comes from the MAPI message first. If reading it throws, the
                // catch block takes the parts from the MailMessage date instead.
                d = mapiMessage.DeliveryTime.Day.ToString(); //dd
                m = mapiMessage.DeliveryTime.Month.ToString(); //mm
                y = mapiMessage.DeliveryTime.Year.ToString(); //yyyy
                h = mapiMessage.DeliveryTime.Hour.ToString(); //hh
                min = mapiMessage.DeliveryTime.Minute.ToString(); //mm
                sec = mapiMessage.DeliveryTime.Second.ToString(); //ss
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                // Fallback date parts from the MailMessage, logged after they are set.
                d = mailMessage.Date.Day.ToString(); //dd
                m = mailMessage.Date.Month.ToString(); //mm
                y = mailMessage.Date.Year.ToString(); //yyyy
                h = mailMessage.Date.Hour.ToString(); //hh
                min = mailMessage.Date.Minute.ToString(); //mm
                sec = mailMessage.Date.Second.ToString(); //ss
                Log.WriteErrorLog(" " + str + " in GetSavingName03 func");
            }

            // Conventions 0–8 combine subject, sender and date parts in different orders.
            // Convention 1 uses year-month-day, while 0, 2 and 3 use day-month-year.
            if (SelectedNamingCon == 0)
            {
                strSavingName = strSubject + "_" + d + "-" + m + "-" + y;
            }
            else if (SelectedNamingCon == 1)
            {
                strSavingName = strFrom + "_" + strSubject + "_" + y + "-" + m + "-" + d;
            }
            else if (SelectedNamingCon == 2)
            {
                strSavingName = strFrom + "_" + strSubject + "_" + d + "-" + m + "-" + y;
            }
            else if (SelectedNamingCon == 3)
            {
                strSavingName = d + "-" + m + "-" + y + "_" + strFrom + "_" + strSubject;
            }
            else if (SelectedNamingCon == 4)
            {
                // The only convention with seconds. Hour, minute and second are joined by "_", so
                // 9:07:03 gives "9_7_3".
                strSavingName = y + "-" + m + "-" + d + " " + h + "_" + min + "_" + sec + "_" + strFrom + "_" + strSubject;
            }
            else if (SelectedNamingCon == 5)
            {
                // Hour and minute are joined with no separator and no padding, so 9:07 gives "97".
                strSavingName = y + "-" + m + "-" + d + "-" + h + min;
            }
            else if (SelectedNamingCon == 6)
            {
                strSavingName = strFrom + "_" + y + "-" + m + "-" + d + "-" + h + min;
            }
            else if (SelectedNamingCon == 7)
            {
                strSavingName = m + "-" + d + "-" + y + "_" + strSubject + "_" + strFrom;
            }
            else if (SelectedNamingCon == 8)
            {
                strSavingName = y + "-" + m + "-" + d + "_" + strFrom + "_" + strSubject;
            }
            else if (SelectedNamingCon == 9)
            {
                // Uses only the number the caller passes, with no message data.
                strSavingName = iFileNo.ToString();
            }

            return strSavingName;
        }

        /// <summary>
        /// Creates the config folder if needed and writes a new config file with a single encrypted
        /// header line. FileMode.Create truncates an existing file of the same name, so earlier
        /// entries are lost. Errors are logged, not thrown.
        /// </summary>
        public void CreateConfigFile(string strFileName)
        {
            try
            {
                if (Directory.Exists(CONFIGFILEPATH) == false)
                    Directory.CreateDirectory(CONFIGFILEPATH);
                FileStream fs = new FileStream(CONFIGFILEPATH + "/" + strFileName, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter m_streamWriter = new StreamWriter(fs);
                // The header text is the product name followed by " config File", encrypted with
                // Constants.SECURITY_KEY like every other line.
                string strTemp = Security.Encrypt((Constants.PRODUCTNAMEDIR + " config File"), Constants.SECURITY_KEY);
                m_streamWriter.WriteLine(strTemp);
                m_streamWriter.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in CreateConfigFile func");
            }
        }

        /// <summary>
        /// Appends one encrypted line to the file at CONFIGFILENAMEWITHPATH. It does not use the
        /// name given to CreateConfigFile, so the two write to the same file only when those paths
        /// match.
        /// </summary>
        public void AddEntryInToConfigFile(string strData)
        {
            try
            {
                // FileMode.Append creates the file if it is missing, so an entry can be written
                // without a header line.
                FileStream fs = new FileStream(CONFIGFILENAMEWITHPATH, FileMode.Append, FileAccess.Write);
                StreamWriter m_streamWriter = new StreamWriter(fs);
                string strTemp = Security.Encrypt(strData, Constants.SECURITY_KEY);
                m_streamWriter.WriteLine(strTemp);
                m_streamWriter.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in AddEntryInToConfigFile func");
            }
        }

        /// <summary>
        /// Looks up a value by prefix in an encrypted config file. It decrypts each line in turn
        /// and returns the text after the first strDataToRead.Length characters of the first line
        /// containing strDataToRead. Returns "1" for a missing file or a read error, and "" when no
        /// line matches.
        /// </summary>
        public string ReadEntryFromConfigFile(string strFileName, string strDataToRead)
        {
            string strResult = "";
            try
            {
                string strSrcPathWithName = CONFIGFILEPATH + "/" + strFileName;
                // A missing file returns "1" at once, without an alert.
                if (File.Exists(strSrcPathWithName) == false)
                {
                    return "1";
                }
                StreamReader m_streamReader = new StreamReader(new FileStream(strSrcPathWithName, FileMode.Open, FileAccess.Read));
                string strTemp;
                while ((strTemp = m_streamReader.ReadLine()) != null)
                {
                    // Lines are decrypted with Constants.SECURITY_KEY, the key they are written with.
                    string str1 = Security.Decrypt(strTemp, Constants.SECURITY_KEY);
                    // A match may occur anywhere in the line, but the value is cut by the key's
                    // length from the start. The key "PType:" on the line "PType:2" gives "2".
                    if (str1.Contains(strDataToRead))
                    {
                        string strForData = str1.Substring(strDataToRead.Length);
                        strResult = strForData;
                        break;
                    }
                }
                m_streamReader.Close();
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in RConfig");
                // Any read or decrypt error shows a modal alert and returns "1", so the caller
                // gets the same value as for a missing file.
                NSAlert SelAlert = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Warning,
                    MessageText = "ErrorCode008: Error in reading product config file. ",
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                };
                SelAlert.RunModal();
                strResult = "1";
            }
            return strResult;
        }
		
        /// <summary>
        /// Returns the product type from the main config file. It returns 1 or 2 for the first
        /// "PType:" line whose value is "1" or "2", 0 when no such line exists, 3 when the file is
        /// missing and 1 on any error.
        /// </summary>
        public int CheckProductType()
        {
            int iRet = 0;
            try
            {
                iRet = 0;
                // A missing file alerts the user and shows the activation control before returning
                // 3. This touches UI controls, so the caller must be on the main thread.
                if (System.IO.File.Exists(CONFIGFILENAMEWITHPATH) == false)
                {
                    NSAlert SelAlert = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        MessageText = "Product config file is missing. You have to re-activate your product.",
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                    };
                    SelAlert.RunModal();
                    ActLic.Hidden = false;
                    ActLic.Enabled = true;
                    return 3;
                }
                StreamReader m_streamReader = new StreamReader(new FileStream(CONFIGFILENAMEWITHPATH, FileMode.Open, FileAccess.Read));
                string strTemp;
                while ((strTemp = m_streamReader.ReadLine()) != null)
                {
                    string str1 = Security.Decrypt(strTemp, Constants.SECURITY_KEY);
                    if (str1.Contains("PType:"))
                    {
                        // 6 is the length of "PType:". A line carrying another value is skipped
                        // and the scan continues.
                        string strForType = str1.Substring(6);
                        if (strForType == "1")
                        {
                            iRet = 1;
                            break;
                        }
                        else if (strForType == "2")
                        {
                            iRet = 2;
                            break;
                        }
                    }
                }
                m_streamReader.Close();
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in CheckProductType func");
                // Errors fall back to type 1. Elsewhere in this file, type "1" caps each folder at
                // 25 messages.
                iRet = 1;
            }

            return iRet;
        }
    }
}
