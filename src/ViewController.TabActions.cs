/*
 * Handles the button, radio and popup actions of the main window's tabs, covering source
 * selection, input list editing, export-type options and stop and report buttons. The radio
 * handlers set Tab1NextFlag (0, 1 or 2), which the export-type popup reads to choose its popup and
 * option text, and which the add-files handler reads to choose its file filter. Chosen inputs go
 * into two parallel lists, inputList and Tab2TableUDataSourceObj.Tab2TableUList, which every add
 * and remove path changes together so that row N of the table matches entry N of inputList. The
 * stop handlers only set flags after the user confirms. Most handlers catch exceptions, write them
 * to Log and show them in an alert.
 */
using System;
using System.IO;
using System.Diagnostics;
using Aspose.Email.Storage.Mbox;
using Foundation;
using AppKit;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Rebuilds the export-options area each time the export-type popup changes: it first puts
        /// every control in its default state (destination and options boxes shown, account box,
        /// PDF option and default-folder control hidden), then shows or hides controls and sets the
        /// description for the selected title. For example, choosing "Gmail" hides the destination
        /// box and shows the account box with email and password but no host or port, while "EML"
        /// keeps the default layout, enables Tab4PopupNameCon and sets the .eml description.
        /// </summary>
        [Action("PopupExportTypeClick:")]
        partial void PopupExportTypeClick(NSObject sender)
        {
            // Any exception is written to the error log only; no alert is shown.
            try
            {
                // The default layout is set first so that no control stays visible from the
                // previous selection before the per-title branches change it.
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
                Tab4PdfAtt.Hidden = true;
                Tab3DefaultFolder.Hidden = true;

                // A Tab1NextFlag of 2 is set by Tab1UserSelection with tag "2"; in that mode the
                // second popup, Tab4PopupExportType1, decides the options. Every other value reads
                // Tab4PopupExportType.
                if (Tab1NextFlag != 2)
                {
                    // PST, CSV and MBOX disable Tab4PopupNameCon. The account titles below leave
                    // its Enabled state unchanged, and any title not named here enables it.
                    if (Tab4PopupExportType.SelectedItem.Title == "PST")
                    {
                        Tab4PopupNameCon.Enabled = false;
                    }
                    else if (Tab4PopupExportType.SelectedItem.Title == "CSV" || Tab4PopupExportType.SelectedItem.Title == "MBOX")
                    {
                        Tab4PopupNameCon.Enabled = false;
                    }
                    else if (Tab4PopupExportType.SelectedItem.Title == "IMAP")
                    {                        
                        // IMAP is the only title that shows the host and port fields as well as
                        // email and password, because a generic IMAP server must be given by
                        // address.
                        Tab4Box2.Hidden = true;
                        Tab4Box2DestText.Hidden = true;
                        Tab4Box2DestEdit.Hidden = true;
                        Tab4Box2DestBrowseButton.Hidden = true;
                        Tab4Box3.Hidden = true;
                        Tab4Box3C2.Hidden = true;
                        Tab4Box3Text.Hidden = true;
                        Tab4Box4.Hidden = false;
                        Tab4Box4Text.Hidden = false;
                        // The account box heading changes with the title, so it is set on each
                        // branch that shows the box.
                        Tab4Box4Text.StringValue = "Enter IMAP account details";
                        Tab4Box4EditEmail.Hidden = false;
                        Tab4Box4EditPassword.Hidden = false;
                        Tab4Box4TeaxPass.Hidden = false;
                        Tab4Box4TextEmail.Hidden = false;
                        Tab4Box4TextHost.Hidden = false;
                        Tab4Box4EditHost.Hidden = false;
                        Tab4Box4TextPort.Hidden = false;
                        Tab4Box4EditPort.Hidden = false;
						Tab3DefaultFolder.Hidden = false;
                    }
                    else if (Tab4PopupExportType.SelectedItem.Title == "Gmail")
                    {
                        // Gmail and Yahoo show email and password fields but hide host and port.
                        Tab4Box2.Hidden = true;
                        Tab4Box2DestText.Hidden = true;
                        Tab4Box2DestEdit.Hidden = true;
                        Tab4Box2DestBrowseButton.Hidden = true;
                        Tab4Box3.Hidden = true;
                        Tab4Box3C2.Hidden = true;
                        Tab4Box3Text.Hidden = true;
                        Tab4Box4.Hidden = false;
                        Tab4Box4Text.Hidden = false;
                        Tab4Box4Text.StringValue = "Enter Gmail account details";
                        Tab4Box4EditEmail.Hidden = false;
                        Tab4Box4EditPassword.Hidden = false;
                        Tab4Box4TeaxPass.Hidden = false;
                        Tab4Box4TextEmail.Hidden = false;
                        Tab4Box4TextHost.Hidden = true;
                        Tab4Box4EditHost.Hidden = true;
                        Tab4Box4TextPort.Hidden = true;
                        Tab4Box4EditPort.Hidden = true;
						Tab3DefaultFolder.Hidden = false;
                    }
                    else if (Tab4PopupExportType.SelectedItem.Title == "Outlook.com")
                    {
                        // Outlook.com and Office365 show only the email field; password, host and
                        // port stay hidden.
                        Tab4Box2.Hidden = true;
                        Tab4Box2DestText.Hidden = true;
                        Tab4Box2DestEdit.Hidden = true;
                        Tab4Box2DestBrowseButton.Hidden = true;
                        Tab4Box3.Hidden = true;
                        Tab4Box3C2.Hidden = true;
                        Tab4Box3Text.Hidden = true;
                        Tab4Box4.Hidden = false;
                        Tab4Box4Text.Hidden = false;
                        Tab4Box4Text.StringValue = "Enter Outlook.com account details";
                        Tab4Box4EditEmail.Hidden = false;
                        Tab4Box4EditPassword.Hidden = true;
                        Tab4Box4TeaxPass.Hidden = true;
                        Tab4Box4TextEmail.Hidden = false;
                        Tab4Box4TextHost.Hidden = true;
                        Tab4Box4EditHost.Hidden = true;
                        Tab4Box4TextPort.Hidden = true;
                        Tab4Box4EditPort.Hidden = true;
						Tab3DefaultFolder.Hidden = false;
                    }
                    else if (Tab4PopupExportType.SelectedItem.Title == "Yahoo")
                    {
                        Tab4Box2.Hidden = true;
                        Tab4Box2DestText.Hidden = true;
                        Tab4Box2DestEdit.Hidden = true;
                        Tab4Box2DestBrowseButton.Hidden = true;
                        Tab4Box3.Hidden = true;
                        Tab4Box3C2.Hidden = true;
                        Tab4Box3Text.Hidden = true;
                        Tab4Box4.Hidden = false;
                        Tab4Box4Text.Hidden = false;
                        Tab4Box4Text.StringValue = "Enter Yahoo account details";
                        Tab4Box4EditEmail.Hidden = false;
                        Tab4Box4EditPassword.Hidden = false;
                        Tab4Box4TeaxPass.Hidden = false;
                        Tab4Box4TextEmail.Hidden = false;
                        Tab4Box4TextHost.Hidden = true;
                        Tab4Box4EditHost.Hidden = true;
                        Tab4Box4TextPort.Hidden = true;
                        Tab4Box4EditPort.Hidden = true;
						Tab3DefaultFolder.Hidden = false;
                    }
                    else if (Tab4PopupExportType.SelectedItem.Title == "Office365")
                    {
                        Tab4Box2.Hidden = true;
                        Tab4Box2DestText.Hidden = true;
                        Tab4Box2DestEdit.Hidden = true;
                        Tab4Box2DestBrowseButton.Hidden = true;
                        Tab4Box3.Hidden = true;
                        Tab4Box3C2.Hidden = true;
                        Tab4Box3Text.Hidden = true;
                        Tab4Box4.Hidden = false;
                        Tab4Box4Text.Hidden = false;
                        Tab4Box4Text.StringValue = "Enter Office365 account details";
                        Tab4Box4EditEmail.Hidden = false;
                        Tab4Box4EditPassword.Hidden = true;
                        Tab4Box4TeaxPass.Hidden = true;
                        Tab4Box4TextEmail.Hidden = false;
                        Tab4Box4TextHost.Hidden = true; 
                        Tab4Box4EditHost.Hidden = true;
                        Tab4Box4TextPort.Hidden = true;
                        Tab4Box4EditPort.Hidden = true;
						Tab3DefaultFolder.Hidden = false;
                    }
                    else
                    {
                        // Reached for titles such as EML, EMLX, MSG, HTML, MHT, PDF, DOC, DOCX and
                        // TXT, which are the only ones that enable Tab4PopupNameCon.
                        Tab4PopupNameCon.Enabled = true;
                    }

                    // Sets the one-line description for the selected title. A title not listed in
                    // the cases leaves the previous description in place.
                    switch(Tab4PopupExportType.SelectedItem.Title)
                    {                        
                        case "PST":
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";
                            break;

                        case "EML":
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .eml file.";
                            break;

                        case "EMLX":
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .emlx file.";
                            break;

                        case "MSG":
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .msg file.";
                            break;

                        case "MBOX":
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .mbox file.";
                            break;

                        case "HTML":
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .html file.";
                            break;

                        case "MHT":
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .mht file.";
                            break;

                        case "CSV":
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .csv file.";
                            break;

                        case "PDF":
                            Tab4ExportOptionDesc.StringValue = "It exports messages as .pdf file.";
                            break;

                        case "IMAP":
                            Tab4ExportOptionDesc.StringValue = "It exports messages for IMAP mail client.";
                            break;

                        case "DOC":
                            Tab4ExportOptionDesc.StringValue = "It exports messages as Microsoft word's doc file.";
                            break;

                        case "DOCX":
                            Tab4ExportOptionDesc.StringValue = "It exports messages as Microsoft word's docs file.";
                            break;

                        case "TXT":
                            Tab4ExportOptionDesc.StringValue = "It exports messages for text file.";
                            break;

                        case "Gmail":
                            Tab4ExportOptionDesc.StringValue = "It exports messages to gmail account.";
                            break;

                        case "Outlook.com":
                            Tab4ExportOptionDesc.StringValue = "It exports messages to outlook.com mail account.";
                            break;

                        case "Yahoo":
                            Tab4ExportOptionDesc.StringValue = "It exports messages to yahoo mail account.";
                            break;

                        case "Office365":
                            Tab4ExportOptionDesc.StringValue = "It exports messages to Office365 mail account.";
                            break;
                    }

                }
                else
                {
                    // In this mode all three branches disable Tab4PopupNameCon, so it is disabled
                    // whatever title is chosen.
                    if (Tab4PopupExportType1.SelectedItem.Title == "PST")
                    {
                        Tab4PopupNameCon.Enabled = false;
                    }
                    else if (Tab4PopupExportType1.SelectedItem.Title == "ICS")
                    {
                        Tab4PopupNameCon.Enabled = false;
                    }
                    else
                    {
                        Tab4PopupNameCon.Enabled = false;
                    }

                    // PST gets its own description; every other title shares one text, since the
                    // output type follows the input file type.
                    if (Tab4PopupExportType1.SelectedItem.Title == "PST")
                    {
                        Tab4ExportOptionDesc.StringValue = "It exports data as .pst file.";
                    }
                    else
                    {
                        Tab4ExportOptionDesc.StringValue = "It exports data as .vcf or .ics file based on input file type.";
                    }
                }

                // This check reads the first popup even when Tab1NextFlag is 2. The PDF attachment
                // option was hidden in the reset above, so it appears only while "PDF" is the
                // selected title.
                if(Tab4PopupExportType.SelectedItem.Title == "PDF")
                {   
                    Tab4PdfAtt.Hidden = false;
                    Tab4PdfAtt.Enabled = true;
                }
            }
            catch (Exception e)
            {
                // The exception's full ToString() text, with its stack trace, goes into the
                // message, and the method name is added so the log entry shows its source.
                string msg = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + msg + " in PopupExportTypeClick func");
            }
        }        

        /// <summary>
        /// One button does two jobs, chosen by its current title: "Stop" asks for confirmation and
        /// then sets StopFlag, and "Show Report" opens the saving log file. Any other title does
        /// nothing.
        /// </summary>
        [Action("StopButtonClick:")]
        partial void StopButtonClick(NSObject sender)
        {
            try
            {
                if (StopButton.Title == "Stop")
                {
                    // Modal confirmation; RunModal blocks until the user picks a button.
                    NSAlert alert = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "Are you sure, you want to stop ?",
                        Icon = NSImage.ImageNamed(NSImageName.StatusWarning),
                        MessageText = "Aborted"
                    };
                    alert.AddButton("Ok");
                    alert.AddButton("Cancel");
                    // Buttons are numbered in the order they were added, so "Ok" maps to
                    // NSAlertButtonReturn.First; the enum value is cast down to nint to match the
                    // RunModal return type.
                    if (alert.RunModal() == (nint)(long)NSAlertButtonReturn.First)
                    {
                        // Only a confirmed "Ok" sets the flag; choosing "Cancel" leaves StopFlag
                        // unchanged.
                        StopFlag = true;
                    }
                }
                else if (StopButton.Title == "Show Report")
                {
                    // The report file lives in the Desktop log folder. Process.Start hands
                    // the path to the system to open.
                    Process.Start(new ProcessStartInfo(Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "/TalsaTix/TBConverter/SavingLog.txt") { UseShellExecute = true });
                }         
            }
            catch (Exception e)
            {
                string msg = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + msg + " in VC.T4StopButtonClick func");
            }
        }

        /// <summary>
        /// Opens Constants.SUPPORTURL through the shell so the system's default handler opens it.
        /// Failures are logged without an alert.
        /// </summary>
        [Action("SuportBottonClick:")]
        void SuportBottonClick(Foundation.NSObject sender)
        {
            try
            {
                Process.Start(new ProcessStartInfo(Constants.SUPPORTURL) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                string msg = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + msg + " in VC.SuportBottonClick func");
            }
        }


        /// <summary>
        /// Handles the two email-source radio buttons, told apart by their Tag. Tag 1 sets
        /// Tab1NextFlag and Tab1RadioSet2FlagCur to 0, and tag 2 sets both to 1. Any other tag
        /// leaves them unchanged.
        /// </summary>
        [Action("Tab1Email1Radio:")]
        partial void Tab1Email1Radio(NSObject sender)
        {
            // The sender must be an NSButton; otherwise the cast gives null and reading Tag
            // throws, and this method has no catch.
            var senderButton = sender as NSButton;
            Tab1EmailFlag = senderButton.Tag.ToString();
			if (Tab1EmailFlag == "1")
			{
				Tab1NextFlag = 0;
				Tab1RadioSet2FlagCur = 0;
			}
			if (Tab1EmailFlag == "2")
			{
				Tab1NextFlag = 1;
                Tab1RadioSet2FlagCur = 1;
            }
			// Tab1Radio2ChangeFlag is 1 when the choice differs from the last click's. For
			// example, prev 0 and a tag-2 click give cur 1, so the flag becomes 1; a second tag-2
			// click then gives 0.
			if (Tab1RadioSet2FlagPrev == Tab1RadioSet2FlagCur)
            {
                Tab1Radio2ChangeFlag = 0;
            }
			else
			{
				Tab1Radio2ChangeFlag = 1;
			}
			// Storing cur as prev makes the next click compare against this one.
			Tab1RadioSet2FlagPrev = Tab1RadioSet2FlagCur;
		}

        /// <summary>
        /// Lets the user choose several files, which are added to inputList and the table in the
        /// same order. Directories cannot be chosen.
        /// </summary>
        [Action("Tab1Email2SelectFileClick:")]
        partial void Tab1Email2SelectFileClick(NSObject sender)
        {
            try
            {
                // NSOpenPanel.OpenPanel returns a new panel, so the options set here do not carry
                // over from other handlers.
                var openPanel = NSOpenPanel.OpenPanel;
                openPanel.CanChooseFiles = true;
                openPanel.AllowsMultipleSelection = true;
                openPanel.CanChooseDirectories = false;

                // A RunModal result of 1 is the OK response. Cancel skips every change, including
                // the table rebind.
                if (openPanel.RunModal() == 1)
                {
                    var urls = openPanel.Urls;
                    int vErr = 0;
                    
                    // Each URL's path is checked against inputList before it is added, so picking
                    // the same file twice, in one panel or across clicks, adds it only once.
                    foreach (var url in urls)
                    {
                        String path = url.Path;
                        // Both lists are added to together, which keeps row indices of the table
                        // and inputList aligned for Tab2RemoveClick.
                        if (!FindFileInInputList(path))
                        {
                            inputList.Add(path);                          
                            Tab2TableUDataSourceObj.Tab2TableUList.Add(new Tab2TableU(path));
                        }
                    }
                    if (vErr == 1)
                    {
                        new NSAlert()
                        {
                            AlertStyle = NSAlertStyle.Warning,
                            Icon = NSImage.ImageNamed(NSImageName.StatusWarning),
                            MessageText = "Please add valid thunderbird file."
                        }.RunModal();
                    }
                    // The data source is set again and a new delegate is built around the same
                    // data source object before ReloadData, so the table redraws from the updated
                    // list.
                    Tab2TableU.DataSource = Tab2TableUDataSourceObj;
                    Tab2TableU.Delegate = new Tab2TableUDelegate(Tab2TableUDataSourceObj);
                    Tab2TableU.ReloadData();
                }

            }
            catch (NullReferenceException e)
            {
                // Each catch writes a different numbered label to the log so the entries show
                // which exception type was caught; all three also show the message in an alert.
                string msg = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + msg + " in VC.Tab1AddFilesClick01 func");
                new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.StatusWarning), MessageText = msg }.RunModal();
            }
            catch (ArgumentNullException e)
            {
                string msg = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + msg + " in VC.Tab1AddFilesClick02 func");
                new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.StatusWarning), MessageText = msg }.RunModal();
            }
            catch (Exception e)
            {
                string msg = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + msg + " in VC.Tab1AddFilesClick03 func");
                new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.StatusWarning), MessageText = msg }.RunModal();
            }
        }

        [Action("Tab1Email2SelectFolderClick:")]
        partial void Tab1Email2SelectFolderClick(NSObject sender)
        {
            
        }

        [Action("Tab1EmailSelection:")]
        partial void Tab1EmailSelection(NSObject sender)
        {
            
        }

        /// <summary>
        /// Handles the user-type radio pair, told apart by Tag. Tag "1" turns the email radios back
        /// on and sets Tab1NextFlag from whichever email radio is on; tag "2" sets Tab1NextFlag to
        /// 2 and disables both email radios and their labels.
        /// </summary>
        [Action("Tab1UserSelection:")]
        partial void Tab1UserSelection(NSObject sender)
        {
            // As in Tab1Email1Radio, the sender must be an NSButton or reading Tag throws.
            var senderButton = sender as NSButton;
            Tab1UserSelectionFlag = senderButton.Tag.ToString();
            
            // Tab1RadioSet1FlagCur records which button of this pair was picked, 0 or 1, for the
            // change check at the end.
            if(Tab1UserSelectionFlag == "1")
			{
                Tab1RadioSet1FlagCur = 0;
                // The button state is compared by its enum name. If neither email radio reports
                // "On", Tab1NextFlag and the email controls are left unchanged.
                if(Tab1Email1RadioButton.State.ToString() == "On")
				{
					// The first email option is enabled only when ThunderbirdInstallFlag is set;
					// the second email option is enabled in both cases.
					if (ThunderbirdInstallFlag)
					{
						Tab1Email1RadioButton.Enabled = true;
						Tab1Email1Label.Enabled = true;
						Tab1Email1Label2.Enabled = true;
					}
					else
					{
						Tab1Email1RadioButton.Enabled = false;
						Tab1Email1Label.Enabled = false;
						Tab1Email1Label2.Enabled = false;
					}

					// Gives the same value that Tab1Email1Radio sets for tag 1, so the flag stays
					// consistent whichever radio was clicked last.
					Tab1NextFlag = 0;
					Tab1Email2RadioButton.Enabled = true;
					Tab1Email2Label.Enabled = true;
					Tab1Email2Label2.Enabled = true;
					Tab1Email2Label3.Enabled = true;
				}
                else if (Tab1Email2RadioButton.State.ToString() == "On")
                {
                    // Matches Tab1Email1Radio's value for tag 2.
                    Tab1NextFlag = 1;
                    Tab1Email2RadioButton.Enabled = true;
                    Tab1Email2Label.Enabled = true;
                    Tab1Email2Label2.Enabled = true;
                    Tab1Email2Label3.Enabled = true;
					if (ThunderbirdInstallFlag)
					{
						Tab1Email1RadioButton.Enabled = true;
						Tab1Email1Label.Enabled = true;
						Tab1Email1Label2.Enabled = true;
					}
					else
					{
						Tab1Email1RadioButton.Enabled = false;
						Tab1Email1Label.Enabled = false;
						Tab1Email1Label2.Enabled = false;
					}
				}
			}
            // Tag "2" disables both email radios and all their labels, so they cannot be changed
            // while Tab1NextFlag is 2.
            if(Tab1UserSelectionFlag == "2")
			{ 
                Tab1RadioSet1FlagCur = 1;
                // Tab1NextFlag of 2 makes PopupExportTypeClick read the second export popup and
                // makes Tab2AddFilesClick limit the file types.
                Tab1NextFlag = 2; 
                Tab1Email1RadioButton.Enabled = false;
                Tab1Email2RadioButton.Enabled = false;

                Tab1Email1Label.Enabled = false;
                Tab1Email1Label2.Enabled = false;
                Tab1Email2Label.Enabled = false;
                Tab1Email2Label2.Enabled = false;
                Tab1Email2Label3.Enabled = false;
            }

            // Same change test as in Tab1Email1Radio: Tab1Radio1ChangeFlag is 1 only when the pick
            // differs from the previous call.
            if (Tab1RadioSet1FlagCur == Tab1RadioSet1FlagPrev)
            {
                Tab1Radio1ChangeFlag = 0;
            }
            else
            {
                Tab1Radio1ChangeFlag = 1;
            }
            Tab1RadioSet1FlagPrev = Tab1RadioSet1FlagCur;
        }
        

        /// <summary>
        /// Adds chosen files to the input list. Each path is opened as an Mbox storage before it is
        /// added, and any exception stops the loop and shows an alert, leaving earlier files from
        /// the same selection in the list.
        /// </summary>
        [Action("Tab2AddFilesClick:")]
        partial void Tab2AddFilesClick(NSObject sender)
        {
            try
            {
                var openPanel = NSOpenPanel.OpenPanel;
                openPanel.CanChooseFiles = true;
                openPanel.AllowsMultipleSelection = true;
                openPanel.CanChooseDirectories = false;
                openPanel.CanSelectHiddenExtension = true;
                openPanel.ShowsHiddenFiles = true;
                // The type filter applies only when Tab1NextFlag is 2, limiting the panel to csv
                // and ics files. In other modes any file can be chosen.
                string[] fileTypes = new string[2];
                if (Tab1NextFlag == 2)
                {
                    fileTypes[0] = "csv";
                    fileTypes[1] = "ics";
                    openPanel.AllowedFileTypes = fileTypes;
                }
                if (openPanel.RunModal() == 1)
                {
                    var urls = openPanel.Urls;
                    int vErr = 0;

                    foreach (var url in urls)
                    {
                        String path = url.Path;
						// The reader is built for every path, whatever its type, and disposed at
						// once; only opening the file matters here, and nothing is read from it.
						MboxLoadOptions opt = new MboxLoadOptions();
						MboxrdStorageReader reader = new MboxrdStorageReader(path, opt);
						reader.Dispose();
						// Duplicate paths are skipped, as in Tab1Email2SelectFileClick, and both
						// parallel lists grow together.
						if (!FindFileInInputList(path))
                        {
                            inputList.Add(path);                            

                            Tab2TableUDataSourceObj.Tab2TableUList.Add(new Tab2TableU(path));

                        }
                    }
                    if (vErr == 1)
                    {
                        new NSAlert()
                        {
                            AlertStyle = NSAlertStyle.Warning,
                            Icon = NSImage.ImageNamed(NSImageName.StatusWarning),
                            MessageText = "Please add valid thunderbird file."
                        }.RunModal();
                    }
                    // Rebinds and reloads the table so the newly added rows appear.
                    Tab2TableU.DataSource = Tab2TableUDataSourceObj;
                    Tab2TableU.Delegate = new Tab2TableUDelegate(Tab2TableUDataSourceObj);
                    Tab2TableU.ReloadData();
                }
            }
            catch (NullReferenceException e)
            {
                string msg = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + msg + " in VC.Tab1AddFilesClick01 func");
                new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.StatusWarning), MessageText = msg }.RunModal();
            }
			catch (ArgumentNullException e)
			{
				string msg = String.Format("{0} exception caught", e);
				Log.WriteErrorLog(" " + msg + " in VC.Tab1AddFilesClick02 func");
				new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.StatusWarning), MessageText = msg }.RunModal();
			}
			catch (Exception e)
			{
				string msg = String.Format("{0} exception caught", e);
				Log.WriteErrorLog(" " + msg + " in VC.Tab1AddFilesClick03 func");
				new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.StatusWarning), MessageText = msg }.RunModal();
			}
        }

        /// <summary>
        /// Adds chosen directories. Files cannot be picked here, and several folders can be chosen
        /// at once.
        /// </summary>
        [Action("Tab2AddFolderClick:")]
        partial void Tab2AddFolderClick(NSObject sender)
        {
            try
            {
                var openPanel = NSOpenPanel.OpenPanel;
                openPanel.CanChooseFiles = false;
                openPanel.AllowsMultipleSelection = true;
                openPanel.CanChooseDirectories = true;
                openPanel.CanSelectHiddenExtension = true;
                openPanel.ShowsHiddenFiles = true;
                if (openPanel.RunModal() == 1)
                {
                    var urls = openPanel.Urls;
                    foreach (var url in urls)
                    {
                        String path = url.Path;
                        String plainPath = path;
                        // Folder entries are stored in inputList with "_D" appended, while the
                        // table shows the plain path (plainPath). This keeps them apart from file
                        // entries, and the duplicate check below compares the suffixed form.
                        path += "_D";
                        if (!FindFileInInputList(path))
                        {
                            inputList.Add(path);
                            
                            Tab2TableUDataSourceObj.Tab2TableUList.Add(new Tab2TableU(plainPath));

                        }
                    }
                    // Rebinds and reloads the table after the folder entries are added.
                    Tab2TableU.DataSource = Tab2TableUDataSourceObj;
                    Tab2TableU.Delegate = new Tab2TableUDelegate(Tab2TableUDataSourceObj);
                    Tab2TableU.ReloadData();
                }
            }
            catch (NullReferenceException e)
            {
                string msg = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + msg + " in VC.Tab1AddFolderClick01 func");
                new NSAlert() { AlertStyle = NSAlertStyle.Warning, MessageText = msg, Icon = NSImage.ImageNamed(NSImageName.StatusWarning) }.RunModal();
            }
			catch (ArgumentNullException e)
			{
				string msg = String.Format("{0} exception caught", e);
				Log.WriteErrorLog(" " + msg + " in VC.Tab1AddFolderClick02 func");
				new NSAlert() { AlertStyle = NSAlertStyle.Warning, MessageText = msg, Icon = NSImage.ImageNamed(NSImageName.StatusWarning) }.RunModal();
			}
			catch (Exception e)
			{
				string msg = String.Format("{0} exception caught", e);
				Log.WriteErrorLog(" " + msg + " in VC.Tab1AddFolderClick03 func");
				new NSAlert() { AlertStyle = NSAlertStyle.Warning, MessageText = msg, Icon = NSImage.ImageNamed(NSImageName.StatusWarning) }.RunModal();
			}
        }

        /// <summary>
        /// Empties both parallel lists and reloads the table. The table list is cleared before the
        /// reload and inputList after it, and both end up empty.
        /// </summary>
        [Action("Tab2RemoveAllClick:")]
        partial void Tab2RemoveAllClick(NSObject sender)
        {
            try
            {
                Tab2TableUDataSourceObj.Tab2TableUList.Clear();
                Tab2TableU.DataSource = Tab2TableUDataSourceObj;
                Tab2TableU.Delegate = new Tab2TableUDelegate(Tab2TableUDataSourceObj);
                Tab2TableU.ReloadData();
                inputList.Clear();
            }
            catch (Exception e)
            {
                string msg = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + msg + " in VC.Tab1RemoveAllClick func");
                new NSAlert() { AlertStyle = NSAlertStyle.Warning, MessageText = msg, Icon = NSImage.ImageNamed(NSImageName.StatusWarning) }.RunModal();
            }
        }

        /// <summary>
        /// Removes every selected table row and the inputList entry at the same index. Folder
        /// entries are removed the same way, since their suffixed inputList entry sits at the row's
        /// index.
        /// </summary>
        [Action("Tab2RemoveClick:")]
        partial void Tab2RemoveClick(NSObject sender)
        {
            try
            {
                NSIndexSet selectedRows = Tab2TableU.SelectedRows;


                // With no rows selected, the user is warned and nothing is removed.
                if (selectedRows.Count == 0)
                {
                    new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        MessageText = "You have not selected any files or folders.",
                        Icon = NSImage.ImageNamed(NSImageName.StatusWarning)
                    }.RunModal();
                    return;
                }
                // removedCount corrects for rows shifting up after each removal. NSIndexSet yields
                // indices in ascending order; for selected rows {1, 3}, index 1 is removed first,
                // original row 3 is now at 2, and 3 - 1 = 2 removes it.
                int removedCount = 0;
                foreach (var item in selectedRows)
                {
                    // Both lists are indexed by the same position, which holds only while they
                    // stay aligned as the add handlers keep them.
                    inputList.RemoveAt((int)item - removedCount);
                    Tab2TableUDataSourceObj.Tab2TableUList.RemoveAt((int)item - removedCount);
                    removedCount++;
                }
                // Rebinds and reloads so the table shows the shortened list and its selection is
                // cleared.
                Tab2TableU.DataSource = Tab2TableUDataSourceObj;
                Tab2TableU.Delegate = new Tab2TableUDelegate(Tab2TableUDataSourceObj);
                Tab2TableU.ReloadData();
            }
            catch (Exception e)
            {
                string msg = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + msg + " in VC.Tab1RemoveClick func");
                new NSAlert() { AlertStyle = NSAlertStyle.Warning, MessageText = msg, Icon = NSImage.ImageNamed(NSImageName.StatusWarning) }.RunModal();
            }

        }

        /// <summary>
        /// Asks for confirmation and sets Tab2StopFlag to 1 when the user picks "Ok". Unlike
        /// StopButtonClick, this handler has no try/catch, and "Cancel" leaves the flag unchanged.
        /// </summary>
        [Action("Tab3StopButtonClick:")]
        partial void Tab3StopButtonClick(NSObject sender)
        {
            NSAlert alert = new NSAlert
            {
                AlertStyle = NSAlertStyle.Informational,
                InformativeText = "Are you sure, you want to stop ?",
                Icon = NSImage.ImageNamed(NSImageName.StatusWarning),
                MessageText = "Aborted"
            };
            alert.AddButton("Ok");
            alert.AddButton("Cancel");
            if (alert.RunModal() == (nint)(long)NSAlertButtonReturn.First)
            {
                Tab2StopFlag = 1;
            }
        }
    }
}
