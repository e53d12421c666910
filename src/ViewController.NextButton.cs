/*
 * Handles the Next button of a tabbed export wizard. Each click checks which tab is showing,
 * validates that step's input, then selects the following tab and sets the Back, Stop and Next
 * buttons to match. Tabs are tested in order inside separate try blocks, and each of the first
 * four tab branches ends with a return, so one click advances at most one step. From the first tab
 * the click either opens the file list tab, or, when no choice flag is set, queues a detected
 * profile path and jumps straight to scanning. The second tab and that shortcut start the scan
 * worker, the third collects checked items from the tree, and the fourth validates account or
 * destination fields, resets progress state and starts the export worker.
 */
using System;
using System.ComponentModel;
using System.IO;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
    public partial  class ViewController : NSViewController
    {
        #region Methods

        /// <summary>
        /// Partial method bound to the Next button. It reads shared controller state, such as
        /// Tab1NextFlag, strProductType, strThunderBPath, the input lists and the table data
        /// sources. It sets fields such as inputList, inputListFin, the IMAP values,
        /// strDestFilePath and StopFlag before any background worker is created, and failures in a
        /// step are logged with a tag and shown in a warning alert.
        /// </summary>
        partial void NextButtonClick(NSObject sender)
        {
            try
            {
                // NonMailFlag is cleared on every click and set again only on the Tab1NextFlag ==
                // 2 path below, so a click made from any other tab leaves it false.
                NonMailFlag = false;
                if (TabView.Selected == Tab1)
                {
                    // Any non-zero Tab1NextFlag leads to the file list tab. Zero takes the else
                    // branch further down, which uses the detected Thunderbird path and skips the
                    // file list tab.
                    if (Tab1NextFlag != 0)
                    {
                        // Value 2 is the non-mail path. The alternate popup Tab4PopupExportType1
                        // is shown in place of the usual one and reset to its first item, and
                        // strProductType is not consulted at all.
                        if (Tab1NextFlag == 2)
                        {
                            NonMailFlag = true;
                            Tab2TitleTextLabel.StringValue = Constants.TAB2_TITLE_TEXT;
                            Tab4PopupExportType.Hidden = true;
                            Tab4PopupExportType1.Hidden = false;
                            Tab4PopupExportType1.SelectItem(0);
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";
                        }
                        else
                        {
                            // Any other non-zero flag shows the Thunderbird prompt, then sets the
                            // license button, window title and usual export popup by
                            // strProductType. "2" and "3" hide the license button; any other
                            // value, including null or empty, shows it and uses the demo title.
                            Tab2TitleTextLabel.StringValue = "Select Thunderbird profiles folder or files using Add File(s)/ Add Folder(s) buttons";
                            if (strProductType == "2")
                            {
                                ActLic.Enabled = false;
                                ActLic.Hidden = true;
                                this.SetWindowTitle(Constants.STANDARD_PRODUCTNAME);
                                Tab4PopupExportType1.Hidden = true;
                                Tab4PopupExportType.Hidden = false;
                                // Strips up to six named entries from Tab4PopupExportType. The
                                // loop walks Tab4PopupExportType1's titles, so a name is removed
                                // only when that popup also lists it. The removal is repeated on
                                // each pass through this step.
                                try
                                {
                                    foreach (var z in Tab4PopupExportType1.ItemTitles())
                                    {
                                        if (z == "Office365")
                                        {
                                            Tab4PopupExportType.RemoveItem("Office365");
                                        }
                                        if (z == "IMAP")
                                        {
                                            Tab4PopupExportType.RemoveItem("IMAP");
                                        }
                                        if (z == "PDF")
                                        {
                                            Tab4PopupExportType.RemoveItem("PDF");
                                        }
                                        if (z == "DOC")
                                        {
                                            Tab4PopupExportType.RemoveItem("DOC");
                                        }
                                        if (z == "DOCX")
                                        {
                                            Tab4PopupExportType.RemoveItem("DOCX");
                                        }
                                        if (z == "TXT")
                                        {
                                            Tab4PopupExportType.RemoveItem("TXT");
                                        }
                                    }
                                }
                                catch (Exception e8a)
                                {
                                    // A failure while removing items is logged under its own tag
                                    // and does not stop the step; the popup is still reset to its
                                    // first entry below.
                                    string sBigDisplayError = String.Format("{0} exception caught", e8a);
                                    Log.WriteErrorLog(" " + sBigDisplayError + " in VC.NBC.001");
                                }
                                // Index 0 is the first entry left after the removals above, and
                                // the description label is set to the PST text alongside it.
                                Tab4PopupExportType.SelectItem(0);
                                Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";
                            }
                            else if (strProductType == "3")
                            {
                                ActLic.Enabled = false;
                                ActLic.Hidden = true;
                                this.SetWindowTitle(Constants.PRO_PRODUCTNAME);
                                Tab4PopupExportType1.Hidden = true;
                                Tab4PopupExportType.Hidden = false;
                                Tab4PopupExportType.SelectItem(0);
                                Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";
                            }
                            else
                            {
                                ActLic.Enabled = true;
                                ActLic.Hidden = false;
                                this.SetWindowTitle(Constants.PRODUCTNAMEDEMO);
                                Tab4PopupExportType1.Hidden = true;
                                Tab4PopupExportType.Hidden = false;
                                Tab4PopupExportType.SelectItem(0);
                                Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";
                            }
                        }
                        // Moves to the tab at index 1, the step where files and folders are added,
                        // after the popups and title are configured.
                        NSTabViewItem Tab2obj = TabView.Item(1);
                        TabView.Select(Tab2obj);
                        #region Tab2EmptyCheck
                        try
                        {
                            // An empty table is still cleared and reloaded, and inputList is
                            // emptied with it, so the path list and the table start out empty
                            // together.
                            if (Tab2TableUDataSourceObj.Tab2TableUList.Count == 0)
                            {
                                Tab2TableUDataSourceObj.Tab2TableUList.Clear();
                                this.Tab2TableU.ReloadData();
                                inputList.Clear();
                            }
                            // If either radio button on the first tab changed (flag value 1),
                            // earlier picks are dropped even when the table has rows. Both flags
                            // then go back to 0, so the next pass keeps the list.
                            if (Tab1Radio1ChangeFlag == 1 || Tab1Radio2ChangeFlag == 1)
                            {
                                Tab2TableUDataSourceObj.Tab2TableUList.Clear();
                                this.Tab2TableU.ReloadData();
                                inputList.Clear();
                                Tab1Radio1ChangeFlag = 0;
                                Tab1Radio2ChangeFlag = 0;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors while clearing the lists are only logged; the move to the
                            // file list tab and the button setup below still happen.
                            string sBigDisplayError = String.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + sBigDisplayError + " in VC.NextButtonClick01 func");
                        }
                        #endregion

                        //Back button enable 
                        BackButton.Enabled = true;
                        // Stop stays hidden on this step. Next is retitled because the third-tab
                        // step below renames it to "Export".
                        BackButton.Hidden = false;
                        StopButton.Enabled = true;
                        StopButton.Hidden = true;
                        NextButton.Hidden = false;
                        NextButton.Title = "Next";
                    }




                    else
                    {

                        // Tab1NextFlag is zero. The same product-type setup as above is applied,
                        // but the file list tab is skipped and the detected Thunderbird location
                        // is scanned directly.
                        if (strProductType == "2")
                        {
                            ActLic.Enabled = false;
                            ActLic.Hidden = true;
                            this.SetWindowTitle(Constants.STANDARD_PRODUCTNAME);
                            try
                            {
                                // Same item stripping as the earlier block, logged under its own
                                // tag (VC.NBC.002).
                                foreach (var z in Tab4PopupExportType1.ItemTitles())
                                {
                                    if (z == "Office365")
                                    {
                                        Tab4PopupExportType.RemoveItem("Office365");
                                    }
                                    if (z == "IMAP")
                                    {
                                        Tab4PopupExportType.RemoveItem("IMAP");
                                    }
                                    if (z == "PDF")
                                    {
                                        Tab4PopupExportType.RemoveItem("PDF");
                                    }
                                    if (z == "DOC")
                                    {
                                        Tab4PopupExportType.RemoveItem("DOC");
                                    }
                                    if (z == "DOCX")
                                    {
                                        Tab4PopupExportType.RemoveItem("DOCX");
                                    }
                                    if (z == "TXT")
                                    {
                                        Tab4PopupExportType.RemoveItem("TXT");
                                    }
                                }
                            }
                            catch (Exception e912)
                            {
                                string sBigDisplayError = String.Format("{0} exception caught", e912);
                                Log.WriteErrorLog(" " + sBigDisplayError + " in VC.NBC.002");
                            }
                            // In this route the popup switch comes after the removals, the reverse
                            // of the order above. Both routes end with the usual popup shown at
                            // its first entry.
                            Tab4PopupExportType1.Hidden = true;
                            Tab4PopupExportType.Hidden = false;
                            Tab4PopupExportType.SelectItem(0);
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";
                        }
                        else if (strProductType == "3")
                        {
                            ActLic.Enabled = false;
                            ActLic.Hidden = true;
                            this.SetWindowTitle(Constants.PRO_PRODUCTNAME);
                            Tab4PopupExportType1.Hidden = true;
                            Tab4PopupExportType.Hidden = false;
                            Tab4PopupExportType.SelectItem(0);
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";
                        }
                        else
                        {
                            ActLic.Enabled = true;
                            ActLic.Hidden = false;
                            this.SetWindowTitle(Constants.PRODUCTNAMEDEMO);
                            Tab4PopupExportType1.Hidden = true;
                            Tab4PopupExportType.Hidden = false;
                            Tab4PopupExportType.SelectItem(0);
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";
                        }

                        // When strThunderBPath is the marker "Not Found", only the alert is shown.
                        // The click ends on the first tab with no list changes and no scan
                        // started.
                        if (strThunderBPath == "Not Found")
                        {
                            NSAlert alertBox = new NSAlert
                            {

                                AlertStyle = NSAlertStyle.Warning,
                                MessageText = "Thunderbird installation location was not found. Please select Thunderbird file/ folder yourself.",
                                Icon = NSImage.ImageNamed(NSImageName.Caution)
                            };

                            // RunModal blocks until the alert is dismissed; the method then leaves
                            // through the return after this branch.
                            alertBox.RunModal();

                        }
                        else
                        {

                            // Disabling Next before the worker starts keeps another click from
                            // starting a second scan on this step.
                            NextButton.Enabled = false;
                            Tab3WaitCursor.Hidden = false;
                            Tab2ShowBusyCursor();
                            Tab3StopButton.Enabled = true;
                            // Earlier picks are discarded and the scan input becomes a single
                            // entry, the detected path with "_D" appended. For example,
                            // /x/Profiles becomes /x/Profiles_D.
                            inputList.Clear();
                            Tab2TableUDataSourceObj.Tab2TableUList.Clear();
                            this.Tab2TableU.ReloadData();
                            string strBackFolder = strThunderBPath + "_D";
                            inputList.Add(strBackFolder);
                            // Jumps straight to the tab at index 2, the scan step, bypassing the
                            // file list tab.
                            NSTabViewItem Tab3obj = TabView.Item(2);
                            TabView.Select(Tab3obj);
                            //Back button enable
                            BackButton.Enabled = true;
                            BackButton.Hidden = false;
                            StopButton.Enabled = true;
                            StopButton.Hidden = true;
                            NextButton.Enabled = false;
                            NextButton.Hidden = false;
                            NextButton.Title = "Next";
                            // The wait text is set before the worker starts, so the scan tab shows
                            // it right away.
                            this.Tab3WaitMessage2.StringValue = "Scanning is in progress";
                            this.Tab3WaitMessage.StringValue = " ";
                            // The scan runs in bkThreadTab1Next_DoWork on a thread-pool thread.
                            // This handler returns right after RunWorkerAsync and does not wait
                            // for the scan to finish.
                            BackgroundWorker xThread = new BackgroundWorker();
                            xThread.DoWork += new DoWorkEventHandler(bkThreadTab1Next_DoWork);
                            xThread.RunWorkerAsync();
                        }
                    }
                    // Every first-tab click ends here, whichever branch ran, so the checks for
                    // later tabs are never reached in the same click.
                    return;
                }
            }
            catch (Exception e1)
            {
                // Any failure in the first-tab step undoes the busy state it may have set, hiding
                // the busy cursor and re-enabling Next, before it logs and shows the exception
                // text.
                Tab2StopBusyCursor();
                NextButton.Enabled = true;
                string sBigDisplayError = String.Format("{0} exception caught", e1);
                Log.WriteErrorLog(" " + sBigDisplayError + " in VC.NextButtonClick01 func");
                NSAlert alertBox = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = sBigDisplayError
                };
                alertBox.RunModal();
                return;
            }
            try
            {
                // Second tab: the file table needs at least one row before scanning starts.
                if (TabView.Selected == Tab2)
                {
                    // With no rows the user gets an alert and stays on this tab; nothing else
                    // changes.
                    if (Tab2TableUDataSourceObj.Tab2TableUList.Count == 0)
                    {
                        NSAlert alertBox = new NSAlert
                        {
                            AlertStyle = NSAlertStyle.Warning,
                            MessageText = "You have not selected any files or folders.",
                            Icon = NSImage.ImageNamed(NSImageName.Caution)
                        };

                        alertBox.RunModal();
                    }
                    else
                    {
                        // Unlike the detected-path route above, inputList is not rebuilt here, so
                        // the scan uses inputList as it stands.
                        NextButton.Enabled = false;
                        Tab3WaitCursor.Hidden = false;
                        Tab2ShowBusyCursor();
                        Tab3StopButton.Enabled = true;

                        NSTabViewItem obj = TabView.Item(2);
                        TabView.Select(obj);
                        //Back button enable
                        BackButton.Enabled = true;
                        BackButton.Hidden = false;
                        StopButton.Enabled = true;
                        StopButton.Hidden = true;
                        NextButton.Enabled = false;
                        NextButton.Hidden = false;
                        NextButton.Title = "Next";
                        this.Tab3WaitMessage2.StringValue = "Scanning is in progress";
                        this.Tab3WaitMessage.StringValue = " ";
                        // Same scan worker as the detected-path route, started the same way; Back
                        // stays enabled while it runs.
                        BackgroundWorker xThread = new BackgroundWorker();
                        xThread.DoWork += new DoWorkEventHandler(bkThreadTab1Next_DoWork);
                        xThread.RunWorkerAsync();
                    }
                    // Returns whether or not the table was empty, so the later steps are not
                    // evaluated for this click.
                    return;
                } //Tab2 end
            }
            catch (Exception e1)
            {
                // Same recovery as the first-tab catch, logged under the same VC.NextButtonClick01
                // tag.
                Tab2StopBusyCursor();
                NextButton.Enabled = true;
                string sBigDisplayError = String.Format("{0} exception caught", e1);
                Log.WriteErrorLog(" " + sBigDisplayError + " in VC.NextButtonClick01 func");
                NSAlert alertBox = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = sBigDisplayError
                };
                alertBox.RunModal();
                return;
            }

            try
            {
                // Runs for any tab that gets this far, before the third- and fourth-tab checks.
                // For file targets it shows the destination and option boxes and hides every
                // account field; for the five online targets nothing changes here. Any exception,
                // for instance from reading the selected item, is only logged, and the step
                // continues.
                try
                {
                    if (Tab4PopupExportType.SelectedItem.Title != "IMAP" &&
                        Tab4PopupExportType.SelectedItem.Title != "Gmail" &&
                        Tab4PopupExportType.SelectedItem.Title != "Outlook.com" &&
                        Tab4PopupExportType.SelectedItem.Title != "Yahoo" &&
                        Tab4PopupExportType.SelectedItem.Title != "Office365")
                    {
                        Tab4Box2.Hidden = false;
                        Tab4Box2DestText.Hidden = false;
                        Tab4Box2DestEdit.Hidden = false;
                        Tab4Box2DestBrowseButton.Hidden = false;
                        Tab4Box3.Hidden = false;
                        Tab4Box3C2.Hidden = false;
                        Tab4Box3Text.Hidden = false;
                        Tab4Box4.Hidden = true;
                        Tab4Box4EditEmail.Hidden = true;
                        Tab4Box4EditPassword.Hidden = true;
                        Tab4Box4TeaxPass.Hidden = true;
                        Tab4Box4TextEmail.Hidden = true;
                        Tab4Box4Text.Hidden = true;
                        Tab4Box4TextHost.Hidden = true;
                        Tab4Box4EditHost.Hidden = true;
                        Tab4Box4TextPort.Hidden = true;
                        Tab4Box4EditPort.Hidden = true;
                    }
                }
                catch (Exception ex)
                {
                    string sBigDisplayError = String.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + sBigDisplayError + " in VC.NBC0801");
                }
                // Third tab: the four lists are cleared before GetSelectedItems walks nodeTree, so
                // each click rebuilds the selection from the tree's current state. The count of
                // inputListFin afterwards decides whether the step can advance.
                if (TabView.Selected == Tab3)
                {
                    //Getting list of selected items
                    inputListFin.Clear();
                    inputListDestNameFin.Clear();
                    inputListFinRoot.Clear();
                    inputListFinSuperRoot.Clear();
                    GetSelectedItems(nodeTree);
                    // A count of zero means nothing was collected from the tree, and the user
                    // stays on the scan tab.
                    if (inputListFin.Count <= 0)
                    {
                        NSAlert alertBox = new NSAlert
                        {
                            AlertStyle = NSAlertStyle.Warning,
                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                            MessageText = "You have not selected any files or folders."
                        };
                        alertBox.RunModal();
                    }
                    else
                    {
                        // Moves to the tab at index 3, the export options step, and renames Next
                        // to "Export" because the next click starts the export.
                        NSTabViewItem Tab4obj = TabView.Item(3);
                        TabView.Select(Tab4obj);
                        //Back button enable
                        BackButton.Enabled = true;
                        BackButton.Hidden = false;
                        StopButton.Hidden = true;
                        NextButton.Enabled = true;
                        NextButton.Hidden = false;
                        NextButton.Title = "Export";
                    }
                    // Ends the click whether or not any items were found.
                    return;
                }
            }
            catch (Exception e2)
            {
                // Logged as VC.NextButtonClick02; this catch shows the alert but leaves the cursor
                // and the Next button as they are.
                string sBigDisplayError = String.Format("{0} exception caught", e2);
                Log.WriteErrorLog(" " + sBigDisplayError + " in VC.NextButtonClick02 func");
                NSAlert alertBox = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = sBigDisplayError
                };
                alertBox.RunModal();
                return;
            }
            try
            {
                // Fourth tab: validates the fields the chosen target needs, then commits to the
                // export and starts the worker.
                if (TabView.Selected == Tab4)
                {
                    // The results table of the last tab is emptied and rebound to its data source
                    // with a fresh delegate before validation, so even a click that fails
                    // validation leaves it empty.
                    Tab5DataSourceObj.Tab5TableUList.Clear();
                    this.Tab5TableU.DataSource = Tab5DataSourceObj;
                    this.Tab5TableU.Delegate = new Tab5TableUDelegate(Tab5DataSourceObj);
                    this.Tab5TableU.ReloadData();

                    // Targets are checked top to bottom, and the first empty field is reported.
                    // IMAP needs email, password, host and port; Gmail and Yahoo need email and
                    // password; Outlook.com and Office365 need only the email; any other title
                    // needs a destination path. Each failed check alerts and returns before any
                    // export state is reset.
                    if(Tab4PopupExportType.SelectedItem.Title == "IMAP")
                    {
                        if (Tab4Box4EditEmail.StringValue.Length == 0)
                        {
                            NSAlert alertBox = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "You have not entered IMAP email address."
                            };
                            alertBox.RunModal();
                            return;
                        }
                        if (Tab4Box4EditPassword.StringValue.Length == 0)
                        {
                            NSAlert alertBox = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "You have not entered IMAP password."
                            };
                            alertBox.RunModal();
                            return;
                        }
                        if (Tab4Box4EditHost.StringValue.Length == 0)
                        {
                            NSAlert alertBox = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "You have not entered IMAP host."
                            };
                            alertBox.RunModal();
                            return;
                        }
                        if (Tab4Box4EditPort.StringValue.Length == 0)
                        {
                            NSAlert alertBox = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "You have not entered IMAP port."
                            };
                            alertBox.RunModal();
                            return;
                        }
                        IMAPEmail = Tab4Box4EditEmail.StringValue.Trim();
                        IMAPPass = Tab4Box4EditPassword.StringValue.Trim();
                        IMAPHost = Tab4Box4EditHost.StringValue.Trim();
                        IMAPPort = Tab4Box4EditPort.StringValue.Trim();
                    }
                    else if(Tab4PopupExportType.SelectedItem.Title == "Gmail")
                    {
                        if (Tab4Box4EditEmail.StringValue.Length == 0)
                        {
                            NSAlert alertBox = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "You have not entered Gmail login id."
                            };
                            alertBox.RunModal();
                            return;
                        }
                        if (Tab4Box4EditPassword.StringValue.Length == 0)
                        {
                            NSAlert alertBox = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "You have not entered Gmail password."
                            };
                            alertBox.RunModal();
                            return;
                        }
                        // Gmail checks only email and password; host and port are still copied
                        // from their fields even if they are empty.
                        IMAPEmail = Tab4Box4EditEmail.StringValue.Trim();
                        IMAPPass = Tab4Box4EditPassword.StringValue.Trim();
                        IMAPHost = Tab4Box4EditHost.StringValue.Trim();
                        IMAPPort = Tab4Box4EditPort.StringValue.Trim();
                    }
                    else if(Tab4PopupExportType.SelectedItem.Title == "Outlook.com")
                    {
                        if (Tab4Box4EditEmail.StringValue.Length == 0)
                        {
                            NSAlert alertBox = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "You have not entered Outlook.com login id."
                            };
                            alertBox.RunModal();
                            return;
                        }
                        IMAPEmail = Tab4Box4EditEmail.StringValue.Trim();
                        // Outlook.com and Office365 ask for no password, and an empty one is
                        // stored. These two targets run on the Graph worker below rather than the
                        // IMAP one.
                        IMAPPass = "";
                        IMAPHost = Tab4Box4EditHost.StringValue.Trim();
                        IMAPPort = Tab4Box4EditPort.StringValue.Trim();
                    }
                    else if(Tab4PopupExportType.SelectedItem.Title == "Yahoo")
                    {
                        if (Tab4Box4EditEmail.StringValue.Length == 0)
                        {
                            NSAlert alertBox = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "You have not entered Yahoo login id."
                            };
                            alertBox.RunModal();
                            return;
                        }
                        if (Tab4Box4EditPassword.StringValue.Length == 0)
                        {
                            NSAlert alertBox = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "You have not entered Yahoo password."
                            };
                            alertBox.RunModal();
                            return;
                        }
                        IMAPEmail = Tab4Box4EditEmail.StringValue.Trim();
                        IMAPPass = Tab4Box4EditPassword.StringValue.Trim();
                        IMAPHost = Tab4Box4EditHost.StringValue.Trim();
                        IMAPPort = Tab4Box4EditPort.StringValue.Trim();
                    }
                    else if(Tab4PopupExportType.SelectedItem.Title == "Office365")
                    {
                        if (Tab4Box4EditEmail.StringValue.Length == 0)
                        {
                            NSAlert alertBox = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "You have not entered Office365 login id."
                            };
                            alertBox.RunModal();
                            return;
                        }
                        IMAPEmail = Tab4Box4EditEmail.StringValue.Trim();
                        IMAPPass = "";
                        IMAPHost = Tab4Box4EditHost.StringValue.Trim();
                        IMAPPort = Tab4Box4EditPort.StringValue.Trim();
                    }
                    else
                    {
                        // File targets only need the destination field to be non-empty here; the
                        // folder actually used below is built from strDestFilePathTab3.
                        if (Tab4DestPathField.StringValue.Length == 0)
                        {
                            NSAlert alertBox = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "You have not selected destination path."
                            };
                            alertBox.RunModal();
                            return;
                        }
                    }

                    //Going to next tab (Main bit here)
                    NSTabViewItem Tab5obj = TabView.Item(4);
                    // From here on the export is committed. The tab at index 4 shows progress,
                    // Back is disabled and Next hidden, and Stop is shown, so the run can be
                    // stopped but not navigated away from.
                    TabView.Select(Tab5obj);
                    FirstProgressBar.Hidden = false;
                    FirstProgressBar.StartAnimation(this);
                    BackButton.Enabled = false;
                    BackButton.Hidden = false;
                    StopButton.Hidden = false;
                    StopButton.Enabled = true;
                    NextButton.Enabled = false;
                    NextButton.Hidden = true;
                    // Counters, progress displays, status text and StopFlag start from zero or
                    // false for every export run.
                    iFileCount = 0;
                    iFileCountVirtual = 0;
                    Tab5ProgressBar.DoubleValue = 0;
                    Tab5FileCount.DoubleValue = 0;
                    Tab5StatusText.StringValue = "";
                    IntermediateProgress = 0;
                    //SelectedExportType
                    GetSelectedExportType();
                    // bDefaultFolder and bTab4PdfAttFlag are true only when their checkbox state
                    // is On; Off and Mixed both give false.
                    if (Tab3DefaultFolder.State == NSCellStateValue.On)
                    {
                        bDefaultFolder = true;
                    }
                    else
                    {
                        bDefaultFolder = false;
                    }
                    if (Tab4PdfAtt.State == NSCellStateValue.On)
                    {
                        bTab4PdfAttFlag = true;
                    }
                    else
                    {
                        bTab4PdfAttFlag = false;
                    }
                    // The naming choice is stored as the popup's zero-based index.
                    // IndexOfSelectedItem is -1 when nothing is selected, and the cast keeps that
                    // value.
                    SelectedNamingCon = (int)Tab4PopupNameCon.IndexOfSelectedItem;
                    StopFlag = false;
                    // The subfolder name is entry 15 of DateTime.Now.GetDateTimeFormats(), the
                    // list of the current culture's standard formats, so its shape depends on the
                    // culture. Each run gets a subfolder under strDestFilePathTab3 named from the
                    // current date and time in that format.
                    string strToday = System.DateTime.Now.GetDateTimeFormats()[15];
                    strDestFilePath = strDestFilePathTab3 + "/" + strToday;
                    // Only file targets get a folder on disk. The five online targets keep
                    // strDestFilePath as built, but no folder is created for them.
                    if (Tab4PopupExportType.SelectedItem.Title != "IMAP" &&
                        Tab4PopupExportType.SelectedItem.Title != "Gmail" &&
                        Tab4PopupExportType.SelectedItem.Title != "Outlook.com" &&
                        Tab4PopupExportType.SelectedItem.Title != "Yahoo" &&
                        Tab4PopupExportType.SelectedItem.Title != "Office365")
                    {
                        try
                        {
                            Directory.CreateDirectory(strDestFilePath);
                        }
                        catch (Exception e3)
                        {
                            // If the dated folder cannot be created, the export falls back to the
                            // base folder itself rather than aborting; the failure is only logged.
                            string sBigDisplayError = String.Format("{0} exception caught", e3);
                            Log.WriteErrorLog(" " + sBigDisplayError + " in VC.NextButtonClick03 func");
                            strDestFilePath = strDestFilePathTab3;
                        }
                    }
                    // The display path copies the final path, including the fallback above when it
                    // applied.
                    strDestFilePathForDisplay = strDestFilePath;
                    HideXButton();
                    
                    // BackgroundWorker runs the chosen handler on a thread-pool thread, and this
                    // method returns right away with the UI in its running state.
                    BackgroundWorker xThread = new BackgroundWorker();
                    // Outlook.com and Office365 use the Graph worker. Every other target, file or
                    // IMAP, uses the general export worker.
                    if (Tab4PopupExportType.SelectedItem.Title == "Outlook.com" || Tab4PopupExportType.SelectedItem.Title == "Office365")
                    {
                        xThread.DoWork += new DoWorkEventHandler(bkThreadTab4Next_DoWorkGraph);
                    }
                    else
                    {
                        xThread.DoWork += new DoWorkEventHandler(bkThreadTab4Next_DoWork);
                    }
                    xThread.RunWorkerAsync();
                }
            }
            catch (Exception e3)
            {
                // On any failure in this step the progress bar is hidden and the exception text is
                // shown. The selected tab and the button states set above are left as they are.
                HideFirstProgressBar();
                string sBigDisplayError = String.Format("{0} exception caught", e3);
                Log.WriteErrorLog(" " + sBigDisplayError + " in VC.NextButtonClick04 func");
                NSAlert alertBox = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = sBigDisplayError
                };
                alertBox.RunModal();
            }
        }

        #endregion
    }
}
