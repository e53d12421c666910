/*
 * Part of the main view controller. It sets up the licence and about dialogs when their segues
 * fire, and turns Aspose MAPI emails, contacts and calendar items into single CSV rows. It also
 * finds the Thunderbird profiles folder, checks whether a file looks like a mailbox, counts items
 * per input file, and wraps an image path in an HTML page. The CSV builders read each field inside
 * its own try, so a field whose read throws becomes an empty quoted field and the rest of the row
 * is still built. The counting methods share iFileCount, iFileCountVirtual, folderFlag,
 * inputListFin and the count lists with the rest of the class.
 */
using System;
using System.Collections.Generic;

using AppKit;
using Foundation;
using System.IO;

using Aspose.Email.Storage.Mbox;
using Aspose.Email.Mapi;
using System.Text;


namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		/// <summary>
		/// Configures the destination dialog by segue identifier; any other identifier only gets
		/// the base handling.
		/// </summary>
		public override void PrepareForSegue(NSStoryboardSegue segue, NSObject sender)
		{
			base.PrepareForSegue(segue, sender);

			//set the View Controller property of the DestinationController
			switch (segue.Identifier)
			{
				case ("LicModalSegue")://to handle Activate button click

					ActivateLicDlg ActLicDlg = (ActivateLicDlg)segue.DestinationController;
					// Runs when the activation dialog raises HideActButton. It re-reads "PType:"
					// from the config file into strProductType and reconfigures the window: "2" is
					// standard, "3" is pro, and anything else is the demo.
					ActLicDlg.HideActButton += (s, e) =>
					{
						this.ActLic.Hidden = true;
						//Re-read the config file and set the flag and Re-Set the product title
						strProductType = ReadEntryFromConfigFile(Constants.CONFIGFILE, "PType:");
						if (strProductType == "2")
						{
							ActLic.Enabled = false;
							ActLic.Hidden = true;
							SetWindowTitle(Constants.STANDARD_PRODUCTNAME);

							// For the standard type, this swaps which of the two export popups is
							// visible and then trims the visible one.
							Tab4PopupExportType1.Hidden = true;
							Tab4PopupExportType.Hidden = false;

							//remove the options other than "Export to PST"
							try
							{
								// The removals share one try with an empty catch, so an exception
								// from any call skips the removals after it without reporting
								// anything.
								this.Tab4PopupExportType.RemoveItem("Office365");
								this.Tab4PopupExportType.RemoveItem("IMAP");

								this.Tab4PopupExportType.RemoveItem("PDF");
								this.Tab4PopupExportType.RemoveItem("DOC");
								this.Tab4PopupExportType.RemoveItem("DOCX");
								this.Tab4PopupExportType.RemoveItem("TXT");
							}
							catch { }

							//Select the first option
							this.Tab4PopupExportType.SelectItem(0);
							this.Tab4ExportOptionDesc.StringValue = "It exports messages as .pst file.";
						}
						else if (strProductType == "3")
						{
							ActLic.Enabled = false;
							ActLic.Hidden = true;
							SetWindowTitle(Constants.PRO_PRODUCTNAME);
						}
						else
						{
							// Any other value, including whatever the config read returns when the
							// entry is absent, shows and enables the Activate button again under
							// the demo title.
							ActLic.Enabled = true;
							ActLic.Hidden = false;
							SetWindowTitle(Constants.PRODUCTNAMEDEMO);
						}
					};
					// Both dialogs get this controller as their Presentor before they are shown.
					ActLicDlg.Presentor = this;
					break;
				case ("AbtModalSegue"):
					AboutUsDlg AbtLicDlg = (AboutUsDlg)segue.DestinationController;
					AbtLicDlg.Presentor = this;
					break;
			}

		}

		/// <summary>
		/// Builds six columns: delivery time, subject, body, sender address, To and Cc. Each is
		/// wrapped in double quotes and followed by a comma, so the row ends with a trailing comma.
		/// A null text property makes Replace throw, and the catch writes "" for that column. For
		/// example, a subject of He said "hi" becomes "He said ""hi""",. An exception outside the
		/// per-field blocks returns whatever was built so far.
		/// </summary>
		string GetEmailCSVString(MapiMessage mapiMessageItem)
		{
			string strCSVData = string.Empty;
			try
			{
				char chrDblQuote = '\"';
				char chrComma = ',';

				#region Message Info
				try
				{
					// DeliveryTime is formatted with the current culture's default date format and
					// its quotes are not doubled.
					strCSVData += chrDblQuote + mapiMessageItem.DeliveryTime.ToString() + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				try
				{
					strCSVData += chrDblQuote + mapiMessageItem.Subject.Replace("\"", "\"\"") + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				// Embedded quotes are doubled in every text field, so a quote inside one stays in
				// its column.
				try
				{
					string strBody = mapiMessageItem.Body;
					strBody = strBody.Replace("\"", "\"\"");
					strCSVData += chrDblQuote + strBody + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				try
				{
					strCSVData += chrDblQuote + mapiMessageItem.SenderEmailAddress.Replace("\"", "\"\"") + chrDblQuote + chrComma;
				}
				catch
				{
					strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma;
				}

				try
				{
					strCSVData += chrDblQuote + mapiMessageItem.DisplayTo.Replace("\"", "\"\"") + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				try
				{
					strCSVData += chrDblQuote + mapiMessageItem.DisplayCc.Replace("\"", "\"\"") + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }
				#endregion

			}
			catch
			{
			}
			return strCSVData;
		}

		/// <summary>
		/// Writes one long fixed sequence of contact columns. Bare commas are empty, unquoted
		/// placeholder columns that keep the filled values at their positions. Name, company,
		/// address and phone values are quoted but their embedded quotes are not doubled.
		/// </summary>
		string GetContactCSVString(MapiContact mapiContactItem)
		{
			string strCSVData = string.Empty;
			try
			{
				char chrDblQuote = '\"';
				char chrComma = ',';

				#region Contact Details
				#region Contact Name
				// If NameInfo itself is null, the first read throws before anything is appended,
				// and the catch writes all five name columns as "".
				try
				{
					strCSVData += chrDblQuote + mapiContactItem.NameInfo.DisplayNamePrefix + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.NameInfo.GivenName + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.NameInfo.MiddleName + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.NameInfo.Surname + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.NameInfo.Generation + chrDblQuote + chrComma;
				}
				catch
				{
					strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma;
					strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma;
					strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma;
					strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma;
					strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma;
				}

				#endregion
				#region Organization
				try
				{
					strCSVData += chrDblQuote + mapiContactItem.ProfessionalInfo.CompanyName + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.ProfessionalInfo.DepartmentName + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.ProfessionalInfo.Title + chrDblQuote + chrComma;//Job Title
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }
				#endregion
				#region Business
				try
				{
					strCSVData += chrDblQuote + mapiContactItem.PhysicalAddresses.WorkAddress.Street + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				// Two empty columns sit between the work street and the work city.
				strCSVData += chrComma;
				strCSVData += chrComma;

				try
				{
					strCSVData += chrDblQuote + mapiContactItem.PhysicalAddresses.WorkAddress.City + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.PhysicalAddresses.WorkAddress.StateOrProvince + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.PhysicalAddresses.WorkAddress.PostalCode + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.PhysicalAddresses.WorkAddress.Country + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }
				#endregion
				#region Home
				try
				{
					strCSVData += chrDblQuote + mapiContactItem.PhysicalAddresses.HomeAddress.Street + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				strCSVData += chrComma;
				strCSVData += chrComma;

				try
				{
					strCSVData += chrDblQuote + mapiContactItem.PhysicalAddresses.HomeAddress.City + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.PhysicalAddresses.HomeAddress.StateOrProvince + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.PhysicalAddresses.HomeAddress.PostalCode + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.PhysicalAddresses.HomeAddress.Country + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }
				#endregion
				#region Other
				// Eight empty columns with no values of their own.
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				#endregion
				#region Telephone Numbers
				try
				{
					// Business fax comes before the business telephone; if ElectronicAddresses or
					// BusinessFax is null, both columns fall back to "".
					strCSVData += chrDblQuote + mapiContactItem.ElectronicAddresses.BusinessFax.FaxNumber + chrDblQuote + chrComma;
					strCSVData += chrDblQuote + mapiContactItem.Telephones.BusinessTelephoneNumber + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				// Five empty columns precede the home telephone.
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;

				try
				{
					strCSVData += chrDblQuote + mapiContactItem.Telephones.HomeTelephoneNumber + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				strCSVData += chrComma;
				strCSVData += chrComma;

				try
				{
					strCSVData += chrDblQuote + mapiContactItem.Telephones.MobileTelephoneNumber + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				strCSVData += chrComma;
				try
				{
					strCSVData += chrDblQuote + mapiContactItem.Telephones.OtherTelephoneNumber + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				// This column is written as an empty quoted value rather than a bare comma.
				strCSVData += chrDblQuote + "" + chrDblQuote + chrComma;
				#endregion
				#region Dates

				// Unlike other fields, a failed anniversary or birthday read writes the literal
				// "0-0-00" instead of an empty field. Otherwise the date uses the current
				// culture's ToString format.
				try
				{
					strCSVData += chrDblQuote + mapiContactItem.Events.WeddingAnniversary.ToString() + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote + "0-0-00" + chrDblQuote + chrComma; }

				strCSVData += chrComma;
				strCSVData += chrComma;

				try
				{
					strCSVData += chrDblQuote + mapiContactItem.Events.Birthday.ToString() + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote + "0-0-00" + chrDblQuote + chrComma; }

				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;

				#endregion
				#region Internet-Email1
				try
				{
					strCSVData += chrDblQuote + mapiContactItem.ElectronicAddresses.Email1.EmailAddress + chrDblQuote + chrComma;
				}
				catch
				{
					strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma;
				}

				// The email type column is always the constant SMTP, even when the address read
				// failed, followed by an empty quoted column.
				strCSVData += chrDblQuote + "SMTP" + chrDblQuote + chrComma;
				strCSVData += chrDblQuote + "" + chrDblQuote + chrComma;
				#endregion
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;

				try
				{
					// The quoted value is whatever Gender converts to through string
					// concatenation.
					strCSVData += chrDblQuote.ToString() + mapiContactItem.PersonalInfo.Gender + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				strCSVData += chrComma;
				#region Notes

				try
				{
					// Notes are cleaned in three steps: the marker is removed, every double quote
					// is deleted (not doubled as in the email row), and the result is cut to 32500
					// characters. For example, 40000 characters of notes keep only the first
					// 32500. Null notes make IndexOf throw, which writes "".
					string stNotes = mapiContactItem.PersonalInfo.Notes;
					// The marker is stripped in any letter case, as the check finds it.
					if (stNotes.IndexOf("NOTE;ENCODING=OTED-PRINTABLE:", StringComparison.OrdinalIgnoreCase) != -1)
					{
						stNotes = stNotes.Replace("NOTE;ENCODING=OTED-PRINTABLE:", "", StringComparison.OrdinalIgnoreCase);
					}
					stNotes = stNotes.Replace("\"", "");
					if (stNotes.Length > 32500)
					{
						stNotes = stNotes.Remove(32500);
					}
					strCSVData += chrDblQuote + stNotes + chrDblQuote + chrComma;
				}
				catch
				{ strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				#endregion
				#endregion

			}
			catch
			{
			}
			return strCSVData;
		}

		/// <summary>
		/// Builds calendar columns in this order: subject, start, end, all-day flag, reminder
		/// ON/OFF, reminder file, two empty columns, billing, first category, location and mileage.
		/// Values are quoted without doubling embedded quotes.
		/// </summary>
		string GetCalendarCSVString(MapiCalendar mapiCalendarItem)
		{
			string strCSVData = string.Empty;
			try
			{
				char chrDblQuote = '\"';
				char chrComma = ',';

				#region Message Info
				try
				{
					strCSVData += chrDblQuote + mapiCalendarItem.Subject + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				try
				{
					// Start and end go through Convert.ToDateTime and are printed in the current
					// culture's format; a conversion failure writes "".
					strCSVData += chrDblQuote + Convert.ToDateTime(mapiCalendarItem.StartDate).ToString() + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				try
				{
					strCSVData += chrDblQuote + Convert.ToDateTime(mapiCalendarItem.EndDate).ToString() + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				try
				{
					strCSVData += chrDblQuote + mapiCalendarItem.IsAllDay.ToString() + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				try
				{
					// Only a true ReminderSet gives ON; false gives OFF.
					if (mapiCalendarItem.ReminderSet == true) { strCSVData += chrDblQuote + "ON" + chrDblQuote + chrComma; }
					else { strCSVData += chrDblQuote + "OFF" + chrDblQuote + chrComma; }
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				try
				{
					strCSVData += chrDblQuote + mapiCalendarItem.ReminderFileParameter + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }



				strCSVData += chrComma;

				strCSVData += chrComma;

				try
				{
					strCSVData += chrDblQuote + mapiCalendarItem.Billing + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				try
				{
					// Only the first category is exported; a null or empty Categories collection
					// throws, and the column becomes "".
					strCSVData += chrDblQuote + mapiCalendarItem.Categories[0] + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				try
				{
					strCSVData += chrDblQuote + mapiCalendarItem.Location + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				try
				{
					strCSVData += chrDblQuote + mapiCalendarItem.Mileage + chrDblQuote + chrComma;
				}
				catch { strCSVData += chrDblQuote.ToString() + chrDblQuote + chrComma; }

				#endregion
			}
			catch
			{
			}
			return strCSVData;
		}

		/// <summary>
		/// Checks the user profile's Library/Thunderbird/Profiles directory. If it exists, its path
		/// is stored and ThunderbirdInstallFlag is set. If not, the path text becomes "Not Found",
		/// the flag is cleared and Tab1NextFlag is set to 1; the found branch leaves Tab1NextFlag
		/// unchanged.
		/// </summary>
		public void FindThunderbirdPath()
		{
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			folderPath = folderPath + "/Library/Thunderbird/Profiles";

			if (System.IO.Directory.Exists(folderPath))
			{
				strThunderBPath = folderPath;
				ThunderbirdInstallFlag = true;
			}
			else
			{
				strThunderBPath = "Not Found";
				ThunderbirdInstallFlag = false;
				Tab1NextFlag = 1;
			}
		}

		/// <summary>
		/// Treats a file as a mailbox when its first bytes, decoded as UTF-8, contain "From " or
		/// "From:". At most 5000 bytes are read: a 3000-byte file is read whole, and a 10000-byte
		/// file is read only for its first 5000. Any exception, such as a missing or unreadable
		/// file, leaves the result false.
		/// </summary>
		bool CheckSignature(string fileName)
		{
			bool fileCheck = false;
			try
			{
				byte[] bdata = null;
				using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				{
					if (fileStream != null)
					{
						using (BinaryReader br = new BinaryReader(fileStream))
						{
							// The length comes from a separate FileInfo lookup, not from the open
							// stream.
							long iFileLength = new FileInfo(fileName).Length;
							if (iFileLength > 5000)
							{
								bdata = br.ReadBytes(5000);

								string stHeader = System.Text.Encoding.UTF8.GetString(bdata);
								fileCheck = stHeader.Contains("From ");
								if (fileCheck == false)
								{
									fileCheck = stHeader.Contains("From:");
								}
							}
							else
							{
								// This branch only runs for lengths of 5000 or less, so the int
								// cast keeps the full value.
								bdata = br.ReadBytes((int)iFileLength);

								string stHeader = System.Text.Encoding.UTF8.GetString(bdata);
								fileCheck = stHeader.Contains("From ");
								if (fileCheck == false)
								{
									fileCheck = stHeader.Contains("From:");
								}
							}
						}
						fileStream.Close();
					}
				}
			}
			catch
			{
			}

			return fileCheck;
		}

		/// <summary>
		/// Uses iFileCount to pick the input path and iFileCountVirtual as the slot in
		/// TotEmailCountList. With folderFlag 0, it opens the path as an mbox through
		/// MboxrdStorageReader and stores the item total in that slot. Any other folderFlag just
		/// adds one to the slot.
		/// </summary>
		public void GetTotalMailsCount()
		{
			int iFileIndex = iFileCount;
			int iVirtualIndex = iFileCountVirtual;

			MboxrdStorageReader readerAsp = null;
			FileStream fReader = null;

			if (folderFlag == 0)
			{
				try
				{
					fReader = new FileStream(inputListFin[iFileIndex], FileMode.Open, FileAccess.Read);
					MboxLoadOptions options = new MboxLoadOptions();
					readerAsp = new MboxrdStorageReader(fReader, options);
				}
				catch (System.Exception ex)
				{
					string emessage = String.Format("{0} exception caught", ex);
					Log.WriteErrorLog(" " + emessage + " in GetTotalMailsCount1 func");
					// On open failure this returns before the cleanup below, so a stream opened
					// before the reader failed is closed here.
					if (fReader != null)
					{
						fReader.Close();
					}
					return;
				}

				// A failure while counting is logged and leaves the slot unchanged, but execution
				// still falls through to the cleanup below.
				int iTotCount = 0;
				try
				{
					iTotCount = readerAsp.GetTotalItemsCount();
					TotEmailCountList[iVirtualIndex] = iTotCount;
				}
				catch (System.Exception ex)
				{
					string emessage = String.Format("{0} exception caught", ex);
					Log.WriteErrorLog(" " + emessage + " in VC.GetTotalMailsCount2");
				}


			}
			else
			{
				TotEmailCountList[iVirtualIndex] += 1;
			}

			// The reader is disposed before the underlying stream is closed, and each is released
			// only if it was created.
			if (readerAsp != null)
			{
				readerAsp.Dispose();
			}
			if (fReader != null)
			{
				fReader.Close();
			}
		}

		/// <summary>
		/// Loads the whole file at inputListFin[iFileCount] into memory and counts case-insensitive
		/// BEGIN:VCALENDAR markers into TotCalendarCountList at the same index. It has no try, so
		/// read errors reach the caller and leave the count untouched.
		/// </summary>
		void GetTotalCalendarCount()
		{
			byte[] data = File.ReadAllBytes(inputListFin[iFileCount]);
			string documentText = System.Text.Encoding.UTF8.GetString(data);

			#region Find total no of 'BEGIN:VCALENDAR'
			int calendarCount = 0;
			int iFileIndex = iFileCount;
			int indexOfBeginVcalendar = documentText.IndexOf("BEGIN:VCALENDAR", 0, StringComparison.OrdinalIgnoreCase);
			while (indexOfBeginVcalendar != -1)
			{
				calendarCount++;
				// Each search resumes 15 characters past the last match, which is the marker's
				// length, so matches never overlap. For example, text holding two calendars gives
				// a count of 2.
				indexOfBeginVcalendar = documentText.IndexOf("BEGIN:VCALENDAR", indexOfBeginVcalendar + 15, StringComparison.OrdinalIgnoreCase);
			}
			TotCalendarCountList[iFileIndex] = calendarCount;
			#endregion
		}

		/// <summary>
		/// Returns an HTML page with the image as the body background; the path is HTML-encoded
		/// inside single quotes, so a quote in it stays part of the attribute.
		/// </summary>
		public string ImagePathToHtml(string imagePath)
		{
			// The CSS pins the image to the top, does not tile it, and scales it to fit within the
			// page.
			return @"
                            <HTML>
                                <style>
                                body {
                                    background-position: top;
	                                background-repeat: no-repeat;
	                                background-size: contain;
                                }
                                </style>
                                <body background='" + System.Net.WebUtility.HtmlEncode(imagePath) + @"'></body>
                            </HTML>";
		}
	}
}
