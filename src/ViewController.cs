/*
 * Main window controller for a macOS mailbox export tool, split across partial class files that
 * share the fields declared here. AwakeFromNib detects light or dark appearance, records it in
 * iBKMode and Constants.iBKModeG, and attaches the Tab3 table's data source and delegate.
 * ViewWillAppear registers the Aspose and Syncfusion licenses, builds the config file paths, reads
 * the product type, trims the export-type pop-up and sets the window title, then calls initFunc.
 * ViewWillDisappear sets downFlag so that the next ViewWillAppear stops right after license
 * loading instead of reinitialising the view. GetMD5Hash is a standalone helper that hex-encodes
 * an MD5 digest.
 */
using AppKit;
using Foundation;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MacMBoxExport
{
    [Register("ViewController")]
    public partial class ViewController : NSViewController
    {
        #region class variables

        /// <summary>
        /// Lists and counters below are shared state that the other partial files of this
        /// controller fill and read during scanning and export.
        /// </summary>
        public List<string> inputList = new List<string>();
        public List<string> inputListTab2 = new List<string>();
        public List<string> inputListFin = new List<string>();
        public List<string> inputListDestNameFin = new List<string>();
        public List<string> inputListFinRoot = new List<string>();
        public List<string> inputListFinSuperRoot = new List<string>();
        public List<structCVC> CSVToVCFList = new List<structCVC>();
        public List<string> DisplayFileList = new List<string>();
        public List<int> TotFilesCountList = new List<int>();
        public List<int> TotEmailCountList = new List<int>();
        public List<int> TotConvertedEmailCountList = new List<int>();
        public List<int> TotContactCountList = new List<int>();
        public List<int> TotConvertedContactCountList = new List<int>();
        public List<int> TotCalendarCountList = new List<int>();
        public List<int> TotConvertedCalendarCountList = new List<int>();
        public List<int> TotOtherCountList = new List<int>();
        public List<string> ExportedStatusList = new List<string>();
        public List<string> inputThunderBirdFilesList = new List<string>();
        String strDestFilePath = "";
        String strDestFilePathForDisplay = "";
        bool StopFlag = false;
        double IntermediateProgress = 0;
        double ProgressValue = 0;
        double FileProgress = 0;
        int iFileCount = 0;
        int iFileCountVirtual = 0;
        int iExportType = 0;
        int SelectedNamingCon = 0;
        bool bSelectedCheckBox1Val = false;
        int iFileCountForDisplay = 0;
        int iFileCountForDisplayVirtual = 0;
        string strProductType = "";
        string strDestFilePathTab3 = "";
        string strConfigBasePath = "";
        string CONFIGFILEPATH = "";
        string CONFIGFILENAMEWITHPATH = "";
        string strExpString;
        string strTempFolder;
        protected Node nodeTree;
        private Tab2TableUDataSource Tab2TableUDataSourceObj;
        private Tab2TableDataSource Tab2DataSourceObj;
        private Tab5TableUDataSource Tab5DataSourceObj;
        private int Tab2StopFlag;
        private string Tab2StatusUpdateStr;
        private System.Data.DataTable dataTable;
        string[,] arrayProperty;
        private string Tab4ContactStatusUpdateStr;
        private string Tab4FileStatusUpdateStr;
        private string Tab4ItemStatusUpdateStr;
        private string Tab4CalendarStatusUpdateStr;
        private string Tab4EmailStatusUpdateStr;
        private string Tab4FilesCountStatusUpdateStr;
        private string Tab4ItemCountStatusUpdateStr;
        private int iTotMailConverted;
        private int iTotContactConverted;
        private int iTotCalendarConverted;
        /// <summary>
        /// Set by ViewWillDisappear and cleared by the next ViewWillAppear, which then returns
        /// early without rerunning setup.
        /// </summary>
        private bool downFlag = false;
        private string Tab1UserSelectionFlag = "";
        private string Tab1EmailFlag = "";
        string strThunderBPath;
        private int Tab1NextFlag = 0;
        bool ThunderbirdInstallFlag = false;
        private int Tab1RadioSet1FlagCur = 0;
        private int Tab1RadioSet2FlagCur = 0;
        private int Tab1RadioSet1FlagPrev = 0;
        private int Tab1RadioSet2FlagPrev = 0;
        private int Tab1Radio1ChangeFlag = 0;
        private int Tab1Radio2ChangeFlag = 0;
        int folderFlag = 0;
        /// <summary>
        /// Exchange Web Services endpoint used as the default for both the source and target Office
        /// 365 connections.
        /// </summary>
        string strOffice365URIName = "https://outlook.office365.com/EWS/Exchange.asmx";
        string strOffice365URINameTarget = "https://outlook.office365.com/EWS/Exchange.asmx";
        string IMAPEmail = "";
        string IMAPPass = "";
        string IMAPHost = "";
        string IMAPPort = "";
        Aspose.Email.Clients.Imap.ImapClient imapClient;
        int IMAPAppendAlertReturnFlag = 0;
        bool SkipFile = false;
        int iLongFileLineCount = 0;
        /// <summary>
        /// Appearance mode, where 1 means light (Aqua) and 2 means dark (DarkAqua), as set in
        /// AwakeFromNib and used to recolour labels.
        /// </summary>
        int iBKMode = 0;
        bool NonMailFlag = false;
        Microsoft.Identity.Client.IPublicClientApplication publicClientAppBkpSource;
        Microsoft.Identity.Client.IPublicClientApplication publicClientAppBkpTarget;
        public Aspose.Email.Clients.Exchange.WebService.IEWSClient Client { get; set; }
        Aspose.Email.Clients.Exchange.ExchangeMailboxInfo mailboxInfo;
        System.Net.NetworkCredential credentialsTarget;
        System.Net.NetworkCredential credentialsSource;
        bool bDateFlag = false;
        bool bDefaultFolder = false;
        bool bTab4PdfAttFlag = false;
        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public ViewController(IntPtr handle) : base(handle)
        {
             
        }
        #endregion

        #region Override Methods        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Light mode is the default, so an appearance name matching neither check below, such
            // as a high-contrast variant, leaves iBKMode at 1 and Constants.iBKModeG unchanged.
            iBKMode = 1;
            try
            {
                NSAppearance appearance;

                appearance = View.EffectiveAppearance;
                if (appearance.Name == "NSAppearanceNameDarkAqua")
                {
                    iBKMode = 2;
                    Constants.iBKModeG = 2;
                }
                if (appearance.Name == "NSAppearanceNameAqua")
                {
                    iBKMode = 1;
                    Constants.iBKModeG = 1;
                }
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in VC.AFN0101");
            }
            // The data source object is handed to both the table and its delegate, so both work
            // from the same rows.
            try
            {
                //tab3
                
                Tab2DataSourceObj = new Tab2TableDataSource(nodeTree);
                Tab3TableU.DataSource = Tab2DataSourceObj;
                Tab3TableU.Delegate = new Tab2TableDelegate(Tab2DataSourceObj);
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in VC.AwakeFromNib func");
            }

          
            // Product name labels are set to white only in dark mode so they stay readable on the
            // dark background.
            if (iBKMode == 2)
            {
                ProdNameLabelText1.TextColor = NSColor.White;
                ProdNameLabelText2.TextColor = NSColor.White;              
            }
        }

        /// <summary>
        /// Hashes the bytes with MD5 and appends each digest byte as two uppercase hex digits, so
        /// the 16-byte digest yields a 32-character string, for example byte 0x0A becoming "0A".
        /// Any exception is logged and an empty string is returned.
        /// </summary>
        public string GetMD5Hash(byte[] byteInput)
        {
            try
            {
                //Use input string to calculate MD5 hash
                System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] hashBytes = md5.ComputeHash(byteInput);
                // Convert the byte array to hexadecimal string
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in VC.GetMD5Hash func");
                return "";
            }
        }
        /// <summary>
        /// If the window's close button reports the On state, the process is killed at once and the
        /// downFlag line is never reached. Otherwise the view is only being hidden, and downFlag
        /// marks that for ViewWillAppear.
        /// </summary>
        public override void ViewWillDisappear()
        {
            if (View.Window.StandardWindowButton(NSWindowButton.CloseButton).State == NSCellStateValue.On)
            {
                Process.GetCurrentProcess().Kill();
            }

            downFlag = true;           
        }
        /// <summary>
        /// Each license is Base64-decoded to UTF-8 text, re-encoded to bytes and wrapped in a
        /// MemoryStream for SetLicense. The Email and Words licenses sit in separate try blocks, so
        /// a failure in one does not stop the other, and any exception is swallowed so the view
        /// still loads.
        /// </summary>
        public void ReadEncodedLic()
        {
            //read aspose email lic
            try
            {
                string sLicContent = "<ASPOSE_EMAIL_LICENSE_BASE64>";
                byte[] bDataDec = Convert.FromBase64String(sLicContent);
                string sDataDec = System.Text.Encoding.UTF8.GetString(bDataDec);

                System.IO.MemoryStream objStream;
                objStream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(sDataDec));
                Aspose.Email.License asposeEmailLicense = new Aspose.Email.License();
                asposeEmailLicense.SetLicense(objStream);
            }
            catch
            {
            }
            //read aspose.words lic
            try
            {
                string sLicContent = "<ASPOSE_WORDS_LICENSE_BASE64>";
                byte[] bDataDec = Convert.FromBase64String(sLicContent);
                string sDataDec = System.Text.Encoding.UTF8.GetString(bDataDec);

                System.IO.MemoryStream objStream;
                objStream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(sDataDec));
                Aspose.Words.License asposeWordsLicense = new Aspose.Words.License();
                asposeWordsLicense.SetLicense(objStream);
            }
            catch
            {
            }
        }
        public override void ViewWillAppear()
        {
           
                base.ViewWillAppear();
            try
            {                
                NonMailFlag = false;
                //write aspose and syn licenses here
                ReadEncodedLic();


                // On a return after the view was only hidden, setup is skipped. Because this
                // return leaves the whole method, the Syncfusion registration at the end is also
                // skipped in that case.
                if (downFlag)
                {
                    downFlag = false;
                    return;
                }

                
                // Paths are built from the user's home folder, for example "~" becomes
                // "~/<PRODUCTNAMEDIR>/<CONFIGFILE>", with the two names taken from Constants.
                strConfigBasePath = Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
                CONFIGFILEPATH = strConfigBasePath + "/" + Constants.PRODUCTNAMEDIR;
                CONFIGFILENAMEWITHPATH = CONFIGFILEPATH + "/" + Constants.CONFIGFILE;

                ProdNameLabelText1.StringValue = Constants.PRODUCTNAMEFORIMAGE1;
                ProdNameLabelText2.StringValue = Constants.PRODUCTNAMEFORIMAGE2;

                //check product is pro or from 
                strProductType = ReadEntryFromConfigFile(Constants.CONFIGFILE, "PType:");
                // Copied to Constants.strProdTypeG so code outside this controller can read the
                // same product type.
                Constants.strProdTypeG = strProductType;
                // Setup shows the mail pop-up; mode 2 shows Tab4PopupExportType1 in its place.
                Tab4PopupExportType1.Hidden = true;
                Tab4PopupExportType.Hidden = false;


                if (strProductType == "2")
                {
                    ActLic.Enabled = false;
                    ActLic.Hidden = true;
                    SetWindowTitle(Constants.STANDARD_PRODUCTNAME);
                    // All six removals share one try block, so if one RemoveItem throws, the items
                    // after it stay in the pop-up.
                    try
                    {
                        Tab4PopupExportType.RemoveItem("Office365");
                        Tab4PopupExportType.RemoveItem("IMAP");
                        Tab4PopupExportType.RemoveItem("PDF");
                        Tab4PopupExportType.RemoveItem("DOC");
                        Tab4PopupExportType.RemoveItem("DOCX");
                        Tab4PopupExportType.RemoveItem("TXT");
                    }
                    catch
                    {
                    }
                    // Re-selects the first remaining entry, since the removals may have taken out
                    // the previous selection.
                    Tab4PopupExportType.SelectItem(0);

                    Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";
                }
                else if (strProductType == "3")
                {
                    ActLic.Enabled = false;
                    ActLic.Hidden = true;
                    SetWindowTitle(Constants.PRO_PRODUCTNAME);                    
                    Tab4PopupExportType.SelectItem(0);

                    
                    Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";
                }
                else
                {
                    ActLic.Enabled = true;
                    ActLic.Hidden = false;
                    SetWindowTitle(Constants.PRODUCTNAMEDEMO);
                    Tab4PopupExportType.SelectItem(0);

                    Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";

                }

               
                                                    
                // initFunc runs only after the product type, title and pop-up contents are
                // settled.
                initFunc();
               
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in VC.ViewWillAppear func");
                // On any setup failure, the activation control is enabled and shown whatever the
                // product type.
                ActLic.Enabled = true;
                ActLic.Hidden = false;
            }
            try
            {
                // Kept in its own try block so a Syncfusion registration failure is logged without
                // undoing the setup above.
                Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("<SYNCFUSION_LICENSE_KEY>");
            }
            catch (Exception ex)
            {
                string str = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + str + " in VC.IF001001");
            }
        }
        #endregion

       

       
        
    }
}
