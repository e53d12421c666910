// WARNING
//
// This file has been generated automatically by Visual Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using Foundation;
using System.CodeDom.Compiler;

namespace MacMBoxExport
{
    partial class ViewController
    {
        public delegate void RefreshNode();

        public delegate void UpdateTab4Status();

        public delegate void getDir(string dir, ref long Pid, Node nn);

        public struct structCVC
        {
            public string col0;
            public string col1;
            public string col2;
        }

        [Action("NextButtonClick:")]
        partial void NextButtonClick (NSObject sender);

        partial void PopupExportTypeClick (NSObject sender);

        partial void StopButtonClick (NSObject sender);

        partial void Tab1Email1Radio (NSObject sender);

        partial void Tab1Email2SelectFileClick (NSObject sender);

        partial void Tab1Email2SelectFolderClick (NSObject sender);

        partial void Tab1EmailSelection (NSObject sender);

        partial void Tab1UserSelection (NSObject sender);

        partial void Tab2AddFilesClick (NSObject sender);

        partial void Tab2AddFolderClick (NSObject sender);

        partial void Tab2RemoveAllClick (NSObject sender);

        partial void Tab2RemoveClick (NSObject sender);

        partial void Tab3StopButtonClick (NSObject sender);

        void ReleaseDesignerOutlets ()
        {
            if (ActLic != null) {
                ((NSObject)ActLic).Dispose ();
                ActLic = null;
            }

            if (BackButton != null) {
                ((NSObject)BackButton).Dispose ();
                BackButton = null;
            }

            if (CheckPST1 != null) {
                ((NSObject)CheckPST1).Dispose ();
                CheckPST1 = null;
            }

            if (CheckPst2 != null) {
                ((NSObject)CheckPst2).Dispose ();
                CheckPst2 = null;
            }

            if (CheckPST3 != null) {
                ((NSObject)CheckPST3).Dispose ();
                CheckPST3 = null;
            }

            if (ComboExportType != null) {
                ((NSObject)ComboExportType).Dispose ();
                ComboExportType = null;
            }

            if (ComboNameCon != null) {
                ((NSObject)ComboNameCon).Dispose ();
                ComboNameCon = null;
            }

            if (DestPathField != null) {
                ((NSObject)DestPathField).Dispose ();
                DestPathField = null;
            }

            if (FirstProgressBar != null) {
                ((NSObject)FirstProgressBar).Dispose ();
                FirstProgressBar = null;
            }

            if (NextButton != null) {
                ((NSObject)NextButton).Dispose ();
                NextButton = null;
            }

            if (PopupCellExportType != null) {
                ((NSObject)PopupCellExportType).Dispose ();
                PopupCellExportType = null;
            }

            if (PopupExportType != null) {
                ((NSObject)PopupExportType).Dispose ();
                PopupExportType = null;
            }

            if (PopupNameCon != null) {
                ((NSObject)PopupNameCon).Dispose ();
                PopupNameCon = null;
            }

            if (ProdNameLabelText1 != null) {
                ((NSObject)ProdNameLabelText1).Dispose ();
                ProdNameLabelText1 = null;
            }

            if (ProdNameLabelText2 != null) {
                ((NSObject)ProdNameLabelText2).Dispose ();
                ProdNameLabelText2 = null;
            }

            if (StopButton != null) {
                ((NSObject)StopButton).Dispose ();
                StopButton = null;
            }

            if (Tab1 != null) {
                ((NSObject)Tab1).Dispose ();
                Tab1 = null;
            }

            if (Tab1AddFiles != null) {
                ((NSObject)Tab1AddFiles).Dispose ();
                Tab1AddFiles = null;
            }

            if (Tab1AddFolder != null) {
                ((NSObject)Tab1AddFolder).Dispose ();
                Tab1AddFolder = null;
            }

            if (Tab1BusyCursor != null) {
                ((NSObject)Tab1BusyCursor).Dispose ();
                Tab1BusyCursor = null;
            }

            if (Tab1Email1Label != null) {
                ((NSObject)Tab1Email1Label).Dispose ();
                Tab1Email1Label = null;
            }

            if (Tab1Email1Label2 != null) {
                ((NSObject)Tab1Email1Label2).Dispose ();
                Tab1Email1Label2 = null;
            }

            if (Tab1Email1RadioButton != null) {
                ((NSObject)Tab1Email1RadioButton).Dispose ();
                Tab1Email1RadioButton = null;
            }

            if (Tab1Email2FileButton != null) {
                ((NSObject)Tab1Email2FileButton).Dispose ();
                Tab1Email2FileButton = null;
            }

            if (Tab1Email2FolderButton != null) {
                ((NSObject)Tab1Email2FolderButton).Dispose ();
                Tab1Email2FolderButton = null;
            }

            if (Tab1Email2FolderButtonU != null) {
                ((NSObject)Tab1Email2FolderButtonU).Dispose ();
                Tab1Email2FolderButtonU = null;
            }

            if (Tab1Email2Label != null) {
                ((NSObject)Tab1Email2Label).Dispose ();
                Tab1Email2Label = null;
            }

            if (Tab1Email2Label2 != null) {
                ((NSObject)Tab1Email2Label2).Dispose ();
                Tab1Email2Label2 = null;
            }

            if (Tab1Email2Label3 != null) {
                ((NSObject)Tab1Email2Label3).Dispose ();
                Tab1Email2Label3 = null;
            }

            if (Tab1Email2Radio != null) {
                ((NSObject)Tab1Email2Radio).Dispose ();
                Tab1Email2Radio = null;
            }

            if (Tab1Email2RadioButton != null) {
                ((NSObject)Tab1Email2RadioButton).Dispose ();
                Tab1Email2RadioButton = null;
            }

            if (Tab1Email2TextBox != null) {
                ((NSObject)Tab1Email2TextBox).Dispose ();
                Tab1Email2TextBox = null;
            }

            if (Tab1Remove != null) {
                ((NSObject)Tab1Remove).Dispose ();
                Tab1Remove = null;
            }

            if (Tab1RemoveAll != null) {
                ((NSObject)Tab1RemoveAll).Dispose ();
                Tab1RemoveAll = null;
            }

            if (this.Tab1Table != null) {
                ((NSObject)this.Tab1Table).Dispose ();
                this.Tab1Table = null;
            }

            if (Tab1TableColumn1 != null) {
                ((NSObject)Tab1TableColumn1).Dispose ();
                Tab1TableColumn1 = null;
            }

            if (Tab1UserSelectionRadio1 != null) {
                ((NSObject)Tab1UserSelectionRadio1).Dispose ();
                Tab1UserSelectionRadio1 = null;
            }

            if (Tab1UserSelectionRadio2 != null) {
                ((NSObject)Tab1UserSelectionRadio2).Dispose ();
                Tab1UserSelectionRadio2 = null;
            }

            if (Tab1UserSelectionRadio2Link != null) {
                ((NSObject)Tab1UserSelectionRadio2Link).Dispose ();
                Tab1UserSelectionRadio2Link = null;
            }

            if (Tab2 != null) {
                ((NSObject)Tab2).Dispose ();
                Tab2 = null;
            }

            if (Tab2AddFiles != null) {
                ((NSObject)Tab2AddFiles).Dispose ();
                Tab2AddFiles = null;
            }

            if (Tab2AddFolder != null) {
                ((NSObject)Tab2AddFolder).Dispose ();
                Tab2AddFolder = null;
            }

            if (Tab2OutlineView != null) {
                ((NSObject)Tab2OutlineView).Dispose ();
                Tab2OutlineView = null;
            }

            if (Tab2Remove != null) {
                ((NSObject)Tab2Remove).Dispose ();
                Tab2Remove = null;
            }

            if (Tab2RemoveAll != null) {
                ((NSObject)Tab2RemoveAll).Dispose ();
                Tab2RemoveAll = null;
            }

            if (Tab2StopButton != null) {
                ((NSObject)Tab2StopButton).Dispose ();
                Tab2StopButton = null;
            }

            if (Tab2Table != null) {
                ((NSObject)Tab2Table).Dispose ();
                Tab2Table = null;
            }

            if (Tab2TableColumn1 != null) {
                ((NSObject)Tab2TableColumn1).Dispose ();
                Tab2TableColumn1 = null;
            }

            if (this.Tab2TableU != null) {
                ((NSObject)this.Tab2TableU).Dispose ();
                this.Tab2TableU = null;
            }

            if (Tab2TitleTextLabel != null) {
                ((NSObject)Tab2TitleTextLabel).Dispose ();
                Tab2TitleTextLabel = null;
            }

            if (Tab2WaitCursor != null) {
                ((NSObject)Tab2WaitCursor).Dispose ();
                Tab2WaitCursor = null;
            }

            if (Tab2WaitMessage != null) {
                ((NSObject)Tab2WaitMessage).Dispose ();
                Tab2WaitMessage = null;
            }

            if (Tab2WaitMessage2 != null) {
                ((NSObject)Tab2WaitMessage2).Dispose ();
                Tab2WaitMessage2 = null;
            }

            if (Tab3 != null) {
                ((NSObject)Tab3).Dispose ();
                Tab3 = null;
            }

            if (Tab3DefaultFolder != null) {
                ((NSObject)Tab3DefaultFolder).Dispose ();
                Tab3DefaultFolder = null;
            }

            if (Tab3SingleVCF != null) {
                ((NSObject)Tab3SingleVCF).Dispose ();
                Tab3SingleVCF = null;
            }

            if (Tab3StopButton != null) {
                ((NSObject)Tab3StopButton).Dispose ();
                Tab3StopButton = null;
            }

            if (Tab3TableU != null) {
                ((NSObject)Tab3TableU).Dispose ();
                Tab3TableU = null;
            }

            if (Tab3WaitCursor != null) {
                ((NSObject)Tab3WaitCursor).Dispose ();
                Tab3WaitCursor = null;
            }

            if (Tab3WaitMessage != null) {
                ((NSObject)Tab3WaitMessage).Dispose ();
                Tab3WaitMessage = null;
            }

            if (Tab3WaitMessage2 != null) {
                ((NSObject)Tab3WaitMessage2).Dispose ();
                Tab3WaitMessage2 = null;
            }

            if (Tab4 != null) {
                ((NSObject)Tab4).Dispose ();
                Tab4 = null;
            }

            if (Tab4Box2 != null) {
                ((NSObject)Tab4Box2).Dispose ();
                Tab4Box2 = null;
            }

            if (Tab4Box2DestBrowseButton != null) {
                ((NSObject)Tab4Box2DestBrowseButton).Dispose ();
                Tab4Box2DestBrowseButton = null;
            }

            if (Tab4Box2DestEdit != null) {
                ((NSObject)Tab4Box2DestEdit).Dispose ();
                Tab4Box2DestEdit = null;
            }

            if (Tab4Box2DestText != null) {
                ((NSObject)Tab4Box2DestText).Dispose ();
                Tab4Box2DestText = null;
            }

            if (Tab4Box3 != null) {
                ((NSObject)Tab4Box3).Dispose ();
                Tab4Box3 = null;
            }

            if (Tab4Box3C2 != null) {
                ((NSObject)Tab4Box3C2).Dispose ();
                Tab4Box3C2 = null;
            }

            if (Tab4Box3Text != null) {
                ((NSObject)Tab4Box3Text).Dispose ();
                Tab4Box3Text = null;
            }

            if (Tab4Box4 != null) {
                ((NSObject)Tab4Box4).Dispose ();
                Tab4Box4 = null;
            }

            if (Tab4Box4EditEmail != null) {
                ((NSObject)Tab4Box4EditEmail).Dispose ();
                Tab4Box4EditEmail = null;
            }

            if (Tab4Box4EditHost != null) {
                ((NSObject)Tab4Box4EditHost).Dispose ();
                Tab4Box4EditHost = null;
            }

            if (Tab4Box4EditPassword != null) {
                ((NSObject)Tab4Box4EditPassword).Dispose ();
                Tab4Box4EditPassword = null;
            }

            if (Tab4Box4EditPort != null) {
                ((NSObject)Tab4Box4EditPort).Dispose ();
                Tab4Box4EditPort = null;
            }

            if (Tab4Box4TeaxPass != null) {
                ((NSObject)Tab4Box4TeaxPass).Dispose ();
                Tab4Box4TeaxPass = null;
            }

            if (Tab4Box4Text != null) {
                ((NSObject)Tab4Box4Text).Dispose ();
                Tab4Box4Text = null;
            }

            if (Tab4Box4TextEmail != null) {
                ((NSObject)Tab4Box4TextEmail).Dispose ();
                Tab4Box4TextEmail = null;
            }

            if (Tab4Box4TextHost != null) {
                ((NSObject)Tab4Box4TextHost).Dispose ();
                Tab4Box4TextHost = null;
            }

            if (Tab4Box4TextPort != null) {
                ((NSObject)Tab4Box4TextPort).Dispose ();
                Tab4Box4TextPort = null;
            }

            if (Tab4CheckPST1 != null) {
                ((NSObject)Tab4CheckPST1).Dispose ();
                Tab4CheckPST1 = null;
            }

            if (Tab4CheckPST2 != null) {
                ((NSObject)Tab4CheckPST2).Dispose ();
                Tab4CheckPST2 = null;
            }

            if (Tab4CheckPST3 != null) {
                ((NSObject)Tab4CheckPST3).Dispose ();
                Tab4CheckPST3 = null;
            }

            if (Tab4ComboExportType != null) {
                ((NSObject)Tab4ComboExportType).Dispose ();
                Tab4ComboExportType = null;
            }

            if (Tab4ComboNameCon != null) {
                ((NSObject)Tab4ComboNameCon).Dispose ();
                Tab4ComboNameCon = null;
            }

            if (Tab4DestPathField != null) {
                ((NSObject)Tab4DestPathField).Dispose ();
                Tab4DestPathField = null;
            }

            if (Tab4ExportOptionDesc != null) {
                ((NSObject)Tab4ExportOptionDesc).Dispose ();
                Tab4ExportOptionDesc = null;
            }

            if (Tab4FileCount != null) {
                ((NSObject)Tab4FileCount).Dispose ();
                Tab4FileCount = null;
            }

            if (Tab4FileCountStatusText != null) {
                ((NSObject)Tab4FileCountStatusText).Dispose ();
                Tab4FileCountStatusText = null;
            }

            if (Tab4FolderCountStatusText != null) {
                ((NSObject)Tab4FolderCountStatusText).Dispose ();
                Tab4FolderCountStatusText = null;
            }

            if (Tab4ItemCountStatusText != null) {
                ((NSObject)Tab4ItemCountStatusText).Dispose ();
                Tab4ItemCountStatusText = null;
            }

            if (Tab4PdfAtt != null) {
                ((NSObject)Tab4PdfAtt).Dispose ();
                Tab4PdfAtt = null;
            }

            if (Tab4PopupExportType != null) {
                ((NSObject)Tab4PopupExportType).Dispose ();
                Tab4PopupExportType = null;
            }

            if (Tab4PopupNameCon != null) {
                ((NSObject)Tab4PopupNameCon).Dispose ();
                Tab4PopupNameCon = null;
            }

            if (Tab4ProgressBar != null) {
                ((NSObject)Tab4ProgressBar).Dispose ();
                Tab4ProgressBar = null;
            }

            if (Tab4SinbleVCF != null) {
                ((NSObject)Tab4SinbleVCF).Dispose ();
                Tab4SinbleVCF = null;
            }

            if (Tab4StatusText != null) {
                ((NSObject)Tab4StatusText).Dispose ();
                Tab4StatusText = null;
            }

            if (Tab4StatusText2 != null) {
                ((NSObject)Tab4StatusText2).Dispose ();
                Tab4StatusText2 = null;
            }

            if (Tab4StatusText3 != null) {
                ((NSObject)Tab4StatusText3).Dispose ();
                Tab4StatusText3 = null;
            }

            if (this.Tab4Table != null) {
                ((NSObject)this.Tab4Table).Dispose ();
                this.Tab4Table = null;
            }

            if (Tab4TableColumn1 != null) {
                ((NSObject)Tab4TableColumn1).Dispose ();
                Tab4TableColumn1 = null;
            }

            if (Tab4TableColumn2 != null) {
                ((NSObject)Tab4TableColumn2).Dispose ();
                Tab4TableColumn2 = null;
            }

            if (Tab4TableColumn3 != null) {
                ((NSObject)Tab4TableColumn3).Dispose ();
                Tab4TableColumn3 = null;
            }

            if (Tab4TableColumn4 != null) {
                ((NSObject)Tab4TableColumn4).Dispose ();
                Tab4TableColumn4 = null;
            }

            if (Tab5 != null) {
                ((NSObject)Tab5).Dispose ();
                Tab5 = null;
            }

            if (Tab5FileCount != null) {
                ((NSObject)Tab5FileCount).Dispose ();
                Tab5FileCount = null;
            }

            if (Tab5FileCountStatusText != null) {
                ((NSObject)Tab5FileCountStatusText).Dispose ();
                Tab5FileCountStatusText = null;
            }

            if (Tab5FolderCountStatusText != null) {
                ((NSObject)Tab5FolderCountStatusText).Dispose ();
                Tab5FolderCountStatusText = null;
            }

            if (Tab5ItemCountStatusText != null) {
                ((NSObject)Tab5ItemCountStatusText).Dispose ();
                Tab5ItemCountStatusText = null;
            }

            if (Tab5LogFileStatus1 != null) {
                ((NSObject)Tab5LogFileStatus1).Dispose ();
                Tab5LogFileStatus1 = null;
            }

            if (Tab5LongFileStatus != null) {
                ((NSObject)Tab5LongFileStatus).Dispose ();
                Tab5LongFileStatus = null;
            }

            if (Tab5ProgressBar != null) {
                ((NSObject)Tab5ProgressBar).Dispose ();
                Tab5ProgressBar = null;
            }

            if (Tab5StatusText != null) {
                ((NSObject)Tab5StatusText).Dispose ();
                Tab5StatusText = null;
            }

            if (Tab5StatusText2 != null) {
                ((NSObject)Tab5StatusText2).Dispose ();
                Tab5StatusText2 = null;
            }

            if (Tab5StatusText3 != null) {
                ((NSObject)Tab5StatusText3).Dispose ();
                Tab5StatusText3 = null;
            }

            if (this.Tab5TableU != null) {
                ((NSObject)this.Tab5TableU).Dispose ();
                this.Tab5TableU = null;
            }

            if (TabView != null) {
                ((NSObject)TabView).Dispose ();
                TabView = null;
            }

            if (Tab4PopupExportType1 != null) {
                ((NSObject)Tab4PopupExportType1).Dispose ();
                Tab4PopupExportType1 = null;
            }
        }
    }
}
