/*
 * Sets up the main view controller's starting UI and state, and scans the user's selected inputs
 * into a tree of folder and file nodes for the third tab. initFunc resets controls, flags,
 * counters, default paths and the contact property table. ViewDidLoad creates the root node that
 * FillDataForTab3 fills, so it must run before any scan. A background worker runs
 * bkThreadTab1Next_DoWork, which calls FillDataForTab3 and queues cursor, alert, Next-button and
 * status updates to the main thread according to its result. FillDataForTab3 walks inputList,
 * where entries ending in "_D" are folders searched recursively and all other entries are single
 * files. Each accepted file gets a tree node and is appended to inputThunderBirdFilesList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AppKit;
using Foundation;
using System.Threading;

namespace MacMBoxExport {
	public partial class ViewController : NSViewController {
		//Initialize variables and UI status
		public void initFunc ()
		{		
            // Each group of controls has its own try, so a failure in one group is logged with its
            // own tag and the later groups still run. The tail after the fourth group has only
            // this outer catch, so a failure there skips everything after it, including the
            // assignment of arrayProperty.
            try {
				//Prepare folder for output
				try {
					// Directory.CreateDirectory also creates any missing parent folders, so one
					// call builds both levels under the Desktop path. A failure here is only
					// logged and setup continues.
					var basePath = Environment.GetFolderPath (Environment.SpecialFolder.Desktop);
					basePath = basePath + "/TalsaTix/TBConverter";
					if (!Directory.Exists(basePath)) {
						Directory.CreateDirectory(basePath);
					}
				} catch (Exception e) {
					string exstr = string.Format ("{0} exception caught", e);
					Log.WriteErrorLog (" " + exstr + " in VC.initFunc1");
				}
				//Set tab3 output folder option
				try {
					// The checkbox state and the bool bDefaultFolder are set together so that code
					// reading either one sees the option as off.
					Tab3DefaultFolder.Hidden = true;
					Tab3DefaultFolder.State = NSCellStateValue.Off;
					bDefaultFolder = false;
					//Disable tab4 PDF as attachment option
					Tab4PdfAtt.Enabled = false;
					Tab4PdfAtt.Hidden = true;
					bTab4PdfAttFlag = false;
					Tab4PdfAtt.State = NSCellStateValue.Off;
				} catch (Exception e) {
					string exstr = string.Format ("{0} exception caught", e);
					Log.WriteErrorLog (" " + exstr + " in VC.initFunc2");
				}
				//Added for IMAP Support
				try {
					// Every IMAP control starts hidden and the stored connection values are
					// emptied, so no earlier session leaks into a new one. The port box is
					// prefilled with 993, the standard port for IMAP over TLS.
					SkipFile = false;
					imapClient = null;
					Tab4Box4.Hidden = true;
					Tab4Box4Text.Hidden = true;
					Tab4Box4EditEmail.Hidden = true;
					Tab4Box4EditPassword.Hidden = true;
					Tab4Box4TeaxPass.Hidden = true;
					Tab4Box4TextEmail.Hidden = true;
					Tab4Box4TextHost.Hidden = true;
					Tab4Box4EditHost.Hidden = true;
					Tab4Box4TextPort.Hidden = true;
					Tab4Box4EditPort.Hidden = true;
					Tab4Box4EditPort.StringValue = "993";
					IMAPEmail = "";
					IMAPPass = "";
					IMAPHost = "";
					IMAPPort = "";
				} catch (Exception e) {
					string exstr = string.Format ("{0} exception caught", e);
					Log.WriteErrorLog (" " + exstr + " in VC.IF03");
				}
				try {
					// Back and Stop are hidden, a fresh table data source is made, and tab 0 is
					// selected, so the wizard always starts on its first page.
					BackButton.Enabled = false;
					BackButton.Hidden = true;
					StopButton.Hidden = true;
					Tab2TableUDataSourceObj = new Tab2TableUDataSource ();
					NSTabViewItem tabItem = TabView.Item (0);
					TabView.Select (tabItem);
				} catch (Exception e) {
					string exstr = string.Format ("{0} exception caught", e);
					Log.WriteErrorLog (" " + exstr + " in VC.initFunc3");
				}
				//Tab4 related Intialization
				try {
					//Export to pst and options are visible by default
					Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";
					Tab4SinbleVCF.Hidden = true;
					Tab4CheckPST1.Hidden = true;
					//clear the globals for first use
					Tab1RadioSet1FlagCur = 0;
					Tab1RadioSet2FlagCur = 0;
					Tab1RadioSet1FlagPrev = 0;
					Tab1RadioSet2FlagPrev = 0;
					Tab1Radio1ChangeFlag = 0;
					Tab1Radio2ChangeFlag = 0;
					ThunderbirdInstallFlag = false;
					strThunderBPath = "Not Found";
					Tab1NextFlag = 0;

					Tab1Email2FileButton.Hidden = true;
					Tab1Email2FolderButtonU.Hidden = true;
					Tab1Email2TextBox.Hidden = true;
					Tab1Email2Label2.Hidden = true;
					Tab1Email2Label3.Hidden = true;

					// The string flags "1" match the two radio buttons switched On just below.
					Tab1UserSelectionFlag = "1";
					Tab1EmailFlag = "1";

					Tab1Email1RadioButton.State = NSCellStateValue.On;
					Tab1UserSelectionRadio1.State = NSCellStateValue.On;
					// The custom-location controls stay disabled until the user picks the custom
					// option.
					Tab1Email2FolderButton.Enabled = false;//Disable the button until user select custom option
					Tab1Email2FileButton.Enabled = false;
					Tab1Email2TextBox.Enabled = false;

					// The label and the check below read strThunderBPath and
					// ThunderbirdInstallFlag after this call. If the call leaves them unchanged,
					// they keep "Not Found" and false from above.
					FindThunderbirdPath ();

					string str = "Thunderbird Profile : ";
					str += strThunderBPath;

					Tab1Email1Label.StringValue = str;
					//if no thunderbird installed make the radio button as disable.
					if (ThunderbirdInstallFlag == false) {
						Tab1Email1RadioButton.State = NSCellStateValue.Off;
						Tab1Email2RadioButton.State = NSCellStateValue.On;

						Tab1Email1RadioButton.Enabled = false;
						Tab1Email1Label2.Enabled = false;
						Tab1Email1Label.Enabled = false;
					}

					Tab1UserSelectionRadio2.Title = Constants.TAB1_USERSELECTION_RADIO2;
					Tab1UserSelectionRadio2.ToolTip = "Select this option if you want to convert your thunderbird calendars items and click on Next button.";
					Tab1UserSelectionRadio1.ToolTip = "Select this option if you want to convert your thunderbird emails.";
					Tab1UserSelectionRadio2Link.Hidden = true;
				} catch (Exception e) {
					string exstr = string.Format ("{0} exception caught", e);
					Log.WriteErrorLog (" " + exstr + " in VC.initFunc4");
				}

				//Completion status view
				Tab4ComboExportType.Hidden = true;
				Tab4PopupExportType.SelectItem (0);
				Tab4ComboNameCon.Hidden = true;

				// Clearing the popup first keeps a second call of initFunc from duplicating the
				// ten naming entries. Index 0, "Subject + Date (dd-mm-yyyy)", is selected, and the
				// popup stays disabled.
				Tab4PopupNameCon.RemoveAllItems ();

				Tab4PopupNameCon.AddItem ("Subject + Date (dd-mm-yyyy)");
				Tab4PopupNameCon.AddItem ("From + Subject + Date (yyyy-mm-dd)");
				Tab4PopupNameCon.AddItem ("From + Subject + Date (dd-mm-yyyy)");
				Tab4PopupNameCon.AddItem ("Date (dd-mm-yyyy) + From + Subject");
				Tab4PopupNameCon.AddItem ("Date (yyyy-mm-dd hh:mm:ss) + From + Subject");
				Tab4PopupNameCon.AddItem ("Date (yyyy-mm-dd-hhmm)");
				Tab4PopupNameCon.AddItem ("From + Date(yyyy-mm-dd-hhmm)");
				Tab4PopupNameCon.AddItem ("Date (mm-dd-yyyy) + Subject + From");
				Tab4PopupNameCon.AddItem ("Date(yyyy-mm-dd) + From + Subject");
				Tab4PopupNameCon.AddItem ("Auto Increment");
				Tab4PopupNameCon.SelectItem (0);
				Tab4PopupNameCon.Enabled = false;

				Tab4CheckPST2.Hidden = true;
				Tab4CheckPST3.Hidden = true;
				// Progress values, file counters and the export type are zeroed so that a new run
				// starts counting from nothing.
				Tab5DataSourceObj = new Tab5TableUDataSource ();
				StopFlag = false;
				FirstProgressBar.Hidden = true;
				Tab3WaitCursor.Hidden = true;
				ProgressValue = 0;
				iFileCount = 0;
				iFileCountVirtual = 0;
				iExportType = 0;
				SelectedNamingCon = 0;
				bSelectedCheckBox1Val = false;
				iFileCountForDisplay = 0;
				iFileCountForDisplayVirtual = 0;
				IntermediateProgress = 0;

				// The destination field, the tab3 destination and the temp folder all default to
				// the Desktop path.
				Tab4DestPathField.StringValue = Environment.GetFolderPath (Environment.SpecialFolder.Desktop);
				strDestFilePathTab3 = Environment.GetFolderPath (Environment.SpecialFolder.Desktop);
				strExpString = " ";
				Tab2StopFlag = 0;
				Tab2StatusUpdateStr = "";
				strTempFolder = Environment.GetFolderPath (Environment.SpecialFolder.Desktop);
				Tab5StatusText.StringValue = "";
				Tab5StatusText3.StringValue = "";
				Tab4ContactStatusUpdateStr = "";
				Tab4FileStatusUpdateStr = "";
				Tab4SinbleVCF.Hidden = true;
				Tab4CalendarStatusUpdateStr = "";
				Tab4EmailStatusUpdateStr = "";
				Tab4FilesCountStatusUpdateStr = "";
				strDestFilePathForDisplay = "";
				Tab4ItemCountStatusUpdateStr = "";
				Tab4ItemStatusUpdateStr = "";
				//Function to initialize the Column Property names	
				downFlag = false;
				// Each of the 38 rows has four columns: a level marker, a display name, a vCard
				// property prefix such as "FN:" or "TEL;TYPE=FAX,WORK;VALUE=text:", and a
				// comma-separated list of alternative column names. Rows marked "2" follow a row
				// marked "1" and have an empty prefix of their own. Some name lists end with a
				// trailing comma.
				string[,] fieldValue = new string[38, 4] {
					{"0", "<empty>", "", ""},
					{"1", "Name (structured)", "N:", ""},
					{"2", "Last Name", "", "Family Name"},
					{"2", "First Name", "", "Given Name"},
					{"2", "Middle Name", "", ""},
					{"2", "Title", "", ""},
					{"2", "Suffix", "", "Name Suffix"},
					{"0", "Full Name", "FN:", "Name,Full Name"},
					{"0", "Nickname", "NICKNAME:", ""},
					{"0", "Birthday", "BDAY;VALUE=text:", ""},
					{"0", "Gender", "GENDER:", ""},
					{"1", "Company (structured)", "ORG:", ""},
					{"2", "Company", "", "Organization,Organization 1 - Name"},
					{"2", "Department", "", "Organization 1 - Department"},
					{"0", "Job Title", "TITLE:", "Organization 1 - Title,Occupation"},
					{"0", "Business Phone", "TEL;TYPE=VOICE,WORK;VALUE=text:", "Phone,"},
					{"0", "Business Fax", "TEL;TYPE=FAX,WORK;VALUE=text:", "Fax"},
					{"0", "Mobile Phone", "TEL;TYPE=VOICE,CELL;VALUE=text:", "Mobile,Business mobile,"},
					{"0", "Email", "EMAIL;TYPE=HOME,INTERNET,pref:", "E-mail 1 - Value,E-mail Address,E-mail,Business e-mail,"},
					{"0", "Email-2", "EMAIL;TYPE=WORK,INTERNET:", "E-mail 2 - Value,E-mail 2 Address,"},
					{"0", "Business Address", "ADR;TYPE=WORK:", "Organization 1 - Location,Address 1 - Formatted"},
					{"1", "Business Address (structured)", "ADR;TYPE=WORK:;;", ""},
					{"2", "Business Street", "", "Address 1 - Street,street,"},
					{"2", "Business City", "", "Address 1 - City,city,"},
					{"2", "Business State", "", "Address 1 - Region,state/province,state,province,Business state/province,"},
					{"2", "Business Postal Code", "", "Address 1 - Postal Code,postal/ZIP code,postal,ZIP code,Business postal/ZIP code,"},
					{"2", "Business Country", "", "Address 1 - Country,Business Country/Region,country/region,country,region,Business country/region,"},
					{"0", "Website", "URL;TYPE=WORK:", "Web Page,Webpage,Homepage,web address,Business web address,"},
					{"0", "Personal Website", "URL:", "Home web address"},
					{"0", "Home Phone", "TEL;TYPE=VOICE,HOME;VALUE=text:", ""},
					{"0", "Home Fax", "TEL;TYPE=FAX,HOME;VALUE=text:", ""},
					{"0", "Home Address", "ADR;TYPE=HOME:", ""},
					{"1", "Home Address (structured)", "ADR;TYPE=HOME:;;", ""},
					{"2", "Home Street", "", ""},
					{"2", "Home City", "", ""},
					{"2", "Home State", "", "Home state/province"},
					{"2", "Home Postal Code", "", "Home postal/ZIP code"},
					{"2", "Home Country", "", "Home Country/Region"}
				};

				// arrayProperty holds this table for the rest of the controller.
				arrayProperty = fieldValue;
			} catch (Exception e) {
				string str = string.Format ("{0} exception caught", e);
				Log.WriteErrorLog (" " + str + " in VC.initFunc5 func");
			}
			return;
		}

		//Function to create the root node of the folder tree
		public override void ViewDidLoad ()
		{
			try {
				//Initialize Root directory
				nodeTree = new Node ("Root", "Root", 101, 0, 0, 0, "", "", "Root", 0);
				nodeTree.Parent = null;//set it to null.
				nodeTree.State = 2;
				base.ViewDidLoad ();
			} catch (Exception e) {
				string str = string.Format ("{0} exception caught", e);
				Log.WriteErrorLog (" " + str + " in VC.ViewDidLoad func");
			}
		}

		//Function to set window title
		public void SetWindowTitle (string strTitle)
		{
			try {
				// View.Window is null until the view sits in a window. Calling this too early
				// throws, and the exception is only logged.
				View.Window.Title = strTitle;
			} catch (Exception e) {
				string str = string.Format ("{0} exception caught", e);
				Log.WriteErrorLog (" " + str + " in VC.SetWindowTitle func");
			}
		}

		public override NSObject RepresentedObject {
			get {
				return base.RepresentedObject;
			}
			set {
				base.RepresentedObject = value;

				// Update the view, if already loaded.
			}
		}

		//Function to find the given file present in inputList or not
		public bool FindFileInInputList (string fileName)
		{
			try {
				// This is a substring test, not an exact one. For example, "a.mbox" matches an
				// entry "/x/ba.mbox_D". For an empty list, Find returns null anyway, so the Count
				// check does not change the result. A null fileName makes Contains throw, and the
				// catch returns false.
				bool bRetFlag = true;
				if (inputList.Count == 0)
					bRetFlag = false;
				if(inputList.Find (x => x.Contains (fileName)) == null) 
				{
					bRetFlag = false;
				}
				return bRetFlag;
			} catch (Exception e) {
				string str = string.Format ("{0} exception caught", e);
				Log.WriteErrorLog (" " + str + " in VC.FindFileInInputList func");
				return false;
			}
		}

		//Function to find the given file present in inputListFin or not
		public bool FindFileInInputListFin (string fileName)
		{
			try {
				// Unlike FindFileInInputList, this needs an exact, case-sensitive string match
				// with an entry of inputListFin.
				bool bRetFlag = true;
				if (inputListFin.Count == 0)
					bRetFlag = false;
				if(inputListFin.Find (x => x == fileName) == null) 
				{
					bRetFlag = false;
				}
				return bRetFlag;
			} catch (Exception e) {
				string str = string.Format ("{0} exception caught", e);
				Log.WriteErrorLog (" " + str + " in VC.FindFileInInputListFin func");
				return false;
			}
		}

		//Function to create and display alert.
		public void ShowAlert ()
		{
			// RunModal blocks until the user dismisses the alert. This is why the background
			// thread only reaches these alert methods through BeginInvokeOnMainThread.
			NSAlert alert = new NSAlert () {
				AlertStyle = NSAlertStyle.Critical,
				Icon = NSImage.ImageNamed (NSImageName.Caution),
				MessageText = "Ctitical error in initializing page 3 data.",
			};
			alert.RunModal ();
		}

		//Function to create and display alert.
		public void ShowAlertNoValidInput ()
		{
			NSAlert alert = new NSAlert () {
				AlertStyle = NSAlertStyle.Critical,
				Icon = NSImage.ImageNamed (NSImageName.Caution),
				MessageText = "No valid thunderbird file found.",
			};
			alert.RunModal ();
		}

		// --------------------------------------------------
		// MARK: - BackGround Thread Func
		// --------------------------------------------------
		//Thread to fill tab3 data or Redirect to Tab4
		void bkThreadTab1Next_DoWork (object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// Runs on a background worker, so every UI change below is queued with
			// BeginInvokeOnMainThread. FillDataForTab3 returns 0 on success, 1 on an error and 2
			// when no valid file was found.
			try {
				// Every outcome stops the busy cursor and refreshes the status. Only a result of 0
				// also enables Next, and only 1 and 2 queue an alert.
				int ret = FillDataForTab3 ();
				if(ret == 1) {
					//Display Alert
					BeginInvokeOnMainThread (delegate {
						ShowAlert ();
					});
					//Stop in progress cursor
					BeginInvokeOnMainThread (delegate {
						Tab2StopBusyCursor ();
					});
					//Update below 44 status post error
					BeginInvokeOnMainThread (delegate {
						Tab2UIStatusUpdatePostScan ();
					});
				}else if(ret == 2) {
					//Display Alert
					BeginInvokeOnMainThread (delegate {
						ShowAlertNoValidInput ();
					});
					//Stop in progress cursor
					BeginInvokeOnMainThread (delegate {
						Tab2StopBusyCursor ();
					});
					//Update below 44 status post error
					BeginInvokeOnMainThread (delegate {
						Tab2UIStatusUpdatePostScan ();
					});
				}else {
					//Stop in progress cursor
					BeginInvokeOnMainThread (delegate {
						Tab2StopBusyCursor ();
					});
					//Enable next button
					BeginInvokeOnMainThread (delegate {
						EnableNextButton ();
					});
					//Update below 44 status on UI thread
					BeginInvokeOnMainThread (delegate {
						Tab2UIStatusUpdatePostScan ();
					});
				}
			} catch (Exception ex) {
				//Stop in progress cursor
				BeginInvokeOnMainThread (delegate {
					Tab2StopBusyCursor ();
				});
				//Update below 44 status post exception on UI thread
				BeginInvokeOnMainThread (delegate {
					Tab2UIStatusUpdatePostScan ();
				});
				string str = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + str + " in VC.bkThreadTab1Next_DoWork func");
			}
			return;
		}


		//Function to enable next button
		public void EnableNextButton ()
		{
			try {
				NextButton.Enabled = true;
			} catch (Exception e) {
				string str = string.Format ("{0} exception caught", e);
				Log.WriteErrorLog (" " + str + " in VC.EnableNextButton func");
			}
		}

		//Function to fill data for tab3
		public int FillDataForTab3 ()
		{
			// Return codes: 0 means at least one file was accepted, 1 means an error ended the
			// scan, and 2 means nothing was accepted.
			int iRetValue = 0;//indication of success
			try {
				// The tree and the accepted-file list are cleared so that a rescan rebuilds them
				// from scratch rather than adding to the old result.
				nodeTree.NodeList.Clear ();
				// Reset tab3 default selection box
				nodeTree.State = 2;

				inputThunderBirdFilesList.Clear ();
				inputListFinRoot.Clear ();

				// lPrevState is the next id to hand out, starting just above the root's 101.
				// lNextParent is the root id, and lParent is the parent id for the next folder
				// node. For example, the first folder gets id 102 under parent 101, and the
				// counter moves to 103.
				long lPrevState = 102;
				long lNextParent = 101;
				long lParent = 0;
				foreach (string file in inputList) {
					// The stop flag is checked between inputs and again before each file, so a
					// stop takes effect at the next file boundary.
					if (Tab2StopFlag == 1)
						break;
					// For example, "/u/Mail/Local_D" gives folderPath "/u/Mail/Local".
					if (file.EndsWith ("_D", StringComparison.Ordinal) == true) {
						//May be a folder, start from Root folder
						string folderPath = file.Remove (file.Length - 2);
						string wildcardName = "*.*";
						string startFileName = folderPath;
						// A ".sbd" suffix is dropped from the display name, so "Inbox.sbd" is
						// shown as "Inbox".
						if (folderPath.ToLower ().EndsWith (".sbd", StringComparison.CurrentCultureIgnoreCase) == true) {
							startFileName = folderPath.Remove (folderPath.Length - 4, 4);
						}
						Node fileNode = new Node (folderPath, folderPath, lPrevState, lNextParent, 1, 0, "", "", startFileName, 0);
						if (fileNode == null) {
							NSAlert alertnow = new NSAlert () {
								AlertStyle = NSAlertStyle.Critical,
								Icon = NSImage.ImageNamed (NSImageName.Caution),
								MessageText = "Memory allocation error during dir1 Tree creation.",
							};
							alertnow.RunModal ();
							Log.WriteErrorLog ("FileInfo: " + folderPath + " Memory allocation error in VC.FillDataForTab3-1 func");
							iRetValue = 1;
							return iRetValue;
						}
						fileNode.Parent = nodeTree;
						fileNode.State = 2;//default on
						nodeTree.NodeList.Add (fileNode);
						lParent = lPrevState;
						lPrevState += 1;
						// These save this folder's id and node so that each file found below it
						// can rebuild its path starting from this folder.
						long LPrevParent = lParent;
						Node LParentNode = fileNode;
						// SearchOption.AllDirectories walks every subfolder. Each path is posted
						// as the scan status before any test is done on it.
						foreach (string filePath in Directory.EnumerateFiles (folderPath, wildcardName, SearchOption.AllDirectories)) {
							Tab2StatusUpdateStr = filePath;
							BeginInvokeOnMainThread (delegate {
								Tab2ScanInProgressStatusUpdate ();
							});
							//Look for specified file types
							int flag = 0;
							// An error on one file is logged at the catch below and the loop goes
							// on with the next file.
							try {
								if (Tab2StopFlag == 1)
									break;
								// A flag of 0 means accept. For example, "Sent.mbox" is accepted
								// by its name alone, while "Inbox" with no extension is accepted
								// only if CheckSignature returns true.
								if (Tab1NextFlag == 2) {
									if ((filePath.ToLower ().EndsWith ("csv", StringComparison.CurrentCultureIgnoreCase) == true) ||
										filePath.ToLower ().EndsWith ("ics", StringComparison.CurrentCultureIgnoreCase) == true) {
										flag = 0;
									} else {
										flag = 1;
									}
								} else if (filePath.ToLower ().EndsWith ("mbox", StringComparison.CurrentCultureIgnoreCase) == true ||
									filePath.ToLower ().EndsWith ("mbx", StringComparison.CurrentCultureIgnoreCase) == true ||
									filePath.ToLower ().EndsWith ("mbs") == true ||
									filePath.ToLower ().StartsWith ("mbox") == true)//general naming without extension
									 {
									flag = 0;
								} else {
									//signature checking
									bool bSignatureFound = false;
									// If CheckSignature throws, bSignatureFound stays false, so
									// the file is rejected in the same way as one without a
									// signature.
									try {
										bSignatureFound = CheckSignature (filePath);
									} catch {
										flag = 1;
									}
									if (bSignatureFound == true) {
										flag = 0;
									} else {
										flag = 1;
									}
								}

								if (flag == 0) {
									//Found file present in thunderbird folder
									FileInfo fileInfo = new FileInfo (filePath);
									// Empty files are skipped before any node is made for them.
									if (fileInfo.Length <= 0)//Skip files of size 0 bytes
										continue;
									//Found one valid file
									//Get the Extension and only file name infocharPos2
									string lastFolder1 = "";
									string upLastFolder1 = "";
									// lastFolder1 is the selected folder's own name and
									// upLastFolder1 is its parent path. For example, "/a/b/Mail"
									// gives "Mail" and "/a/b".
									int charPos3 = folderPath.LastIndexOf ("/", StringComparison.CurrentCulture);
									int charPos4 = folderPath.Length;
									// A trailing "/" is removed here so that LastIndexOf finds the
									// real last folder. folderPath keeps the trimmed value for the
									// files that follow.
									if (charPos3 == (charPos4 - 1)) {
										//ends with "/" - root selection
										folderPath = folderPath.Remove (charPos3, 1);
										charPos3 = folderPath.LastIndexOf ("/", StringComparison.CurrentCulture);
									}

									if (charPos3 != -1) {
										lastFolder1 = folderPath.Substring (charPos3 + 1);
										upLastFolder1 = folderPath.Substring (0, charPos3);
									}
									//Now Create List of thunderbird files and the corresponding folder info
									//Extract the subdirectory info and construct nodes accordingly
									Node node = nodeTree;
									int foundInfo = 0;
									Node fileNode1;

									// node is passed by ref. Only a result of 1 is handled on its
									// own, where node and foundInfo give the existing folder and
									// how many path levels already exist. Any other result takes
									// the else branch.
									int searchInfo = FindNode (ref node, folderPath, filePath, ref foundInfo, 1);//0: cant find.1:found exact.2:found partially

									// If the file sits directly in the selected folder, fileNode1
									// stays on the folder node and the file attaches there.
									fileNode1 = fileNode;//for root setting

									//Check the sub directories info and handle accordingly
									string[] subDirInfo = getSubDirInfo (folderPath, filePath);
									if (subDirInfo == null) {
										//failed to parse
										iRetValue = 1;
										return iRetValue;
									}
									int diCount = subDirInfo.Length;
									// The loop adds only the folder levels that are still missing,
									// from foundInfo up to but not including the file name. For
									// example, with the array above and foundInfo 1, only "B.sbd"
									// is added, under the node that was found.
									if (searchInfo == 1) {
										//Found previously occurred directory info
										lParent = LPrevParent;
										fileNode = node;
										fileNode1 = node;
										//Remaining dir folders needs to appended.
										for (int diLoop = foundInfo; diLoop < (diCount - 1); diLoop++) {
											string startFileName1 = subDirInfo [diLoop];
											if (subDirInfo [diLoop].ToLower ().EndsWith (".sbd", StringComparison.CurrentCultureIgnoreCase) == true) {
												startFileName1 = subDirInfo [diLoop].Remove (subDirInfo [diLoop].Length - 4, 4);
											}
											fileNode1 = new Node (subDirInfo [diLoop], subDirInfo [diLoop], lPrevState, lParent, 1, 0, "", "", startFileName1, 0);
											if (fileNode1 == null) {
												NSAlert alertnow = new NSAlert () {
													AlertStyle = NSAlertStyle.Critical,
													Icon = NSImage.ImageNamed (NSImageName.Caution),
													MessageText = "Memory allocation error during dir2 Tree creation.",
												};
												alertnow.RunModal ();
												Log.WriteErrorLog ("FileInfo1: " + folderPath + "FileInfo2: " + filePath + " Memory allocation error in VC.FillDataForTab3-2 func");
												iRetValue = 1;
												return iRetValue;
											}
											fileNode1.State = 2;
											fileNode1.Parent = fileNode;
											fileNode.NodeList.Add (fileNode1);
											// Each new folder takes the next id and becomes the
											// parent of the next level.
											lParent = lPrevState;
											lPrevState += 1;
											fileNode = fileNode1;
										}
									} else {
										//New directory ?
										lParent = LPrevParent;
										fileNode = LParentNode;
										foreach (string di in subDirInfo) {
											//break for file - last track.
											if (di == fileInfo.Name)//latest file info
												break;
											string startFileName1 = di;
											if (di.ToLower ().EndsWith (".sbd", StringComparison.CurrentCultureIgnoreCase) == true) {
												startFileName1 = di.Remove (di.Length - 4, 4);
											}
											fileNode1 = new Node (di, di, lPrevState, lParent, 1, 0, "", "", startFileName1, 0);
											if (fileNode1 == null) {
												NSAlert alertnow = new NSAlert () {
													AlertStyle = NSAlertStyle.Critical,
													Icon = NSImage.ImageNamed (NSImageName.Caution),
													MessageText = "Memory allocation error during dir3 Tree creation.",
												};
												alertnow.RunModal ();
												Log.WriteErrorLog ("FileInfo1: " + folderPath + "FileInfo2: " + filePath + " Memory allocation error in VC.FillDataForTab3-3 func");
												iRetValue = 1;
												return iRetValue;
											}
											fileNode1.State = 2;
											fileNode1.Parent = fileNode;
											fileNode.NodeList.Add (fileNode1);
											lParent = lPrevState;
											lPrevState += 1;
											fileNode = fileNode1;
										}
									}
									//Create node for the current file.
									FileInfo nodeFileInfo = new FileInfo(filePath);
									Node fileNode2 = new Node (nodeFileInfo.Name, filePath, lPrevState, lParent, 2, inputThunderBirdFilesList.Count, lastFolder1, upLastFolder1, nodeFileInfo.Name, 1);
									if (fileNode2 == null) {
										NSAlert alertnow = new NSAlert () {
											AlertStyle = NSAlertStyle.Critical,
											Icon = NSImage.ImageNamed (NSImageName.Caution),
											MessageText = "Memory allocation error during dir4 Tree creation.",
										};
										alertnow.RunModal ();
										Log.WriteErrorLog (" Memory allocation error in VC.FillDataForTab3-4 func");
										iRetValue = 1;
										return iRetValue;
									}
									fileNode2.State = 2;
									// fileNode1 is either the last folder created, the matched
									// node, or the selected folder itself.
									fileNode2.Parent = fileNode1;//setting last created directory as parent
									fileNode1.NodeList.Add (fileNode2);
									inputThunderBirdFilesList.Add (filePath);
									// The tab3 view is refreshed after each accepted file, so the
									// tree grows on screen while the scan runs.
									BeginInvokeOnMainThread (delegate {
										RefreshTab3 ();
									});
								}
							} catch (Exception e) {
								string str = string.Format ("{0} exception caught", e);
								Log.WriteErrorLog (" " + str + " in VC.FillDataforTab3-8 func");
								continue;
							}
						}
					} else {
						//May be a file, start from Root folder
						Tab2StatusUpdateStr = file;
						BeginInvokeOnMainThread (delegate {
							Tab2ScanInProgressStatusUpdate ();
						});
						int flag = 0;
						// FileInfo.Length throws FileNotFoundException for a missing path. That
						// exception reaches the outer catch and ends the whole scan with result 1.
						FileInfo fileInfoLocal = new FileInfo (file);
						// A single selected file is checked as the folder files are: by the csv/ics
						// filter when Tab1NextFlag is 2, else by name or by signature.
						if (fileInfoLocal.Length > 0) {
							//Look for specified file types
							if (Tab1NextFlag == 2) {
								if ((file.ToLower ().EndsWith ("csv", StringComparison.CurrentCultureIgnoreCase) == true) ||
									file.ToLower ().EndsWith ("ics", StringComparison.CurrentCultureIgnoreCase) == true) {
									flag = 0;
								} else {
									flag = 1;
								}
							} else if (file.ToLower ().EndsWith ("mbox", StringComparison.CurrentCultureIgnoreCase) == true ||
							file.ToLower ().EndsWith ("mbx", StringComparison.CurrentCultureIgnoreCase) == true ||
							file.ToLower ().EndsWith ("mbs") == true ||
							file.ToLower ().StartsWith ("mbox") == true)//general naming without extension
							 {
								flag = 0;
							} else {
								//signature checking
								bool bSignatureFound = false;
								try {
									bSignatureFound = CheckSignature (file);
								} catch {
									flag = 1;
								}
								if (bSignatureFound == true) {
									flag = 0;
								} else {
									flag = 1;
								}
							}

							if (flag == 0) {
								//Found file present in thunderbird folder
								//Get the Extension and only file name infocharPos2
								string lastFolder1 = "";
								string upLastFolder1 = "";
								// Here lastFolder1 is the file's own name, not a folder's. For
								// example, "/x/y/Inbox" gives "Inbox" and "/x/y".
								int charPos3 = file.LastIndexOf ("/", StringComparison.CurrentCulture);
								int charPos4 = file.Length;
								if (charPos3 != -1) {
									lastFolder1 = file.Substring (charPos3 + 1);
									upLastFolder1 = file.Substring (0, charPos3);
								}

								//-------------------------------------
								Node localNode = new Node (file, file, lPrevState, lNextParent, 2, inputThunderBirdFilesList.Count, lastFolder1, upLastFolder1, file, 1);
								if (localNode == null) {
									NSAlert alertnow = new NSAlert () {
										AlertStyle = NSAlertStyle.Critical,
										Icon = NSImage.ImageNamed (NSImageName.Caution),
										MessageText = "Memory allocation error during files Tree creation.",
									};
									alertnow.RunModal ();
									Log.WriteErrorLog (" Memory allocation error in VC.FillDataForTab3-5 func");
									iRetValue = 1;
									return iRetValue;
								}
								localNode.State = 2;
								localNode.Parent = nodeTree;//setting Root as parent
								nodeTree.NodeList.Add (localNode);
								inputThunderBirdFilesList.Add (file);
								BeginInvokeOnMainThread (delegate {
									RefreshTab3 ();
								});
							}
						}
					}
				}

				// The result is 2 when no error occurred and nothing was accepted. This includes a
				// stop request that ends the scan before any file was found.
				if (inputThunderBirdFilesList.Count == 0)
					iRetValue = 2;
			} catch (Exception e) {
				string str = string.Format ("{0} exception caught", e);
				Log.WriteErrorLog (" " + str + " in VC.FillDataforTab3-6 func");
				iRetValue = 1;
			}
			return iRetValue;
		}

		//To Get Sub dire info
		public string[] getSubDirInfo (string root, string file)
		{
			try {
				// The method removes the root plus the one separator after it, then splits the
				// rest on the platform separator. For example, "/m" and "/m/A/B" give ["A","B"].
				// It assumes file starts with root. A file shorter than root plus one character
				// makes Remove throw, the method returns null, and FillDataForTab3 then returns 1.
				int rootLen = root.Length;
				string slash = Path.DirectorySeparatorChar.ToString();
				return file.Remove (0, rootLen + 1).Split (slash.ToCharArray());
			} catch (Exception e) {
				string str = string.Format ("{0} exception caught", e);
				Log.WriteErrorLog (" " + str + " in VC.getSubDirInfo func");
				return null;
			}

		}

    }
}
