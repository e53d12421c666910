/*
 * Drives back navigation and a few button actions for a tabbed wizard, and declares the storyboard
 * outlets for its tabs and controls. BackButtonClick checks which tab is selected and moves one
 * step back by tab index, resetting the Back, Next and Stop buttons to suit that step; going back
 * from Tab3 also clears the outline data and the stop state. BrowseButtonClick writes the chosen
 * destination folder to both a text field and the stored path string, and falls back to the
 * Desktop if selection fails. The Buy and Help handlers open URLs through the shell and only log
 * failures.
 */
using System;
using System.IO;
using AppKit;
using Foundation;
using System.Diagnostics;
using Microsoft.Kiota.Abstractions.Authentication;
using Microsoft.Identity.Client;
using Microsoft.Graph;
using System.Timers;
using System.Data;
using System.Drawing;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		#region Tab3 Property
		/// <summary>
		/// Compared by reference with TabView.Selected in BackButtonClick to find the current step.
		/// </summary>
		[Outlet]
		private NSTabViewItem Tab3 { get; set; }

		#endregion

		#region Tab4 Property
		[Outlet]
		private NSTabViewItem Tab4 { get; set; }

		#endregion

		#region Tab5 Property
		[Outlet]
		private NSTabViewItem Tab5 { get; set; }

		#endregion

		/// <summary>
		/// BackButtonClick selects items 0 to 3 by index, so the tab order in the storyboard must
		/// stay as that method expects.
		/// </summary>
		[Outlet]
		private NSTabView TabView { get; set; }

		#region ButtonCode
		[Action("AboutUsButtonClick:")]
        private void AboutUsButtonClick (NSObject sender)
        {
            
        }

        /// <summary>
        /// Each tab check has its own try block, and a matching branch returns so that no later
        /// check runs against the tab it just selected. An exception logs, shows a warning alert
        /// and returns, which skips the remaining checks.
        /// </summary>
        [Action("BackButtonClick:")]
		private void BackButtonClick (NSObject sender)
		{
            try
            {
                // From Tab2 the only earlier step is the first tab, so Back is disabled and hidden
                // there.
                if (TabView.Selected == Tab2)
                {
	                TabView.Select(TabView.Item(0));
	                BackButton.Enabled = false;
	                BackButton.Hidden = true;
	                StopButton.Hidden = true;
	                NextButton.Enabled = true;
	                NextButton.Hidden = false;
	                NextButton.Title = "Next";
	                return;
	            }
            }
            catch (Exception ex)
            {
                // The message uses the full exception text, stack trace included, for both the log
                // and the alert.
                var msg = $"{ex} exception caught";
                Log.WriteErrorLog(" "+msg+" in VC.BackButtonClick01 func");
                var backErr1 = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = msg
                };
                backErr1.RunModal();
                return;
            }

            try
            {
		            if (TabView.Selected == Tab3)
		            {
		                NSTabViewItem tab;
		                // Tab1NextFlag decides whether the user passed through the tab at index 1.
		                // For example, a flag of 1 returns to index 1 with Back shown, while 0
		                // returns to index 0 with Back hidden.
		                if (Tab1NextFlag != 0)
		                {
		                    tab = TabView.Item(1);
		                    BackButton.Enabled = true;
		                    BackButton.Hidden = false;
		                }
		                else
		                {
			                tab = TabView.Item(0);
			                BackButton.Enabled = false;
			                BackButton.Hidden = true;
		                }

		                TabView.Select(tab);
		                StopButton.Hidden = true;
		                NextButton.Enabled = true;
		                NextButton.Hidden = false;
		                NextButton.Title = "Next";
		                // Clearing the node list and reloading the outline leaves no nodes from
		                // the earlier pass on screen. Re-enabling Tab3StopButton and setting
		                // Tab2StopFlag to 0 resets the stop state for the next forward pass.
		                nodeTree.NodeList.Clear();
		                Tab3TableU.ReloadData();
		                Tab3StopButton.Enabled = true;
		                Tab2StopFlag = 0;
		                return;
		            }		   
            }
            catch (Exception ex)
            {
                var msg = $"{ex} exception caught";
                Log.WriteErrorLog(" "+msg+" in VC.BackButtonClick02 func");

                var backErr1 = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = msg
                };
                backErr1.RunModal();
                return;
            }
            try
            {
                // Tab4 goes back to index 2, and Back stays visible because earlier steps remain.
                if (TabView.Selected == Tab4)
		            {
		                TabView.Select (TabView.Item(2));
		                BackButton.Enabled = true;
		                BackButton.Hidden = false;
		                StopButton.Hidden = true;
		                NextButton.Enabled = true;
		                NextButton.Hidden = false;
		                NextButton.Title = "Next";
		                return;
		                }
            }
            catch (Exception ex)
            {
                var msg = $"{ex} exception caught";
                Log.WriteErrorLog(" "+msg+" in VC.BackButtonClick03 func");
                
                var backErr1 = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = msg,
                };
                backErr1.RunModal();
                return;
            }

            try
            {
	            // This is the last check, so it needs no return. Going back to index 3 relabels
	            // Next as "Export" and restores the Stop title.
	            if(TabView.Selected == Tab5)
	            {
		                TabView.Select (TabView.Item(3));
		                NextButton.Title = "Export";
		                BackButton.Enabled = true;
		                BackButton.Hidden = false;
		                StopButton.Hidden = true;
		                StopButton.Title = "Stop";
		                NextButton.Enabled = true;
		                NextButton.Hidden = false;
	            }
            }
            catch (Exception ex)
            {
                var msg = $"{ex} exception caught";
                Log.WriteErrorLog(" "+msg+" in VC.BackButtonClick03 func");
                
                // Same alert as the other blocks; the user sees the raw exception message.
                var backErr1 = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = msg,
                };
                backErr1.RunModal();
            }
		}
		[Action("BrowseButtonClick:")]
		private void BrowseButtonClick (NSObject sender)
		{
			try
			{
				// Only a single directory can be picked. Files are excluded, so the result is
				// always a folder path.
				var folderBrw = NSOpenPanel.OpenPanel;
				folderBrw.CanChooseFiles = false;
				folderBrw.AllowsMultipleSelection = false;
				folderBrw.CanChooseDirectories = true;
				// A return value of 1 is the OK response, so cancelling leaves both the field and
				// the stored path unchanged.
				if (folderBrw.RunModal () == 1) {
		                var path = folderBrw.Url.Path;
		                // The field and strDestFilePathTab3 are set together, so the displayed
		                // destination and the stored one stay the same.
		                Tab4DestPathField.StringValue = path;
		                strDestFilePathTab3 = path;
		            }
			}
			catch (Exception ex)
			{
				var msg = $"{ex} exception caught";
				Log.WriteErrorLog(" "+msg+" in BrowseButtonClick func");
			      var warningfolderBrw = new NSAlert() {
			      	AlertStyle = NSAlertStyle.Warning,
			      	MessageText = "Error003: Error occured during destination folder selection. " + msg + " Desktop has been set as a destination folder.",
			      	Icon = NSImage.ImageNamed (NSImageName.Caution),
			      };
			      warningfolderBrw.RunModal ();        
			      // After any failure both the field and the stored path are set to the user's
			      // Desktop folder, so a destination is still defined.
			      Tab4DestPathField.StringValue = Environment.GetFolderPath (Environment.SpecialFolder.Desktop);
			      strDestFilePathTab3 = Environment.GetFolderPath (Environment.SpecialFolder.Desktop);
			}
		}

        /// <summary>
        /// Opens the buy page
        /// </summary>
        /// <param name="sender"></param>
        [Action("BuyButtonClick:")]
        private void BuyButtonClick(NSObject sender)
        {
            try
            {
                // UseShellExecute is needed so the URL is handed to the system's default handler
                // and not started as an executable. A failure is only logged, and the user sees
                // nothing.
                System.Diagnostics.Process.Start(new ProcessStartInfo(Constants.BUYURL) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                var msg = $"{ex} exception caught";
                Log.WriteErrorLog(" " + msg + " in VC.BuyBottonClick func");
            }
        }
        /// <summary>
        /// Opens the help page
        /// </summary>
        /// <param name="sender"></param>
        [Action ("HelpButtonClick:")]
		private void HelpButtonClick (NSObject sender)
		{
            try
            {
                // Opens the help URL in the same way as the buy handler, and a failure is only
                // logged.
                System.Diagnostics.Process.Start(new ProcessStartInfo(Constants.HELPURL) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
			        var msg = $"{ex} exception caught";
			        Log.WriteErrorLog (" " + msg + " in VC.HelpButtonClick func");
            }
		}
		#endregion

		#region Tab2
			/// <summary>
			/// Outlets are bound by property name to storyboard connections, so renaming one
			/// requires updating its connection.
			/// </summary>
			[Outlet]
			private NSTextField Tab2WaitMessage { get; set; }
			[Outlet]
			private NSTextField Tab2WaitMessage2{ get; set; }
		#endregion

		#region Tab3

		[Outlet]
		private NSButton Tab3DefaultFolder { get; set; }

		[Outlet]
		private NSButton Tab3SingleVCF { get; set; }

		[Outlet]
		private NSButton Tab3StopButton { get; set; }

		/// <summary>
		/// An outline view whose contents BackButtonClick reloads after clearing nodeTree.NodeList.
		/// </summary>
		[Outlet]
		private NSOutlineView Tab3TableU { get; set; }

		[Outlet]
		private NSProgressIndicator Tab3WaitCursor { get; set; }

		[Outlet]
		private NSTextField Tab3WaitMessage { get; set; }

		[Outlet]
		private NSTextField Tab3WaitMessage2 { get; set; }
		#endregion

		#region Tab4
		[Outlet]
		private NSBox Tab4Box2 { get; set; }

		[Outlet]
		private NSButton Tab4Box2DestBrowseButton { get; set; }

		[Outlet]
		private NSTextField Tab4Box2DestEdit { get; set; }

		[Outlet]
		private NSTextField Tab4Box2DestText { get; set; }

		[Outlet]
		private NSBox Tab4Box3 { get; set; }

		[Outlet]
		private NSPopUpButton Tab4Box3C2 { get; set; }

		[Outlet]
		private NSTextField Tab4Box3Text { get; set; }

		[Outlet]
		private NSBox Tab4Box4 { get; set; }

		[Outlet]
		private NSTextField Tab4Box4EditEmail { get; set; }

		[Outlet]
		private NSTextField Tab4Box4EditHost { get; set; }

		/// <summary>
		/// A secure text field, so the typed password is masked on screen.
		/// </summary>
		[Outlet]
		private NSSecureTextField Tab4Box4EditPassword { get; set; }

		[Outlet]
		private NSTextField Tab4Box4EditPort { get; set; }

		[Outlet]
		private NSTextField Tab4Box4TeaxPass { get; set; }

		[Outlet]
		private NSTextField Tab4Box4Text { get; set; }

		[Outlet]
		private NSTextField Tab4Box4TextEmail { get; set; }

		[Outlet]
		private NSTextField Tab4Box4TextHost { get; set; }

		[Outlet]
		private NSTextField Tab4Box4TextPort { get; set; }

		[Outlet]
		private NSButton Tab4CheckPST1 { get; set; }

		[Outlet]
		private NSButton Tab4CheckPST2 { get; set; }

		[Outlet]
		private NSPopUpButton Tab4CheckPST3 { get; set; }

		[Outlet]
		private NSComboBox Tab4ComboExportType { get; set; }

		[Outlet]
		private NSComboBox Tab4ComboNameCon { get; set; }

		/// <summary>
		/// Shows the destination chosen in BrowseButtonClick, or the Desktop fallback.
		/// </summary>
		[Outlet]
		private NSTextField Tab4DestPathField { get; set; }

		[Outlet]
		private NSTextField Tab4ExportOptionDesc { get; set; }

		[Outlet]
		private NSTextField Tab4FileCount { get; set; }

		[Outlet]
		private NSTextField Tab4FileCountStatusText { get; set; }

		[Outlet]
		private NSTextField Tab4FolderCountStatusText { get; set; }

		[Outlet]
		private NSTextField Tab4ItemCountStatusText { get; set; }

		[Outlet]
		private NSButton Tab4PdfAtt { get; set; }

		[Outlet]
		private NSPopUpButton Tab4PopupExportType { get; set; }

		[Outlet]
		private NSPopUpButton Tab4PopupExportType1 { get; set; }

		[Outlet]
		private NSPopUpButton Tab4PopupNameCon { get; set; }

		[Outlet]
		private NSProgressIndicator Tab4ProgressBar { get; set; }

		[Outlet]
		private NSButton Tab4SinbleVCF { get; set; }

		[Outlet]
		private NSTextField Tab4StatusText { get; set; }

		[Outlet]
		private NSTextField Tab4StatusText2 { get; set; }

		[Outlet]
		private NSTextField Tab4StatusText3 { get; set; }

		[Outlet]
		private NSTableView Tab4Table { get; set; }

		[Outlet]
		private NSTableColumn Tab4TableColumn1 { get; set; }

		[Outlet]
		private NSTableColumn Tab4TableColumn2 { get; set; }

		[Outlet]
		private NSTableColumn Tab4TableColumn3 { get; set; }

		[Outlet]
		private NSTableColumn Tab4TableColumn4 { get; set; }

		#endregion
		#region Tab5
		/// <summary>
		/// Tab5 outlets; like all outlets here they are set from the storyboard and not created in
		/// this code.
		/// </summary>
		[Outlet]
		private NSTextField Tab5FileCount { get; set; }

		[Outlet]
		private NSTextField Tab5FileCountStatusText { get; set; }

		[Outlet]
		private NSTextField Tab5FolderCountStatusText { get; set; }

		[Outlet]
		private NSTextField Tab5ItemCountStatusText { get; set; }

		[Outlet]
		private NSTextField Tab5LogFileStatus1 { get; set; }

		[Outlet]
		private NSTextField Tab5LongFileStatus { get; set; }

		[Outlet]
		private NSProgressIndicator Tab5ProgressBar { get; set; }

		[Outlet]
		private NSTextField Tab5StatusText { get; set; }

		[Outlet]
		private NSTextField Tab5StatusText2 { get; set; }

		[Outlet]
		private NSTextField Tab5StatusText3 { get; set; }

		[Outlet]
		private NSTableView Tab5TableU { get; set; }
		#endregion
	}
}
