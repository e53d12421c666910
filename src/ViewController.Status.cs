/*
 * Drives the window's status and result display for scanning and exporting mailbox folders, and
 * holds the tree and IMAP helpers those steps use. The status methods copy shared string and
 * number fields, set elsewhere, into labels, progress bars and a results table, so a field must be
 * written before its update method runs. A folder tree of Node objects is searched by path with
 * FindNode and searchFolder, and GetSelectedItems walks it to append checked items to four
 * parallel lists. At the end of an export, one of the two completion methods restores the
 * controls, shows alerts and may open the log and destination. CreateIMAPFolder builds a nested
 * folder path on an IMAP server one level at a time through an Aspose ImapClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Foundation;
using AppKit;
using Aspose.Email.Clients.Imap;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        #region ViewController
        /// <summary>
        /// Shows whether the scan stopped early or ran to its end, judged by Tab2StopFlag, and
        /// disables the stop button in both cases.
        /// </summary>
        public void Tab2UIStatusUpdatePostScan()
        {
            try
            {
                if (Tab2StopFlag == 1)//for stop
                {
                    Tab3WaitMessage2.StringValue = "Scanning is aborted";
                }
                else
                {
                    Tab3WaitMessage2.StringValue = "Scanning is complete";
                }
                Tab3StopButton.Enabled = false;
            }
            catch (System.Exception Ex)
            {
                // Formatting the exception with {0} uses its ToString, so the log gets the type,
                // message and stack trace; the label is left as it was.
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.Tab2UIStatusUpdatePostOLMScan func");
            }
        }

        /// <summary>
        /// Copies the current scan text from Tab2StatusUpdateStr into the wait label; the label
        /// shows whatever the field held when this runs.
        /// </summary>
        public void Tab2ScanInProgressStatusUpdate()
        {
            try
            {
                Tab3WaitMessage.StringValue = Tab2StatusUpdateStr;
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        /// <summary>
        /// The contact, calendar and mail updates all write to the same label, Tab4StatusText3,
        /// each with its own prefix, so the most recent call replaces what the others showed; for
        /// example a contact string "12" shows as "Contact : 12".
        /// </summary>
        public void Tab4ContactsStatusUpdate()
        {
            try
            {
                string str = "Contact : ";
                str = str + Tab4ContactStatusUpdateStr;
                Tab4StatusText3.StringValue = str;
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        public void Tab4CalendarStatusUpdate()
        {
            try
            {
                string str = "Calendar : ";
                str = str + Tab4CalendarStatusUpdateStr;
                Tab4StatusText3.StringValue = str;
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        public void Tab4EmailStatusUpdate()
        {
            try
            {
                string str = "Mail : ";
                str = str + Tab4EmailStatusUpdateStr;
                Tab4StatusText3.StringValue = str;
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        /// <summary>
        /// Copies the item count and item text fields into the export page labels; any exception
        /// raised here propagates to the caller.
        /// </summary>
        public void Tab4ItemStatusUpdate()
        {
            Tab5ItemCountStatusText.StringValue = Tab4ItemCountStatusUpdateStr;
            Tab5StatusText3.StringValue = Tab4ItemStatusUpdateStr;
        }

        /// <summary>
        /// Copies the file count and the current file text into the export page labels.
        /// </summary>
        public void Tab4FileStatusUpdate()
        {
            try
            {
                Tab5FileCountStatusText.StringValue = Tab4FilesCountStatusUpdateStr;
                Tab5StatusText.StringValue = Tab4FileStatusUpdateStr;
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        /// <summary>
        /// Reloads the folder outline and then opens two levels: the root node itself and each of
        /// its direct children. The false argument keeps ExpandItem from expanding deeper
        /// descendants. Reload comes first so the outline knows the items it is asked to expand.
        /// </summary>
        public void RefreshTab3()
        {
            try
            {
                Tab3TableU.ReloadData();
                Tab3TableU.ExpandItem(nodeTree, false);
                if (nodeTree.HasChildren)
                {
                    foreach (Node cnode in nodeTree.leaf)
                    {
                        Tab3TableU.ExpandItem(cnode, false);
                    }
                }
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.RefreshTab3 func");
            }
        }

        public void ShowAllNodes(Node node)
        {
            try
            {
                if (node.HasChildren && node.Parent != null)
                {
                    foreach (Node cnode in node.leaf)
                    {
                        ShowAllNodes(cnode);
                    }
                }
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.ShowAllNodes func");
            }
        }

        /// <summary>
        /// Maps a folder path below root onto the tree and returns 1 with node set to the deepest
        /// matching tree node, or 0 if not even the first level matched. The text after root and
        /// its separator is split on '/', and each segment except the last is looked up with ".sbd"
        /// removed; each search starts from the node the previous one found. Example: root "/m",
        /// folder "/m/Inbox.sbd/Work/Mail" gives segments Inbox.sbd, Work, Mail; Inbox and then
        /// Work are searched, Mail is not, and matches on both leave foundLevel at 2.
        /// </summary>
        public int FindNode(ref Node node, string root, string folder, ref int foundLevel, int type)
        {
            try
            {
                // If folder is shorter than root plus one character, Remove throws and the catch
                // returns 0.
                string[] strarray = folder.Remove(0, root.Length + 1).Split('/');

                int length = strarray.Length;
                int found = 0;
                int i = 0;
                // foundLevel counts matched segments and is reset here because it is a ref value
                // that comes in from the caller.
                foundLevel = 0;
                Node prevNode = null;
                for (; i < length - 1; i++)
                {
                    found = 0;
                    // The match ignores case and only the first ".sbd" occurrence is removed, e.g.
                    // "Inbox.SBD" becomes "Inbox".
                    int index = strarray[i].IndexOf(".sbd", StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1) strarray[i] = strarray[i].Remove(index, 4);
                    // found is set back to 0 at the top of each pass because searchFolder only
                    // ever sets it to 1.
                    node = searchFolder(node, strarray[i], ref found, type);
                    // A miss stops the walk at the last level matched. The ref node is null at
                    // this point and is restored from prevNode below only when some level matched,
                    // so a 0 result can leave the caller's node null.
                    if (node == null)
                    {
                        found = 0;
                        break;
                    }
                    prevNode = node;
                    foundLevel++;
                }

                if (foundLevel > 0)
                {
                    node = prevNode;
                    return 1;
                }
                else
                    return 0;

            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.FindNode func");
                return 0;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search of node and its descendants for the first whose
        /// DisplayName equals folder exactly, with a case-sensitive comparison. A match sets found
        /// to 1 and returns that node; found is never reset to 0 here, so the caller must pass 0,
        /// or the child loop returns after the first child. Returns null when nothing matches or
        /// node is null.
        /// </summary>
        public Node searchFolder(Node node, string folder, ref int found, int type)
        {
            try
            {
                if (node == null) return null;
                if (node.DisplayName == folder)
                {
                    found = 1;
                    return node;
                }
                if (node.HasChildren)
                {
                    foreach (Node cnode in node.leaf)
                    {
                        Node dnode = searchFolder(cnode, folder, ref found, type);
                        // Checking found rather than dnode lets the first match end the whole
                        // search without visiting later siblings.
                        if (found == 1) return dnode;
                    }
                }
                return null;
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.searchFolder func");
                return null;
            }
        }

        /// <summary>
        /// Walks the tree and appends each selected item to the four final input lists, one entry
        /// per list per item, so the same index describes one item across them. The lists are only
        /// appended to here, so they must be emptied elsewhere before a fresh selection. State 1
        /// prunes a node and its whole subtree. States 2 and 3, which the code marks checked and
        /// indeterminate, select a node only when its itemFlag is 2.
        /// </summary>
        public void GetSelectedItems(Node node)
        {
            try
            {
                // The root node itself is never added. It stops the walk when its State is 1, or
                // when its State is 2 and it has no children; otherwise it falls through to visit
                // its children.
                if (node.Name == "Root")
                {
                    if (node.State == 1)
                    {
                        return;
                    }
                    else if (node.State == 2 && !node.HasChildren)
                    {
                        return;
                    }
                }
                else if (node.HasChildren)
                {
                    if (node.State == 1)
                    {
                        return;
                    }
                    else if((node.State == 2 || node.State == 3) && node.itemFlag == 2)//checked and indeterminate
                    {
                        inputListDestNameFin.Add(node.Name);
                        inputListFin.Add(node.FullName);
                        inputListFinRoot.Add(node.Root);
                        inputListFinSuperRoot.Add(node.SuperRoot);
                    }
                }
                else
                {
                    if (node.State == 2 || node.State == 3)//checked and indeterminate
                    {
                        if(node.itemFlag == 2)
                        {
                            inputListDestNameFin.Add(node.Name);
                            inputListFin.Add(node.FullName);
                            inputListFinRoot.Add(node.Root);
                            inputListFinSuperRoot.Add(node.SuperRoot);
                        }
                    }
                    
                    // Leaves return here, so the child loop below runs only for the root and for
                    // inner nodes.
                    return;
                }
                foreach (Node cnode in node.leaf)
                {
                    GetSelectedItems(cnode);
                }
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.GetSelectedItems func");
            }
        }

        /// <summary>
        /// Returns the trailing run of directories ending in ".mbox" in the directory part of
        /// strPath, joined and ended with '/'. It returns an empty string when that directory's own
        /// name does not end in ".mbox"; the suffix test is ordinal and case-sensitive. Example:
        /// "/x/A.mbox/B.mbox/f" gives dirName "/x/A.mbox/B.mbox". B.mbox is prepended and stripped,
        /// leaving "/x/A.mbox", then A.mbox, leaving "/x", where "x" stops the loop, so the result
        /// is "A.mbox/B.mbox/".
        /// </summary>
        public string getDestDir(string strPath)
        {
            string dirName = new FileInfo(strPath).DirectoryName;
            string destSubDir = "";
            while (true)
            {
                int len = dirName.Length;
                int index = dirName.LastIndexOf('/');
                String str = dirName.Substring(index + 1);
                if (str.EndsWith(".mbox", StringComparison.Ordinal))
                {
                    destSubDir = str + '/' + destSubDir;
                    // Removing from the last slash to the end strips the last component with its
                    // separator, e.g. "/x/A.mbox" becomes "/x".
                    dirName = dirName.Remove(index, str.Length + 1);
                }
                else
                    break;
            }
            return destSubDir;
        }

        /// <summary>
        /// Hides the window's close button; ShowXButton reverses this and is called by both export
        /// completion methods.
        /// </summary>
        public void HideXButton()
        {
            View.Window.StandardWindowButton(NSWindowButton.CloseButton).Hidden = true;
        }

        public void ShowXButton()
        {
            View.Window.StandardWindowButton(NSWindowButton.CloseButton).Hidden = false;
        }
        #endregion

        #region Tab5
        /// <summary>
        /// Rebuilds the results table from the parallel per-file lists, one row per index below
        /// iFileCountForDisplayVirtual. Row i is added only when every list has an entry at i, so a
        /// count ahead of the lists gives fewer rows instead of an index error. The table gets its
        /// data source and a new delegate on each call, is reloaded and is scrolled to the last
        /// row.
        /// </summary>
        public void UpdateExportStatus()
        {
            try
            {
                // Clearing first keeps repeated calls from stacking duplicate rows.
                Tab5DataSourceObj.Tab5TableUList.Clear();
                for (int i = 0; i < iFileCountForDisplayVirtual; i++)
                {
                    // Example: with a count of 3 but ExportedStatusList holding two entries, only
                    // rows 0 and 1 are built.
                    if (DisplayFileList.Count >= (i + 1) && TotConvertedEmailCountList.Count >= (i + 1) && TotConvertedContactCountList.Count >= (i + 1) && TotConvertedCalendarCountList.Count >= (i + 1) && TotOtherCountList.Count >= (i + 1) && ExportedStatusList.Count >= (i + 1))
                        Tab5DataSourceObj.Tab5TableUList.Add(new Tab5TableU(DisplayFileList[i], (TotConvertedEmailCountList[i]).ToString(), (TotConvertedContactCountList[i]).ToString(), (TotConvertedCalendarCountList[i]).ToString(), (TotOtherCountList[i]).ToString(), ExportedStatusList[i]));
                }
                Tab5TableU.DataSource = Tab5DataSourceObj;
                Tab5TableU.Delegate = new Tab5TableUDelegate(Tab5DataSourceObj);
                Tab5TableU.ReloadData();
                Tab5TableU.ScrollRowToVisible(iFileCountForDisplayVirtual - 1);
                // The file count control reads iFileCountVirtual, a separate field from the row
                // limit used above.
                Tab5FileCount.DoubleValue = iFileCountVirtual;
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in UpdateExportStatus func");
            }
        }

        /// <summary>
        /// Sets the export bar from FileProgress. UpdateIntermediateProgressBar writes the same bar
        /// from IntermediateProgress, so the last of the two to run decides what is shown.
        /// </summary>
        public void UpdateProgressBar()
        {
            try
            {
                Tab5ProgressBar.DoubleValue = FileProgress;
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in UpdateProgressBar func");
            }
        }

        public void UpdateIntermediateProgressBar()
        {
            try
            {
                Tab5ProgressBar.DoubleValue = IntermediateProgress;
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in UpdateIntermediateProgressBar func");
            }
        }

        public void UpdateIntermediateProgressBarLevel2()
        {
        }

        /// <summary>
        /// Shows the text of strExpString in a critical alert. With no buttons added, AppKit
        /// supplies its single default button, and RunModal blocks until it is pressed.
        /// </summary>
        public void OnExceptionRaisedInThread()
        {
            var alert = new NSAlert()
            {
                AlertStyle = NSAlertStyle.Critical,
                Icon = NSImage.ImageNamed(NSImageName.Caution),
                MessageText = strExpString
            };
            alert.RunModal();
        }

        /// <summary>
        /// Puts the export page into its finished state and reports the outcome. The controls are
        /// restored first, the bar is set to 100 and the stop button retitled, then StopFlag picks
        /// the aborted or the completed alert. For strProductType "1", a trial notice appears after
        /// the first alert closes but before its answer is acted on. Pressing Ok opens the saving
        /// log from the Desktop, and the destination is opened unless the export type is 8 to 12.
        /// </summary>
        public void OnExportComplete()
        {
            try
            {
                HideFirstProgressBar();
                ShowXButton();
                BackButton.Enabled = true;
                StopButton.Title = "Show Report";

                Tab5ProgressBar.DoubleValue = 100;
                NSAlert alert;
                if (StopFlag)
                {
                    alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "Thunderbird file conversion aborted. Please check destination folder " + strDestFilePath,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        MessageText = "Conversion Aborted"
                    };
                }
                else
                {
                    alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "Thunderbird file conversion completed successfully. Please check destination folder " + strDestFilePath,
                        Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
                        MessageText = "Conversion Complete"
                    };
                }
                alert.AddButton("Ok");
                alert.AddButton("Cancel");
                // RunModal blocks until a button is pressed; the first button added, Ok, returns
                // NSAlertButtonReturn.First.
                var alertButton = alert.RunModal();

                // The log path is built from the user's Desktop folder plus a fixed relative path
                // to SavingLog.txt.
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                path = path + @"/TalsaTix/TBConverter/SavingLog.txt";

                if (strProductType == "1")
                {
                    var alert2 = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "This will convert first 25 items in trial edition. Purchase licensed edition for converting all data.",
                        Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
                        MessageText = "Trial version"
                    };
                    alert2.RunModal();
                }
                
                // Only Ok opens the log; Cancel skips it. A failure to open the log is caught and
                // logged on its own, so the destination step below still runs.
                if (alertButton == (nint)(long)NSAlertButtonReturn.First)
                {
                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
                    }
                    catch (System.Exception Ex)
                    {
                        string logMsg1 = String.Format("{0} exception caught", Ex);
                        Log.WriteErrorLog(" " + logMsg1 + " in OEC01");
                    }
                }

                // Types 8 to 12 are the Gmail, Outlook.com, Yahoo, Office365 and IMAP targets in
                // GetExportTypeString; for those, no destination path is opened.
                if (iExportType != 12 && iExportType != 11 && iExportType != 10 && iExportType != 9 && iExportType != 8)
                {
                    // This call has no inner catch, so a failure here is logged by the outer catch
                    // under OEC02.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(strDestFilePathForDisplay) { UseShellExecute = true });
                }
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in OEC02");
            }
        }

        /// <summary>
        /// Repeats the finishing steps of OnExportComplete for an export stopped by an error, with
        /// a fixed aborted alert and the trial notice for strProductType "1". The log opens only
        /// when Ok is pressed. For export types other than 8 to 12, it opens
        /// strDestFilePathForDisplay and also passes strDestFilePathTab3 to the open command.
        /// </summary>
        public void OnExportCompleteInCaseOfError()
        {
            try
            {
                ShowXButton();
                HideFirstProgressBar();
                BackButton.Enabled = true;
                StopButton.Title = "Show Report";

                Tab5ProgressBar.DoubleValue = 100;
                var alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Informational,
                    InformativeText = "Thunderbird file conversion is not complete due to some error. Please check destination folder " + strDestFilePath,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = "Aborted"
                };
                alert.AddButton("Ok");
                alert.AddButton("Cancel");
                var alertButton = alert.RunModal();

                if (strProductType == "1")
                {
                    var alert2 = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "This will convert first 25 items in trial edition. Purchase licensed edition for converting all data.",
                        Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
                        MessageText = "Trial version"
                    };
                    alert2.RunModal();
                }
                

                if (alertButton == (nint)(long)NSAlertButtonReturn.First)
                {
                    string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                    path = path + @"/TalsaTix/TBConverter/SavingLog.txt";
                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
                    }
                    catch (System.Exception Ex)
                    {
                        string logMsg1 = String.Format("{0} exception caught", Ex);
                        Log.WriteErrorLog(" " + logMsg1 + " in OECICOE01");
                    }
                }
                if (iExportType != 12 && iExportType != 11 && iExportType != 10 && iExportType != 9 && iExportType != 8)
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(strDestFilePathForDisplay) { UseShellExecute = true });
                    // The path is wrapped in double quotes, with backslashes doubled and quotes
                    // escaped, so it reaches open as one argument; a null path becomes "".
                    // Example: a"b is passed as "a\"b".
                    System.Diagnostics.Process.Start("open", "\"" + (strDestFilePathTab3 ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
                }

            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in OnExportCompleteInCaseOfError func");
            }
        }
        #endregion

        #region Tab4
        /// <summary>
        /// Turns an export type number back into the label used by the export popup;
        /// GetSelectedExportType does the reverse. When Tab1NextFlag is 2, only two choices exist:
        /// 0 gives PST and any other number gives ICS. Otherwise 0 to 16 map to the listed labels.
        /// </summary>
        public string GetExportTypeString(int ExportType)
        {
            // A single space stays as the result when the number matches no case.
            string exportStr = " ";

            if(Tab1NextFlag == 2)
            {
                if(ExportType == 0)
                {
                    exportStr = "PST";
                }
                else
                {
                    exportStr = "ICS";
                }
            }
            else
            {
                switch (ExportType)
                {
                    case 0:
                        exportStr = "PST";
                        break;
                    case 1:
                        exportStr = "EML";
                        break;
                    case 2:
                        exportStr = "EMLX";
                        break;
                    case 3:
                        exportStr = "MSG";
                        break;
                    case 4:
                        exportStr = "MBOX";
                        break;
                    case 5:
                        exportStr = "HTML";
                        break;
                    case 6:
                        exportStr = "MHT";
                        break;
                    case 7:
                        exportStr = "CSV";
                        break;
                    case 8:
                        exportStr = "Gmail";
                        break;
                    case 9:
                        exportStr = "Outlook.com";
                        break;
                    case 10:
                        exportStr = "Yahoo";
                        break;
                    case 11:
                        exportStr = "Office365";
                        break;
                    case 12:
                        exportStr = "IMAP";
                        break;
                    case 13:
                        exportStr = "PDF";
                        break;
                    case 14:
                        exportStr = "DOC";
                        break;
                    case 15:
                        exportStr = "DOCX";
                        break;
                    case 16:
                        exportStr = "TXT";
                        break;
                    
                }
            }
            

            return exportStr;
        }


        /// <summary>
        /// Sets iExportType from the title of the selected popup item, using the numbering that
        /// GetExportTypeString reads. With Tab1NextFlag 2 the second popup is read, and any title
        /// other than "PST" gives 1. Titles are matched exactly and case-sensitively, and a title
        /// matching no case leaves iExportType at its previous value.
        /// </summary>
        public void GetSelectedExportType()
        {
            if (Tab1NextFlag == 2)
            {
                if (Tab4PopupExportType1.SelectedItem.Title == "PST")
                {
                    iExportType = 0;
                }
                else
                {
                    iExportType = 1;
                }

            }
            else
            {
                switch (Tab4PopupExportType.SelectedItem.Title)
                {
                    case "PST":
                        iExportType = 0;
                        break;
                    case "EML":
                        iExportType = 1;
                        break;
                    case "EMLX":
                        iExportType = 2;
                        break;
                    case "MSG":
                        iExportType = 3;
                        break;
                    case "MBOX":
                        iExportType = 4;
                        break;
                    case "HTML":
                        iExportType = 5;
                        break;
                    case "MHT":
                        iExportType = 6;
                        break;
                    case "CSV":
                        iExportType = 7;
                        break;
                    case "Gmail":
                        iExportType = 8;
                        break;
                    case "Outlook.com":
                        iExportType = 9;
                        break;
                    case "Yahoo":
                        iExportType = 10;
                        break;
                    case "Office365":
                        iExportType = 11;
                        break;
                    case "IMAP":
                        iExportType = 12;
                        break;
                    case "PDF":
                        iExportType = 13;
                        break;
                    case "DOC":
                        iExportType = 14;
                        break;
                    case "DOCX":
                        iExportType = 15;
                        break;
                    case "TXT":
                        iExportType = 16;
                        break;

                }
            }
            
        }
        #endregion
        #region Tab4
        /// <summary>
        /// Unhides the scan spinner and starts it. Tab2StopBusyCursor only stops the animation and
        /// leaves the spinner's Hidden flag as it is.
        /// </summary>
        public void Tab2ShowBusyCursor()//Scanning progress bar
        {
            Tab3WaitCursor.Hidden = false;
            Tab3WaitCursor.StartAnimation(this);
        }


        public void Tab2StopBusyCursor()//Scanning progress bar
        {
            Tab3WaitCursor.StopAnimation(this);
        }

        /// <summary>
        /// Unhides and animates FirstProgressBar; HideFirstProgressBar reverses both steps,
        /// stopping the animation before hiding.
        /// </summary>
        public void ShowFirstProgressBar()
        {
            FirstProgressBar.Hidden = false;
            FirstProgressBar.StartAnimation(this);
        }

        public void HideFirstProgressBar()
        {
            FirstProgressBar.StopAnimation(this);
            FirstProgressBar.Hidden = true;
        }
        #endregion

        #region Thread
        /// <summary>
        /// Resets the per-run counters, status strings and per-file lists, so UpdateExportStatus
        /// builds no rows and the status labels read empty until the lists and fields are filled
        /// again.
        /// </summary>
        public void ThreadInitialization()
        {
            iFileCount = 0;
            iFileCountVirtual = 0;
            iFileCountForDisplay = 0;
            TotConvertedEmailCountList.Clear();
            TotConvertedContactCountList.Clear();
            TotConvertedCalendarCountList.Clear();
            TotOtherCountList.Clear();
            ExportedStatusList.Clear();
            Tab4ItemStatusUpdateStr = "";
            Tab4ItemCountStatusUpdateStr = "";
            Tab4FilesCountStatusUpdateStr = "";
            Tab4FileStatusUpdateStr = "";
            folderFlag = 0;
            iFileCountForDisplayVirtual = 0;
            DisplayFileList.Clear();
        }

        /// <summary>
        /// Shows a login failure alert whose text names the target chosen by iExportType: 8 Gmail,
        /// 9 Outlook.com, 10 Yahoo, 11 Office 365. Any other value, including 12, keeps the generic
        /// IMAP text.
        /// </summary>
        public void IMAPLoginAlert()
        {
            try
            {
                string exceptionStr;
                exceptionStr = "Email or password is wrong. Please enter valid IMAP Email Address or Password.";
                if (iExportType == 8)
                {
                    exceptionStr = "Email or password is wrong. Please enter valid Gmail Address or Password."; ;
                }
                if (iExportType == 9)
                {
                    exceptionStr = "Email or password is wrong. Please enter valid Outlook.com Address or Password."; ;
                }
                if (iExportType == 10)
                {
                    exceptionStr = "Email or password is wrong. Please enter valid Yahoo mail Address or Password."; ;
                }
                if (iExportType == 11)
                {
                    exceptionStr = "Email or password is wrong. Please enter valid Office 365 Address or Password."; ;
                }
                var alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    InformativeText = exceptionStr,
                    MessageText = "Authentication failed"
                };
                alert.RunModal();
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.ILA01");
            }

        }

        /// <summary>
        /// Uses the same type-to-text choice as IMAPLoginAlert, here asking for a valid host
        /// address, with the generic IMAP text for types outside 8 to 11.
        /// </summary>
        public void IMAPTimeOutAlert()
        {
            try
            {
                string exceptionStr = "Please enter valid IMAP host address.";
                if (iExportType == 8)
                {
                    exceptionStr = "Please enter valid Gmail host address.";
                }
                if (iExportType == 9)
                {
                    exceptionStr = "Please enter valid Outlook.com host address.";
                }
                if (iExportType == 10)
                {
                    exceptionStr = "Please enter valid Yahoo mail host address.";
                }
                if (iExportType == 11)
                {
                    exceptionStr = "Please enter valid Office 365 address.";
                }
                var alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    InformativeText = exceptionStr,
                    MessageText = "Authentication failed"
                };
                alert.RunModal();
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.ITOA01");
            }
        }

        /// <summary>
        /// Uses the same type-to-text choice again, here pointing at the internet connection or
        /// host address.
        /// </summary>
        public void IMAPAlert()
        {
            try
            {
                string exceptionStr = "Please check your internet connection or IMAP host address.";
                if (iExportType == 8)
                {
                    exceptionStr = "Please check your internet connection or Gmail host address."; ;
                }
                if (iExportType == 9)
                {
                    exceptionStr = "Please check your internet connection or outlook.com host address."; ;
                }
                if (iExportType == 10)
                {
                    exceptionStr = "Please check your internet connection or Yahoo mail host address."; ;
                }
                if (iExportType == 11)
                {
                    exceptionStr = "Please check your internet connection or Office 365 host address."; ;
                }
                var alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    InformativeText = exceptionStr,
                    MessageText = "Authentication failed"
                };
                alert.RunModal();
            }
            catch (System.Exception Ex)
            {
                string logMsg1 = String.Format("{0} exception caught", Ex);
                Log.WriteErrorLog(" " + logMsg1 + " in VC.IA01");
            }
        }

        /// <summary>
        /// Lets the user go back while blocking a further stop.
        /// </summary>
        public void EnableTab4BackButton()
        {
            BackButton.Enabled = true;
            StopButton.Enabled = false;
        }
        #endregion
        #region Thread
        /// <summary>
        /// Creates the folder path dir on the IMAP server one level at a time, splitting on the
        /// client's Delimiter and building each prefix in newItem. It returns 0 and writes the
        /// created path back into dir, or returns 1 when a level cannot be created, leaving dir
        /// unchanged. A name the server rejects with "NAME NOT ALLOWED" is retried once with "1"
        /// appended, and deeper levels are then built under the renamed folder. Example with
        /// delimiter "/": "Inbox/Work" checks and creates "Inbox", then "Inbox/Work", and sets dir
        /// to "Inbox/Work".
        /// </summary>
        public int CreateIMAPFolder(ref string dir, ImapClient imapClient)
        {
            int index = 0;
            string remainingPath = dir;
            string newItem = "";

            try
            {
                while (index != -1)
                {
                    // Finding no delimiter means remainingPath now holds only the last segment, which
                    // takes the else branch and ends the loop.
                    index = remainingPath.IndexOf(imapClient.Delimiter);
                    if (index != -1)
                    {
                        string itemStr = remainingPath.Substring(0, index);
                        // The first segment starts newItem without a leading delimiter.
                        if (newItem.Length <= 0)
                        {
                            newItem = itemStr;
                        }
                        else
                        {
                            newItem = newItem + imapClient.Delimiter + itemStr;
                        }

                        String currentFolder = imapClient.CurrentFolder;
                        // Levels that already exist are not created again, so running this for a
                        // path that exists only checks each level.
                        if (!imapClient.ExistFolder(newItem))
                        {

                            try
                            {
                                imapClient.CreateFolder(newItem);
                            }
                            catch (System.Exception Ex)
                            {
                                string logMsg1 = String.Format("{0} exception caught", Ex);

                                Log.WriteErrorLog(" " + logMsg1 + " in VC.CIF01");
                                // The exception text is upper-cased before matching, so the server
                                // message is found in any letter case.
                                if (logMsg1.ToUpper().Contains("NAME NOT ALLOWED"))
                                {
                                    try
                                    {
                                        // The renamed level stays in newItem, so the dir returned
                                        // can differ from the one passed in, e.g. "Inbox1/Work".
                                        newItem = newItem + "1";
                                        imapClient.CreateFolder(newItem);

                                    }
                                    catch (System.Exception Ex1)
                                    {
                                        string logMsg2 = String.Format("{0} exception caught", Ex1);

                                        Log.WriteErrorLog(" " + logMsg2 + " in VC.CIF0101");
                                        return 1;
                                    }
                                }
                                else
                                    return 1;
                            }
                        }
                        // Drops the segment just handled and the character after it from the
                        // remaining path.
                        remainingPath = remainingPath.Remove(0, index + 1);
                        continue;
                    }
                    else
                    {
                        if (newItem.Length <= 0)
                        {
                            newItem = remainingPath;
                        }
                        else
                        {
                            newItem = newItem + imapClient.Delimiter + remainingPath;
                        }
                        // A last level that already exists counts as success, and the full path is
                        // still written back to dir.
                        if (imapClient.ExistFolder(newItem))
                        {
                            break;
                        }

                        try
                        {
                            imapClient.CreateFolder(newItem);
                            break;
                        }
                        catch (System.Exception Ex)
                        {
                            string logMsg1 = String.Format("{0} exception caught", Ex);

                            Log.WriteErrorLog(" " + logMsg1 + " in VC.CIF02");
                            if (logMsg1.ToUpper().Contains("NAME NOT ALLOWED"))
                            {
                                try
                                {
                                    newItem = newItem + "1";
                                    imapClient.CreateFolder(newItem);
                                    break;
                                }
                                catch (System.Exception Ex1)
                                {
                                    string logMsg2 = String.Format("{0} exception caught", Ex1);

                                    Log.WriteErrorLog(" " + logMsg2 + " in VC.CIF0101");
                                    return 1;
                                }
                            }
                            else
                                return 1;
                        }
                    }
                }
            }
            catch (System.Exception Ex)
            {
                // Any other exception, such as one thrown by ExistFolder, ends the call with 1.
                string logMsg1 = String.Format("{0} exception caught", Ex);

                Log.WriteErrorLog(" " + logMsg1 + " in VC.CIF03");
                return 1;
            }

            // dir is changed only on this success path.
            dir = newItem;
            return 0;
        }
        #endregion
    }
}
