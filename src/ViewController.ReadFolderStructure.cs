/*
 * Turns one input file into converted items, choosing by the path's ending between a mailbox pass,
 * a contact pass, a calendar pass and a single-message load. For mailboxes an Aspose mbox reader
 * is probed first. When it finds fewer than two messages, the raw lines are cut at "From "
 * separators instead and each piece is parsed from a temp file, with the StreamReader and leftover
 * text carrying over from one message to the next. CSV and ICS text is cut into one card or
 * calendar at a time and written out inside their own loops, while every message goes through one
 * loop that writes it by mode and then fetches the next. Progress lives in shared fields such as
 * the total counters, their per-file lists and the status strings, and UI refreshes are only
 * queued on the main thread. The append alerts spin until the main thread answers, so the method
 * has to be called off the main thread.
 */
using Foundation;
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using System.Data;
using System.Runtime;
using System.Text;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{	
		/// <summary>
		/// Converts one input file into the chosen output. iSavingType 0 adds items to the given
		/// data-file folder. 9 and 11 upload through Microsoft Graph, 8, 10 and 12 append to the IMAP
		/// folder folderPath. 1, 2, 3, 5, 6, 13, 14, 15 and 16 write per-email EML, EMLX, MSG, HTML,
		/// MHT, PDF, DOC, DOCX and TXT files under folderPath; 4 and 7 one MBOX or CSV file per input. Mailbox files go through the message loop; CSV
		/// and ICS files are turned into contact and calendar items. Every error is logged under
		/// its own RFS or VC code and processing goes on wherever the code allows.
		/// </summary>
		public void ReadFolderStructure(int iCurrentFileNo, int iSavingType, Aspose.Email.Storage.Pst.FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder, int fileCountInFolder, string parentFol)
		{
			// Everything is wrapped in one handler, so an exception that slips past the inner ones
			// is logged as RFS.111 and ends the call; the method never throws to its caller.
			try
			{
				// bImportMsg starts true, so a path with an ending not tested below, such as .eml,
				// is still tried as a mailbox first, and is loaded as one whole message only when
				// neither mailbox route yields a message.
				bool bImportMsg = true;
				// Each test lower-cases the path and also compares ignoring case, so Inbox.MBOX
				// and inbox.mbox are treated the same; wdseml, csv and ics all leave the mailbox
				// route.
				if (strTreePath.ToLower().EndsWith("wdseml", StringComparison.CurrentCultureIgnoreCase))
				{
					bImportMsg = false;
				}
				else if (strTreePath.ToLower().EndsWith("mbox", StringComparison.CurrentCultureIgnoreCase) || strTreePath.ToLower().EndsWith("mbx", StringComparison.CurrentCultureIgnoreCase) || strTreePath.ToLower().EndsWith("mbs", StringComparison.CurrentCultureIgnoreCase) || strTreePath.ToLower().StartsWith("mbox", StringComparison.CurrentCultureIgnoreCase))
				{
					// The StartsWith test looks at the beginning of strTreePath as passed in, not
					// at the file name after its last slash.
					bImportMsg = true;
				}
				else if (strTreePath.ToLower().EndsWith("csv", StringComparison.CurrentCultureIgnoreCase) || strTreePath.ToLower().EndsWith("ics", StringComparison.CurrentCultureIgnoreCase))
				{
					bImportMsg = false;
				}
				// These locals outlive the branches below. fs and mbox_reader serve the mbox
				// reader, while reader, message, TempFilePath, objFileStreameml and blReParse
				// serve the line splitter. The cleanup after the message loop closes whichever are
				// still set.
				System.IO.FileStream fs = null;
				Aspose.Email.Storage.Mbox.MboxrdStorageReader mbox_reader = null;
				Aspose.Email.MailMessage msg_n = null;
				// iCurrentMsgCount stays 0 until the loop takes a mailbox message. It also names
				// the splitter's temp files (fl0, fl1 and so on), feeds saved file names and
				// collision suffixes, and numbers CSV and ICS items.
				int iCurrentMsgCount = 0;
				string strLine = string.Empty;
				string message = string.Empty;
				string TempFilePath = System.IO.Path.GetTempPath();
				// blReParse is true while msg_n was cut out of the raw text by the splitter; the
				// next-message step reads it to decide between scanning more lines and asking
				// mbox_reader for its next message.
				bool blReParse = false;
				StreamReader reader = null;
				FileStream objFileStreameml = null;
				try
				{
					// Both UI calls are queued with BeginInvokeOnMainThread, so this thread does
					// not wait for them; a failure to queue is only logged.
					BeginInvokeOnMainThread(delegate {
						HideFirstProgressBar();      
					});
					BeginInvokeOnMainThread(delegate {
						UpdateExportStatus();     
					});
				}
				catch(Exception ex)
				{
					string strErrMsg = string.Format("{0} exception caught", ex);
					Log.WriteErrorLog(" " + strErrMsg+" RFS.001");
				}
				if (bImportMsg)
				{
					int countMessage = 0;
					try
					{
						// The file is opened read-only; if the stream or the reader cannot be
						// created, the file is logged as RFS.002 and skipped before anything is
						// converted.
						fs = new System.IO.FileStream(strTreePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
						mbox_reader = new Aspose.Email.Storage.Mbox.MboxrdStorageReader(fs, new Aspose.Email.Storage.Mbox.MboxLoadOptions());
					}
					catch(Exception ex)
					{
						string strErrMsg = string.Format("{0} exception caught", ex);
						Log.WriteErrorLog(" " + strErrMsg+" RFS.002");
						return;
					}
					if (fileCountInFolder <= 0)
					{
						try
						{
							// A non-positive fileCountInFolder starts GetTotalMailsCount on its
							// own thread without waiting, so counting and converting run side by
							// side; a positive one skips this and later fixes the number used in
							// file names.
							System.Threading.Thread threadCountMsgs = new System.Threading.Thread(this.GetTotalMailsCount);             
							threadCountMsgs.Start();
						}
						catch(Exception ex)
						{
							string strErrMsg = string.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + strErrMsg+" RFS.003");
						}
					}
					countMessage = 0;
					try
					{
						// Up to two messages are read only to see whether the mbox reader can
						// split this file at all. Example: two messages found means countMessage
						// is 2 and the reader is reopened; one or none means the splitter below
						// takes over.
						msg_n = mbox_reader.ReadNextMessage();					
						if (msg_n != null)
						{
							// It load the message count
							countMessage += 1;
							msg_n = mbox_reader.ReadNextMessage();
							if (msg_n != null)
							{
								// It load the message count
								countMessage += 1;
								// Having seen two messages, the reader and stream are closed and a
								// new reader is opened on the same file, so no message read during
								// the probe is lost.
								if(countMessage >= 1)
								{
									try
									{
										if(mbox_reader != null)
										{  
											mbox_reader.Dispose();
											fs.Close();
										}
									}
									catch (Exception ex)
									{
										string strErrMsg = string.Format("{0} exception caught", ex);
										Log.WriteErrorLog(" " + strErrMsg+" RFS.004");
									}
									try
									{
										// Reading the first message again puts msg_n back at
										// message one for the loop.
										fs = new System.IO.FileStream(strTreePath, FileMode.Open, FileAccess.Read);
										mbox_reader = new Aspose.Email.Storage.Mbox.MboxrdStorageReader(fs, new Aspose.Email.Storage.Mbox.MboxLoadOptions());						
										// Read the first message from the file
										msg_n = mbox_reader.ReadNextMessage();
									}
									catch (Exception ex)
									{
										string strErrMsg = string.Format("{0} exception caught", ex);
										Log.WriteErrorLog(" " + strErrMsg+" RFS.005");
									}					
								}
							}
						}
					}
					catch(Exception ex)
					{
						string strErrMsg = string.Format("{0} exception caught", ex);
						Log.WriteErrorLog(" " + strErrMsg+" RFS.006");
					}
					// Files that are read without From field in the msg
					if (countMessage <= 1 || msg_n == null)
					{
						// This block runs when the probe saw at most one message or the reopen
						// left msg_n null. The reader is disposed and set to null so the later
						// cleanup skips it, and the raw text is then split by hand.
						try
						{
							mbox_reader.Dispose();  
							fs.Close();                      
							mbox_reader = null;
						}
						catch (Exception ex)
						{
							string strErrMsg = string.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + strErrMsg+" RFS.007");
						}
						//Read the file using Stream reader.
						reader = new StreamReader(strTreePath);
						// The StreamReader is not closed after this scan when a message is found,
						// because the next-message step keeps reading lines from where this scan
						// stopped.
						if (reader != null)
						{
							// Read current line if it will not start with required "FROM ???@??? " line, then skip that file
							int i = 0;
							// strLine and message start empty; message collects raw lines, each
							// ended with CRLF, for the message being cut.
							strLine = string.Empty;
							message = string.Empty;
							TempFilePath = System.IO.Path.GetTempPath();
							// The temp path is the system temp folder plus "fl" and the count,
							// which is 0 here, so the first piece is written to fl0.
							TempFilePath = TempFilePath + "fl" + iCurrentMsgCount.ToString();
							// Keep Reading the file until End of File is reached.
							while ((strLine = reader.ReadLine()) != null)
							{
								// Validate the message is Blank then Exit from loop
								if (i == 0 && strLine.IndexOf("From ???@???", StringComparison.CurrentCultureIgnoreCase) != 0 && strLine.IndexOf("FROM ???@???", StringComparison.CurrentCultureIgnoreCase) != 0 && strLine.IndexOf("From ", StringComparison.CurrentCultureIgnoreCase) != 0)
								{
									// A first line that does not start like a separator stops the
									// scan with message empty, which later clears bImportMsg so
									// the file is loaded as one message. This gate matches "From "
									// ignoring case, while the split test below matches it
									// exactly.
									break;
								}
								// i counts lines only for the first-line gate above.
								i++;
								// Check if line starts with required "FROM ???@??? " sub-string.
								if (strLine.IndexOf("From ???@???", StringComparison.CurrentCultureIgnoreCase) == 0 || strLine.IndexOf("FROM ???@???", StringComparison.CurrentCultureIgnoreCase) == 0 || strLine.IndexOf("From ", StringComparison.Ordinal) == 0)
								{
									// If message is not empty, try to re-parse and adds it to the collection.
									if (message.Length > 0)
									{
										// A second separator ends the first message: its text is
										// written to the temp file, message restarts with this
										// separator line, and the loop breaks with the
										// StreamReader just after it. Example: lines "From a",
										// "Subject: x", "", "From b" make fl0 hold the first three
										// lines, while message keeps "From b".
										try
										{
											System.IO.File.WriteAllBytes(TempFilePath, Encoding.UTF8.GetBytes(message));                      
											message = strLine;
											message += "\r\n";
											// Loading message using property.
											objFileStreameml = new System.IO.FileStream(TempFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
											// The piece is opened as a one-message mbox; its own
											// leading separator line lets the mbox reader find the
											// message.
											mbox_reader = new Aspose.Email.Storage.Mbox.MboxrdStorageReader(objFileStreameml, new Aspose.Email.Storage.Mbox.MboxLoadOptions());
											// Read the first eml message from the file
											msg_n = mbox_reader.ReadNextMessage();
											// A message from either parser sets blReParse, which
											// tells the next-message step to keep using the
											// splitter.
											if (msg_n != null)
											{
												blReParse = true;
											}
											else
											{
												// If the mbox reader returns nothing, the same temp
												// file is loaded as a plain message.
												msg_n = Aspose.Email.MailMessage.Load(TempFilePath);
												if (msg_n != null)
													blReParse = true;
											}
											// Only the first piece is cut here; the next ones are
											// cut in the next-message step, one per pass of the
											// message loop.
											break;
										}
										catch (Exception ex)
										{
											string strErrMsg = string.Format("{0} exception caught", ex);
											Log.WriteErrorLog(" " + strErrMsg+" RFS.008");
											// A failure also stops the scan; with blReParse still
											// false, whatever message holds is tried once more
											// below.
											break;
										}
									}
								}
								// Add line by line to the message body.
								message += strLine;
								// Lines before the second separator, including the first separator
								// itself, are collected with CRLF endings.
								message += "\r\n";
							}
							// Reached mostly when the scan hit end of file inside the first
							// message, for example a file holding one message: the whole text is
							// then parsed as that message. message is not cleared here, and the
							// next-message step relies on that to avoid parsing the same text
							// twice.
							if (message.Length > 0 && !blReParse)
							{
								// Use this as the last possiblity to re-parse. Only once.
								TempFilePath = System.IO.Path.GetTempPath();
								TempFilePath = TempFilePath + "fl" + iCurrentMsgCount.ToString();
								// The temp name is rebuilt the same way, still fl0 at this point,
								// and overwritten with the collected text.
								System.IO.File.WriteAllBytes(TempFilePath, Encoding.UTF8.GetBytes(message));
								// Loading message using property.
								objFileStreameml = new System.IO.FileStream(TempFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
								mbox_reader = new Aspose.Email.Storage.Mbox.MboxrdStorageReader(objFileStreameml, new Aspose.Email.Storage.Mbox.MboxLoadOptions());                          
								// Read the first eml message from the file
								msg_n = mbox_reader.ReadNextMessage();
								if (msg_n != null)
								{
									blReParse = true;
								}
								else
								{
									msg_n = Aspose.Email.MailMessage.Load(TempFilePath);
									if (msg_n != null)
										blReParse = true;
								}
							}
							else if (!blReParse)
							{
								// Nothing was collected because the first line failed the gate, so
								// the file is handed to the non-mailbox branches below.
								bImportMsg = false;
							}
						}
					}
				}
				else
				{
					// csv, ics and wdseml paths never touch the mailbox readers.
					bImportMsg = false;
				}
				// Non-mailbox inputs and mailbox files that gave no message either way come here.
				// Readers still open are released first, because from here on the file is handled
				// as contacts, calendars or one whole message.
				if (!bImportMsg || msg_n == null)
				{
					try
					{
						if(mbox_reader != null)
						{
							mbox_reader.Dispose();  
							fs.Close();                      
							mbox_reader = null;
						}
					}
					catch (Exception ex)
					{
						string strErrMsg = string.Format("{0} exception caught", ex);
						Log.WriteErrorLog(" " + strErrMsg+" RFS.009");
					}
					try
					{
						if (reader != null)
						{
							reader.Close();
							reader = null;
						}
					}
					catch (Exception ex )
					{
						string strErrMsg = string.Format("{0} exception caught", ex);
						Log.WriteErrorLog(" " + strErrMsg+" RFS.010");
					}
					
					// CSV: ConvertCSVVCF gets the CSV path and a temp .vcf path; if that file
					// exists afterwards, its text is cut into single cards and each card becomes
					// one contact.
					if (strTreePath.ToLower().EndsWith("csv", StringComparison.CurrentCultureIgnoreCase))
					{
						try
						{
							int iCountVcard = 0;
							string tempFileVcf = System.IO.Path.GetTempPath();
							// The temp name carries the file number, for example temp_3.vcf when
							// iCurrentFileNo is 3.
							tempFileVcf = tempFileVcf + "temp_" + iCurrentFileNo.ToString() + ".vcf";
							ConvertCSVVCF(strTreePath, tempFileVcf);
							if (System.IO.File.Exists(tempFileVcf))
							{
								try
								{
									// The whole vCard text is held in memory, decoded as UTF-8,
									// and consumed from the front one card per pass.
									string strFileText = System.Text.Encoding.UTF8.GetString(System.IO.File.ReadAllBytes(tempFileVcf));
									bool blRead = true;
									while (blRead)
									{
										try
										{
											// StopFlag ends the card loop; cards already written
											// stay where they are.
											if (StopFlag == true)
											{
												break;
											}
											// With strProductType "1", no more cards are taken
											// once iTotContactConverted reaches 25; this method
											// never resets that field, so earlier counts are
											// included.
											if ((strProductType == "1") && (iTotContactConverted >= 25))
											{
												break;
											}
											// iCountVcard takes the count before it grows, so the
											// first card is 0 and writes Contact_0.vcf, the second
											// is 1, and so on.
											iCountVcard = iCurrentMsgCount;
											iCurrentMsgCount++;
											// Each search starts at the front of what is left,
											// which the Remove below has already moved past
											// earlier cards; a missing BEGIN, or a BEGIN with no
											// END after it, ends the loop.
											int iStart = strFileText.IndexOf("BEGIN:VCARD", 0, StringComparison.CurrentCultureIgnoreCase);
											if (iStart == -1)
											{
												break;
											}
											int iEnd = strFileText.IndexOf("END:VCARD", iStart, StringComparison.CurrentCultureIgnoreCase);
											if (iEnd == -1)
											{
												break;
											}
											// The cut ends right before "END:VCARD", so the end
											// marker is left out of the card and added where the
											// card is written. Example: iStart 0 and iEnd 120 give
											// the first 120 characters.
											string strTempVcard = strFileText.Substring(iStart, (iEnd - iStart));
											// Remove keeps the old "END:VCARD" at the front of the
											// remainder, and the next search skips past it to the
											// following BEGIN:VCARD. Because the text is cut
											// before the card is parsed, a card that throws later
											// is logged as RFS.032 and passed over, not retried.
											strFileText = strFileText.Remove(0, iEnd);
											string tempFile = System.IO.Path.GetTempPath();
											// One fixed temp name is shared by all cards, so it is
											// deleted and rewritten for each one.
											tempFile = tempFile + "tempCsv" + ".vcf";
											if (System.IO.File.Exists(tempFile))
											{
												System.IO.File.Delete(tempFile);
											}
											System.IO.File.WriteAllBytes(tempFile, Encoding.UTF8.GetBytes(strTempVcard + "END:VCARD\r\n"));
											if (System.IO.File.Exists(tempFile))
											{
												ContactsClass objContact = new ContactsClass();
												// The one-card file is parsed as UTF-8. Each field
												// below is read in its own try, so a missing part is
												// logged under its own code and the rest of the card
												// still goes through.
												Aspose.Email.Mapi.MapiContact mc = Aspose.Email.Mapi.MapiContact.FromVCard(tempFile, Encoding.UTF8);
												string strFullName = mc.NameInfo.DisplayName;
												string strCompany = mc.ProfessionalInfo.CompanyName;
												string strEmail = string.Empty;
												string strEmail1 = string.Empty, strEmail2 = string.Empty, strEmail3 = string.Empty;
												try
												{
													// Each of the three email slots ends as its address
													// or an empty string, and the null checks after them
													// also cover an address whose text is null.
													if (mc.ElectronicAddresses.Email1 != null)
													{
														strEmail1 = mc.ElectronicAddresses.Email1.EmailAddress;
													}
													else
													{
														strEmail1 = "";
													}
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.011");
												}
												try
												{
													if (mc.ElectronicAddresses.Email2 != null)
													{
														strEmail2 = mc.ElectronicAddresses.Email2.EmailAddress;
													}
													else
													{
														strEmail2 = "";
													}
												}
												catch(Exception ex )
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.012");
												}
												try
												{
													if (mc.ElectronicAddresses.Email3 != null)
													{
														strEmail3 = mc.ElectronicAddresses.Email3.EmailAddress;
													}
													else
													{
														strEmail3 = "";
													}
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.013");
												}
												// A failed read leaves a slot at its empty start
												// value, so all three slots are non-null before they
												// are combined.
												if (strEmail1 == null)
												{
													strEmail1 = string.Empty;
												}
												if (strEmail2 == null)
												{
													strEmail2 = string.Empty;
												}
												if (strEmail3 == null)
												{
													strEmail3 = string.Empty;
												}
												// The non-empty addresses are joined in slot order
												// with these exact separators. Example: a, b and c
												// give "a  , b ,  c", a and c alone give "a  , c",
												// and none gives an empty string.
												if ((strEmail1 != string.Empty) && (strEmail2 != string.Empty) && (strEmail3 != string.Empty))
												{
													strEmail = mc.ElectronicAddresses.Email1.EmailAddress + "  , " + mc.ElectronicAddresses.Email2.EmailAddress + " ,  " + mc.ElectronicAddresses.Email3.EmailAddress;
												}
												else if ((strEmail1 != string.Empty) && (strEmail2 != string.Empty) && (strEmail3 == string.Empty))
												{
													strEmail = mc.ElectronicAddresses.Email1.EmailAddress + "  , " + mc.ElectronicAddresses.Email2.EmailAddress;
												}
												else if ((strEmail1 != string.Empty) && (strEmail2 == string.Empty) && (strEmail3 != string.Empty))
												{
													strEmail = mc.ElectronicAddresses.Email1.EmailAddress + "  , " + mc.ElectronicAddresses.Email3.EmailAddress;
												}
												else if ((strEmail1 == string.Empty) && (strEmail2 != string.Empty) && (strEmail3 != string.Empty))
												{
													strEmail = mc.ElectronicAddresses.Email2.EmailAddress + "  , " + mc.ElectronicAddresses.Email3.EmailAddress;
												}
												else if ((strEmail1 != string.Empty) && (strEmail2 == string.Empty) && (strEmail3 == string.Empty))
												{
													strEmail = mc.ElectronicAddresses.Email1.EmailAddress;
												}
												else if ((strEmail1 == string.Empty) && (strEmail2 != string.Empty) && (strEmail3 == string.Empty))
												{
													strEmail = mc.ElectronicAddresses.Email2.EmailAddress;
												}
												else if ((strEmail1 == string.Empty) && (strEmail2 == string.Empty) && (strEmail3 != string.Empty))
												{
													strEmail = mc.ElectronicAddresses.Email3.EmailAddress;
												}
												else if ((strEmail1 == string.Empty) && (strEmail2 == string.Empty) && (strEmail3 == string.Empty))
												{
													strEmail = string.Empty;
												}
												// For Job Title
												string strTitle = string.Empty, strWPage = string.Empty, strBusinessAdd = string.Empty;
												// Title, web page, addresses and phones start empty,
												// so a failed read keeps the empty value.
												string strBusinessPhone = string.Empty;
												string strBusinessPhone2 = string.Empty;
												try
												{
													strTitle = mc.ProfessionalInfo.Title;
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.014");
												}
												try
												{
													strWPage = mc.PersonalInfo.BusinessHomePage;
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.015");
												}
												try
												{
													// If this read throws, it is logged and the address
													// stays empty; a null value is emptied further down.
													strBusinessAdd = mc.PhysicalAddresses.WorkAddress.Address;
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.016");
												}
												try
												{
													strBusinessPhone = mc.Telephones.BusinessTelephoneNumber;
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.017");
												}
												try
												{
													strBusinessPhone2 = mc.Telephones.Business2TelephoneNumber;
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.018");
												}
												string strBusinessPhoneNo = string.Empty;
												if (strBusinessPhone == null)
												{
													strBusinessPhone = string.Empty;
												}
												if (strBusinessPhone2 == null)
												{
													strBusinessPhone2 = string.Empty;
												}
												// The two business numbers are joined with " , "
												// when both exist; otherwise the one present is
												// used, and with none the result stays empty.
												// Example: 111 and 222 give "111 , 222".
												if ((strBusinessPhone != string.Empty) && (strBusinessPhone2 != string.Empty))
												{
													strBusinessPhoneNo = mc.Telephones.BusinessTelephoneNumber + " , " + mc.Telephones.Business2TelephoneNumber;
												}
												else if ((strBusinessPhone == string.Empty) && (strBusinessPhone2 != string.Empty))
												{
													strBusinessPhoneNo = mc.Telephones.Business2TelephoneNumber;
												}
												if ((strBusinessPhone != string.Empty) && (strBusinessPhone2 == string.Empty))
												{
													strBusinessPhoneNo = mc.Telephones.BusinessTelephoneNumber;
												}
												string strHomePhone = string.Empty;
												string strHomePhone2 = string.Empty;
												try
												{
													strHomePhone = mc.Telephones.HomeTelephoneNumber;
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.019");
												}
												try
												{
													strHomePhone2 = mc.Telephones.Home2TelephoneNumber;
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.020");
												}
												if (strHomePhone == null)
												{
													strHomePhone = string.Empty;
												}
												if (strHomePhone2 == null)
												{
													strHomePhone2 = string.Empty;
												}
												string strHomePhoneNo = string.Empty;
												// Home numbers follow the same rule; for example,
												// only a second number 333 gives "333".
												if ((strHomePhone != string.Empty) && (strHomePhone2 != string.Empty))
												{
													strHomePhoneNo = mc.Telephones.HomeTelephoneNumber + " , " + mc.Telephones.Home2TelephoneNumber;
												}
												else if ((strHomePhone != string.Empty) && (strHomePhone2 == string.Empty))
												{
													strHomePhoneNo = mc.Telephones.HomeTelephoneNumber;
												}
												else if ((strHomePhone == string.Empty) && (strHomePhone2 != string.Empty))
												{
													strHomePhoneNo = mc.Telephones.Home2TelephoneNumber;
												}
												string strbfax = string.Empty;
												string strMob = string.Empty;
												string strHomeAdd = string.Empty;
												try
												{
													// BusinessFax is read as an object, and its
													// FaxNumber is taken only when the object exists.
													if (mc.ElectronicAddresses.BusinessFax != null)
													{
														strbfax = mc.ElectronicAddresses.BusinessFax.FaxNumber;
													}
													else
													{
														strbfax = "";
													}
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.021");
												}
												try
												{
													strMob = mc.Telephones.MobileTelephoneNumber;
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.022");
												}
												try
												{
													strHomeAdd = mc.PhysicalAddresses.HomeAddress.Address;
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.023");
												}
												// Null or whitespace-only values become empty
												// strings, so every contact field holds text; full
												// name and company are also trimmed when stored.
												if ((strFullName == null) || (strFullName.Trim() == string.Empty))
												{
													strFullName = "";
												}
												if ((strCompany == null) || (strCompany.Trim() == string.Empty))
												{
													strCompany = "";
												}
												if ((strEmail == null) || (strEmail.Trim() == string.Empty))
												{
													strEmail = "";
												}
												if ((strTitle == null) || (strTitle.Trim() == string.Empty))
												{
													strTitle = "";
												}
												if ((strEmail == null) || (strEmail.Trim() == string.Empty))
												{
													strEmail = "";
												}
												if ((strWPage == null) || (strWPage.Trim() == string.Empty))
												{
													strWPage = "";
												}
												if ((strBusinessAdd == null) || (strBusinessAdd.Trim() == string.Empty))
												{
													strBusinessAdd = "";
												}
												if ((strBusinessAdd == null) || (strBusinessAdd.Trim() == string.Empty))
												{
													strBusinessAdd = "";
												}
												if ((strBusinessPhoneNo == null) || (strBusinessPhoneNo.Trim() == string.Empty))
												{
													strBusinessPhoneNo = "";
												}
												if ((strWPage == null) || (strWPage.Trim() == string.Empty))
												{
													strWPage = "";
												}
												if ((strHomePhoneNo == null) || (strHomePhoneNo.Trim() == string.Empty))
												{
													strHomePhoneNo = "";
												}
												if ((strbfax == null) || (strbfax.Trim() == string.Empty))
												{
													strbfax = "";
												}
												if ((strMob == null) || (strMob.Trim() == string.Empty))
												{
													strMob = "";
												}
												if ((strHomeAdd == null) || (strHomeAdd.Trim() == string.Empty))
												{
													strHomeAdd = "";
												}
												// SNo is the card's position in this file, starting
												// at 0.
												objContact.SNo = iCountVcard.ToString();
												objContact.FullName = strFullName.Trim();
												objContact.Company = strCompany.Trim();
												objContact.Email = strEmail;
												objContact.JobTitle = strTitle;
												objContact.WebPageAddress = strWPage;
												objContact.BusinessAddress = strBusinessAdd;
												objContact.BusinessPhoneNo = strBusinessPhoneNo;
												objContact.HomePhoneNo = strHomePhoneNo;
												objContact.BusinessFaxNo = strbfax;
												objContact.BusinessFaxNo = strbfax;
												objContact.MobilePhoneNo = strMob;
												objContact.HomeAddress = strHomeAdd;
												// The contact is saved to a fixed temp MSG, deleted
												// first if present, and loaded back both as a
												// MailMessage and as a MapiMessage.
												string tempFileMsg = System.IO.Path.GetTempPath();
												tempFileMsg = tempFileMsg + "tempMsg" + ".msg";
												if (System.IO.File.Exists(tempFileMsg))
												{
													System.IO.File.Delete(tempFileMsg);
												}
												mc.Save(tempFileMsg, Aspose.Email.Mapi.ContactSaveFormat.Msg);
												Aspose.Email.MailMessage aMailMessage = Aspose.Email.MailMessage.Load(tempFileMsg);
												Aspose.Email.Mapi.MapiMessage aMapiMessage = Aspose.Email.Mapi.MapiMessage.Load(tempFileMsg);
												// The HTML body is a table under one style block: an
												// optional image cell, then one two-column row per
												// field, with values inserted as they are.
												var htmlText = new StringBuilder();
												htmlText.Append("<style type=\"text/css\"> table.gridtable { font-family: verdana,arial,sans-serif; font-size:14px; color:#333333; border-width: 1px; border-color: #666666; border-collapse: collapse; } </style>");
												htmlText.Append("<table width=\"100%\" border=\"0\" class=\"gridtable\">");
												try
												{
													// Only the first attachment of the saved contact is
													// written, to the temp folder under its own file
													// name; if that file exists, an image cell spanning
													// 10 rows and pointing at the temp path opens the
													// table.
													if (aMapiMessage.Attachments.Count > 0)
													{
														string attachmentTempPath = string.Empty;
														foreach (Aspose.Email.Mapi.MapiAttachment objAttachment in aMapiMessage.Attachments)
														{
															attachmentTempPath = System.IO.Path.GetTempPath();
															attachmentTempPath += System.IO.Path.GetFileName(objAttachment.LongFileName);
															if (System.IO.File.Exists(attachmentTempPath))
															{
																System.IO.File.Delete(attachmentTempPath);
															}
															objAttachment.Save(attachmentTempPath);
															break;
														}
														if (System.IO.File.Exists(attachmentTempPath))
														{
															htmlText.Append("<tr>");
															htmlText.Append("<td rowspan='10'>");
															htmlText.Append("<img src='" + attachmentTempPath + "' height=\"150\" width=\"150\">");
															htmlText.Append("</td><td></td><td></td>");
															htmlText.Append("</tr>");
														}
													}
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.025");
												}
												htmlText.Append("<tr>");
												htmlText.Append("<td Colspan=\"2\">");
												htmlText.Append("Full Name : " + objContact.FullName + "");
												htmlText.Append("</td>");
												htmlText.Append("</tr>");
												htmlText.Append("<tr>");
												htmlText.Append("<td Colspan=\"2\">");
												htmlText.Append("Email : " + objContact.Email + "");
												htmlText.Append("</td>");
												htmlText.Append("</tr>");
												htmlText.Append("<tr>");
												htmlText.Append("<td Colspan=\"2\">");
												htmlText.Append("Company : " + objContact.Company + "");
												htmlText.Append("</td>");
												htmlText.Append("</tr>");
												htmlText.Append("<tr>");
												htmlText.Append("<td Colspan=\"2\">");
												htmlText.Append("Job Title : " + objContact.JobTitle + "");
												htmlText.Append("</td>");
												htmlText.Append("</tr>");
												htmlText.Append("<tr>");
												htmlText.Append("<td Colspan=\"2\">");
												htmlText.Append("Web Page Address : " + objContact.WebPageAddress + "");
												htmlText.Append("</td>");
												htmlText.Append("</tr>");
												htmlText.Append("<tr>");
												htmlText.Append("<td Colspan=\"2\">");
												htmlText.Append("Business Address : " + objContact.BusinessAddress + "");
												htmlText.Append("</td>");
												htmlText.Append("</tr>");
												htmlText.Append("<tr>");
												htmlText.Append("<td Colspan=\"2\">");
												htmlText.Append("Business Phone No : " + objContact.BusinessPhoneNo + "");
												htmlText.Append("</td>");
												htmlText.Append("</tr>");
												htmlText.Append("<tr>");
												htmlText.Append("<td Colspan=\"2\">");
												htmlText.Append("Home Phone No : " + objContact.HomePhoneNo + "");
												htmlText.Append("</td>");
												htmlText.Append("</tr>");
												htmlText.Append("<tr>");
												htmlText.Append("<td Colspan=\"2\">");
												htmlText.Append("Business Fax No : " + objContact.BusinessFaxNo + "");
												htmlText.Append("</td>");
												htmlText.Append("</tr>");
												htmlText.Append("<tr>");
												htmlText.Append("<td Colspan=\"2\">");
												htmlText.Append("Mobile Phone No : " + objContact.MobilePhoneNo + "");
												htmlText.Append("</td>");
												htmlText.Append("</tr>");
												htmlText.Append("<tr>");
												htmlText.Append("<td Colspan=\"2\">");
												htmlText.Append("Home Address : " + objContact.HomeAddress + "");
												htmlText.Append("</td>");
												htmlText.Append("</tr>");
												htmlText.Append("</table>");
												try
												{
													// HtmlBody, To and Date are each set in their own
													// try, so one failure does not stop the others.
													aMailMessage.HtmlBody = htmlText.ToString();
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.026");
												}
												try
												{
													// With no email, To is set to a single space.
													if (objContact.Email != null && objContact.Email.Length > 0)
													{
														aMailMessage.To = objContact.Email;
													}
													else
													{
														aMailMessage.To = " ";
													}
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.027");
												}
												try
												{
													// DateTime.Today gives today's local date with the
													// time at midnight.
													aMailMessage.Date = DateTime.Today;
												}
												catch(Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.028");
												}
												// Mode 0 stores the original MapiContact in the data
												// file. The HTML-bodied aMailMessage built above is not used
												// by this branch.
												if (iSavingType == 0)
												{
													try
													{
														// Add message to storage
														folderInfo_Write.AddMapiMessageItem(mc);
														// The count grows only after the item was added; a
														// failed add is logged as RFS.029.1 and the card is
														// not counted.
														try
														{
															iTotContactConverted++;
															// TotConvertedContactCountList gets, at this file's
															// index, the running total at that moment.
															TotConvertedContactCountList[iCurrentFileNo] = iTotContactConverted;
															Tab4ItemStatusUpdateStr = "Contact - " + mc.Subject;
														}
														catch(Exception ex)
														{
															string strErrMsg = string.Format("{0} exception caught", ex);
															Log.WriteErrorLog(" " + strErrMsg+" RFS.029");
														}}catch(Exception ex) {string strErrMsg = string.Format("{0} exception caught", ex);Log.WriteErrorLog(" " + strErrMsg+" RFS.029.1");}
												}
												else{
													// Other modes write files into folderPath, joined
													// with "/" as separator.
													string strContactFile = string.Empty;
													string strAllContactsFile = string.Empty;
													try
													{
														// Each card goes to its own Contact_<n>.vcf and is
														// appended to AllContacts.vcf, which keeps any text
														// it already had. Example: cards 0 and 1 give
														// Contact_0.vcf, Contact_1.vcf and an
														// AllContacts.vcf holding both.
														strContactFile = folderPath + "/" + "Contact_" + iCountVcard.ToString() + ".vcf";
														strAllContactsFile = folderPath + "/" + "AllContacts" + ".vcf";
														// The card that ConvertCSVVCF made is written on its own and
														// added to AllContacts.vcf.
														System.IO.File.WriteAllText(strContactFile, strTempVcard + "END:VCARD\r\n");
														System.IO.File.AppendAllText(strAllContactsFile, strTempVcard + "END:VCARD\r\n");
														// The item read from the temp MSG is cast to
														// MapiContact; if it is another kind, the cast
														// throws and the card is logged as RFS.031 and not
														// counted.
														Aspose.Email.Mapi.MapiContact newMapiContact = (Aspose.Email.Mapi.MapiContact)(aMapiMessage.ToMapiMessageItem());
														if (newMapiContact != null)
														{
															// CreateSingleContact receives the contact,
															// parentFol and false; the count grows only after it
															// returns.
															CreateSingleContact(newMapiContact, parentFol, false);
															try
															{
																try
																{
																	iTotContactConverted++;
																	TotConvertedContactCountList[iCurrentFileNo] = iTotContactConverted;
																	Tab4ItemStatusUpdateStr = "Contact - " + mc.Subject;
																}
																catch(Exception ex)
																{
																	string strErrMsg = string.Format("{0} exception caught", ex);
																	Log.WriteErrorLog(" " + strErrMsg+" RFS.030");
																}
															}
															catch(Exception ex)
															{
																string strErrMsg = string.Format("{0} exception caught", ex);
																Log.WriteErrorLog(" " + strErrMsg+" RFS.030.1");
															}
														}
													}
													catch(Exception ex)
													{
														string strErrMsg = string.Format("{0} exception caught", ex);
														Log.WriteErrorLog(" " + strErrMsg+" RFS.031");
													}
												}
												// The refreshes are queued after every card that
												// reached this point, whether or not it was
												// converted.
												BeginInvokeOnMainThread(delegate {
													UpdateExportStatus();                                           
												});
												Tab4ItemCountStatusUpdateStr = iTotContactConverted.ToString();
												BeginInvokeOnMainThread(delegate {
													Tab4ItemStatusUpdate();                                           
												});
											}
										}
										catch(Exception ex)
										{
											string strErrMsg = string.Format("{0} exception caught", ex);
											Log.WriteErrorLog(" " + strErrMsg+" RFS.032");
										}
									}
									if (reader != null)
									{
										reader.Close();
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.033");
								}
								try
								{
									// The temp vCard file is deleted after the loop, whether the
									// loop ran to the end or stopped early.
									System.IO.File.Delete(tempFileVcf);
								}catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.034");
								}
							}
						}
						catch(Exception ex)
						{
							string strErrMsg = string.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + strErrMsg+" RFS.035");
						}
					}
					else if (strTreePath.ToLower().EndsWith("ics", StringComparison.CurrentCultureIgnoreCase)) // combined ics file handling
					{
						try
						{
							try{
								// GetTotalCalendarCount is started on its own thread and not
								// waited for.
								System.Threading.Thread threadics = new System.Threading.Thread(this.GetTotalCalendarCount);             
								threadics.Start();}catch(Exception ex) {string strErrMsg = string.Format("{0} exception caught", ex);Log.WriteErrorLog(" " + strErrMsg+" RFS.036");}
							int iCountCalendar = 0;
							string strIcsFile = strTreePath;
							// The ICS file is read directly; unlike the CSV path, there is no
							// conversion step.
							if (System.IO.File.Exists(strIcsFile))
							{
								try
								{
									// mapiCalendar lives outside the loop and is reset to null
									// when conversion fails, so a calendar from an earlier pass is
									// not saved again in place of a failed one.
									Aspose.Email.Mapi.MapiCalendar mapiCalendar = null;
									string strFileText = System.Text.Encoding.UTF8.GetString(System.IO.File.ReadAllBytes(strIcsFile));
									bool blRead = true;
									while (blRead)
									{
										try
										{
											// With strProductType "1", at most 25 calendars are
											// taken, counted in iTotCalendarConverted, which this
											// method never resets.
											if ((strProductType == "1") && (iTotCalendarConverted >= 25))
											{
												break;
											}
											if (StopFlag == true)
											{
												break;
											}
											// As with cards, numbering starts at 0, so the first
											// calendar uses Calendar_0.ics.
											iCountCalendar = iCurrentMsgCount;
											iCurrentMsgCount++;
											int iStart = strFileText.IndexOf("BEGIN:VCALENDAR", 0, StringComparison.CurrentCultureIgnoreCase);
											if (iStart == -1)
											{
												break;
											}
											int iEnd = strFileText.IndexOf("END:VCALENDAR", iStart, StringComparison.CurrentCultureIgnoreCase);
											if (iEnd == -1)
											{
												break;
											}
											// As with vCards, the slice stops before
											// "END:VCALENDAR", which is added where it is written.
											// The remaining text is cut at the old end marker so
											// the next search moves forward.
											string strTempCalendar = strFileText.Substring(iStart, (iEnd - iStart));
											strFileText = strFileText.Remove(0, iEnd);
											string tempFile = System.IO.Path.GetTempPath();
											// One fixed temp .ics name is deleted and rewritten
											// for each calendar.
											tempFile = tempFile + "tempCsv" + ".ics";
											if (System.IO.File.Exists(tempFile))
											{
												System.IO.File.Delete(tempFile);
											}
											System.IO.File.WriteAllBytes(tempFile, Encoding.UTF8.GetBytes(strTempCalendar + "END:VCALENDAR\r\n"));
											if (System.IO.File.Exists(tempFile))
											{
												// Appointment.Load reads the one-calendar temp file.
												// The appointment then becomes a request view on a
												// new MailMessage, which is converted to a Unicode
												// MAPI message whose item is cast to MapiCalendar.
												Aspose.Email.Calendar.Appointment appointment = Aspose.Email.Calendar.Appointment.Load(tempFile);
												Aspose.Email.MailMessage mailMessage = new Aspose.Email.MailMessage();
												try
												{
													mailMessage.AddAlternateView(appointment.RequestApointment());
													mapiCalendar = (Aspose.Email.Mapi.MapiCalendar)(Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailMessage, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat).ToMapiMessageItem());
												}
												catch (Exception ex)
												{
													mapiCalendar = null;
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.037");
												}
												// For strProductType "1", the subject gets a "DEMO "
												// prefix; a null mapiCalendar makes this throw,
												// which is logged as RFS.038.
												if (strProductType == "1")
												{
													try
													{
														mapiCalendar.Subject = "DEMO " + mapiCalendar.Subject;
													}
													catch(Exception ex)
													{
														string strErrMsg = string.Format("{0} exception caught", ex);
														Log.WriteErrorLog(" " + strErrMsg+" RFS.038");
													}}
												try
												{
													// Attendees are rebuilt from the appointment: each
													// attendee's text form serves as both address and
													// display name, all are To recipients, and no
													// response is requested.
													if (appointment != null && appointment.Attendees != null && appointment.Attendees.Count > 0)
													{
														Aspose.Email.Mapi.MapiRecipientCollection recipientCollection = new Aspose.Email.Mapi.MapiRecipientCollection();
														for (int i = 0; i < appointment.Attendees.Count; i++)
														{
															recipientCollection.Add(appointment.Attendees[i].ToString(), appointment.Attendees[i].ToString(), Aspose.Email.Mapi.MapiRecipientType.MAPI_TO);
														}
														Aspose.Email.Mapi.MapiCalendarAttendees objAttendees = new Aspose.Email.Mapi.MapiCalendarAttendees();
														objAttendees.AppointmentRecipients = recipientCollection;
														objAttendees.ResponseRequested = false;
														mapiCalendar.Attendees = objAttendees;
													}
												}
												catch (Exception ex)
												{
													string strErrMsg = string.Format("{0} exception caught", ex);
													Log.WriteErrorLog(" " + strErrMsg+" RFS.039");
												}
												// Mode 0 adds the calendar to the data-file folder
												// and only then counts it.
												if (iSavingType == 0)
												{
													try
													{
														// Add message to storage
														folderInfo_Write.AddMapiMessageItem(mapiCalendar);
														try{
															iTotCalendarConverted++;
															TotConvertedCalendarCountList[iCurrentFileNo] = iTotCalendarConverted;
															Tab4ItemStatusUpdateStr = "Calendar item - " + mapiCalendar.Subject;
														}
														catch(Exception ex)
														{
															string strErrMsg = string.Format("{0} exception caught", ex);
															Log.WriteErrorLog(" " + strErrMsg+" RFS.040");
														}}catch(Exception ex) {string strErrMsg = string.Format("{0} exception caught", ex);Log.WriteErrorLog(" " + strErrMsg+" RFS.041");}
												}
												else{
													try
													{
														string strCalendarFile = string.Empty;
														string strAllCalendarsFile = string.Empty;
														// Each calendar is saved to Calendar_<n>.ics, its
														// text is appended to AllCalendars.ics, and the
														// single file is deleted, so only the combined file
														// remains. A CRLF goes between entries when
														// AllCalendars.ics already exists.
														strCalendarFile = folderPath + "/" + "Calendar_" + iCountCalendar.ToString() + ".ics";
														strAllCalendarsFile = folderPath + "/" + "AllCalendars" + ".ics";
														if (mapiCalendar != null)
														{
															// Saving needs a non-null calendar, so a failed
															// conversion writes nothing and is not counted.
															mapiCalendar.Save(strCalendarFile, Aspose.Email.Calendar.AppointmentSaveFormat.Ics);
															try
															{
																string strCalendarText = System.Text.Encoding.UTF8.GetString(System.IO.File.ReadAllBytes(strCalendarFile));
																if (System.IO.File.Exists(strAllCalendarsFile))
																{
																	System.IO.File.AppendAllText(strAllCalendarsFile, "\r\n");
																}
																System.IO.File.AppendAllText(strAllCalendarsFile, strCalendarText);
																System.IO.File.Delete(strCalendarFile);
																try{
																	iTotCalendarConverted++;
																	TotConvertedCalendarCountList[iCurrentFileNo] = iTotCalendarConverted;
																	Tab4ItemStatusUpdateStr = "Calendar item - " + mapiCalendar.Subject;
																}
																catch (Exception ex)
																{
																	string strErrMsg = string.Format("{0} exception caught", ex);
																	Log.WriteErrorLog(" " + strErrMsg+" RFS.042");
																}
															}
															catch (Exception ex)
															{
																string strErrMsg = string.Format("{0} exception caught", ex);
																Log.WriteErrorLog(" " + strErrMsg+" RFS.043");
															}}
														}
														catch(Exception ex)
														{
															string strErrMsg = string.Format("{0} exception caught", ex);
															Log.WriteErrorLog(" " + strErrMsg+" RFS.044");
														}}
												// Refreshes are queued after every calendar that
												// reached this point.
												BeginInvokeOnMainThread(delegate {
													UpdateExportStatus();                                                 
												});
												Tab4ItemCountStatusUpdateStr = iTotCalendarConverted.ToString();
												BeginInvokeOnMainThread(delegate {
													Tab4ItemStatusUpdate();                                               
												});
											}
										}
										catch(Exception ex)
										{
											string strErrMsg = string.Format("{0} exception caught", ex);
											Log.WriteErrorLog(" " + strErrMsg+" RFS.045");
										}
									}
									if (reader != null)
									{
										reader.Close();
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.046");
								}
							}
						}
						catch(Exception ex)
						{
							string strErrMsg = string.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + strErrMsg+" RFS.047");
						}
					}
					else
					{
						try
						{
							// Any other input is loaded as one message; bImportMsg is cleared so
							// the loop below writes it once and then stops.
							msg_n = Aspose.Email.MailMessage.Load(strTreePath);
							bImportMsg = false;
						}
						catch(Exception ex)
						{
							string strErrMsg = string.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + strErrMsg+" RFS.049");
						}
					}
				}
				// SkipFile is cleared here and checked on every pass of the loop, so code
				// elsewhere can set it to drop the rest of this file.
				SkipFile = false;
				// Each pass writes msg_n by mode and then fetches the next message; the loop ends
				// when none is found, or on stop, skip or the item limit.
				while (msg_n != null)
				{
					try
					{
						// StopFlag and SkipFile are checked only at the top of a pass, so the
						// message in hand is always finished first.
						if (StopFlag == true)
						{
							break;
						}
						if(SkipFile == true)
						{
							break;
						}
						// Count the message
						if (bImportMsg)
						{
							// Checking if the message count is greater than 25 or not
							if ((strProductType == "1") && (iTotMailConverted >= 25))
							{
								// With strProductType "1", the loop stops once iTotMailConverted
								// reaches 25; only mailbox messages are checked against this
								// limit.
								break;
							}
							// Only mailbox messages are counted, so the first is 1; a message
							// loaded whole keeps the count at 0, which then goes into its file
							// name.
							iCurrentMsgCount++;
						}
						Aspose.Email.Mapi.MapiMessage appendmsg = null;
						try{
							// appendmsg is the MAPI form used for data-file output, naming, dates
							// and CSV; a failed conversion is logged and leaves it null.
							appendmsg = Aspose.Email.Mapi.MapiMessage.FromMailMessage(msg_n);}catch(Exception ex) {string strErrMsg = string.Format("{0} exception caught", ex);Log.WriteErrorLog(" " + strErrMsg+" RFS.012123");}
						// aMailMessage refers to the same object as msg_n, so the disposal in the
						// next-message step affects both.
						Aspose.Email.MailMessage aMailMessage = msg_n;
						if (iSavingType == 0)
						{
							// Mode 0 adds the MAPI form to the data-file folder; an add failure is
							// caught by the loop's handler and the message is not counted.
							folderInfo_Write.AddMessage(appendmsg);
							iTotMailConverted++;
							TotConvertedEmailCountList[iCurrentFileNo] = iTotMailConverted;
							Tab4ItemStatusUpdateStr = "Email - \v" + aMailMessage.Subject;
						}
						else if((iSavingType == 11 || iSavingType == 9))
						{
							try
							{
								try
								{
									// blSendMail stays false when the message cannot be saved or
									// is too large, and such a message is neither uploaded nor
									// counted.
									bool blSendMail = false;
									try
									{
										System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
										aMailMessage.Save(memoryStream, Aspose.Email.SaveOptions.DefaultEml);
										// The EML copy exists only to be measured; the upload
										// needs it to be under 26214400 bytes.
										if (memoryStream.Length < 26214400)
										{
											blSendMail = true;
										}
									}
									catch (Exception ex)
									{
										string strErrMsg = string.Format("{0} exception caught", ex);
										Log.WriteErrorLog(" " + strErrMsg+" in VC.Thread180");
									}
									// This loop repeats one upload until it succeeds, the folder
									// is missing, or the user chooses to skip.
									while (true)
									{
										try
										{
											if(blSendMail == true)
											{									
												string strFldName = string.Empty;
												bool blMailRead = false;
												// Task.Run with GetResult blocks this thread until
												// the Graph upload finishes and rethrows any failure
												// here, where the handler below catches it.
												Task.Run(() => CreateMessageMSGraph(aMailMessage, blMailRead, parentFol)).GetAwaiter().GetResult();
												iTotMailConverted++;
												TotConvertedEmailCountList[iCurrentFileNo] = iTotMailConverted;
												Tab4ItemStatusUpdateStr = "Email - " + aMailMessage.Subject;
											}
											break;
										}
										catch(Exception ex)
										{
											string strErrMsg = string.Format("{0} exception caught", ex);
											Log.WriteErrorLog(" " + strErrMsg+" in VC.Thread181"); 
											// A missing target folder, detected from the text of
											// the logged exception, skips the message without
											// asking the user.
											if(strErrMsg.Contains("Folder doesn't exist"))
											{
												break;
											}
											// Flag 2 means waiting: IMAPAppendAlert is queued on
											// the main thread, and this thread spins until the
											// alert stores another value.
											IMAPAppendAlertReturnFlag = 2;
											BeginInvokeOnMainThread(delegate {
												IMAPAppendAlert();                    
											});
											do
											{
											}
											while(IMAPAppendAlertReturnFlag == 2);
											if(IMAPAppendAlertReturnFlag == 1)
											{
												// 0 = yes i.e retry and 1 = no i.e skip to next msg
												break;
											}
										}
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" in VC.Thread182");
								}
							}
							catch(Exception ex)
							{
								string strErrMsg = string.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + strErrMsg+" in VC.Thread30");
							}
						}
						else if (iSavingType == 14)
						{
							try
							{
								string fullName = string.Empty;
								string strFiledir = string.Empty;
								string strAttachmentsFolder;
								// Attachments go to an Attachments subfolder when folderPath
								// exists, and to folderPath itself when it does not or the
								// subfolder cannot be made; if the check itself throws,
								// strDestFilePath is used.
								strAttachmentsFolder = folderPath;
								try
								{
									if (System.IO.Directory.Exists(strAttachmentsFolder))
									{
										strAttachmentsFolder = strAttachmentsFolder + "/Attachments";
										try
										{
											System.IO.Directory.CreateDirectory(strAttachmentsFolder);
										}
										catch (Exception ex)
										{
											string strErrMsg = string.Format("{0} exception caught", ex);
											Log.WriteErrorLog(" " + strErrMsg+" RFS.056");
											strAttachmentsFolder = folderPath;
										}
									}
									else
									{
										strAttachmentsFolder = folderPath;
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.057");
									strAttachmentsFolder = this.strDestFilePath;
								}
								try
								{
									// A positive fileCountInFolder replaces the running count on
									// every pass, so every message of this file is named and
									// suffixed with that number.
									if (fileCountInFolder > 0)
									{
										iCurrentMsgCount = fileCountInFolder;
									}
									// GetSavingName builds the base name from both message forms
									// and the count; a failure is rethrown, which drops this
									// message to RFS.103 uncounted.
									fullName = GetSavingName(appendmsg, aMailMessage, iCurrentMsgCount);
									strFiledir = folderPath + "/" + fullName + ".html";
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.083");throw;
								}
								// A taken name gets the count appended once; for example,
								// Invoice.html becomes Invoice_4.html for message 4.
								if (System.IO.File.Exists(strFiledir))//filename already exists
								{
									strFiledir = string.Empty;
									strFiledir = folderPath + "/" + fullName + "_" + iCurrentMsgCount.ToString() + ".html";
								}
								try
								{
									int iSuffix = 0;
									// A path over 250 characters is cut to 250 and given .html
									// again; if that name is taken, _0, _1 and so on are tried.
									// Example: a 300-character path keeps its first 250 characters
									// plus .html.
									if (strFiledir.Length > 250)
									{
										string strTruncated = "";
										strTruncated = strFiledir.Remove(250, strFiledir.Length - 250);
										strFiledir = strTruncated;
										strFiledir += ".html";
										iSuffix = 0;
										while (System.IO.File.Exists(strFiledir))
										{
											strFiledir = strTruncated + "_" + iSuffix.ToString() + ".html";
											iSuffix++;
										}
									}
									// Creating and closing an empty file tests that the name can
									// be made on disk.
									System.IO.File.Create(strFiledir).Close();
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.084");
								}
								// A test file that was made is deleted again; if it could not be
								// made, the bare count is used instead, for example
								// folderPath/4.html.
								if (System.IO.File.Exists(strFiledir))
								{
									System.IO.File.Delete(strFiledir);
								}
								else
								{
									strFiledir = folderPath + "/" + iCurrentMsgCount.ToString() + ".html";
								}
								string strHtmlFile = strFiledir;
								try
								{
									// UTF-8 body encoding is set before Aspose writes the message
									// as HTML, and those bytes are read back as UTF-8 below.
									aMailMessage.BodyEncoding = Encoding.UTF8;
									aMailMessage.Save(strHtmlFile, Aspose.Email.SaveOptions.DefaultHtml);
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.085");throw;
								}
								// The saved HTML becomes the body of the page built below; a
								// failed save was rethrown, so such a message never gets here.
								byte[] byteDataemlHTML = System.IO.File.ReadAllBytes(strHtmlFile);
								string stremlHtml = string.Empty;
								try
								{
									DateTime dt;
									dt = appendmsg.DeliveryTime;
									dt.ToString();
								}
								catch(Exception ex)
								{
									DateTime dt;
									dt = aMailMessage.Date;
									dt.ToString();
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.086");
								}
								string emailCC = string.Empty;
								try
								{
									if (aMailMessage.CC.Count > 0)
									{
										aMailMessage.CC.ToString();
									}
								}
								catch (Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.087");
								}
								string strAttachmentNames = string.Empty;
								try
								{
									// A Unicode MAPI copy supplies the attachments; if it cannot
									// be made, the failure is logged and the page has no
									// attachment line.
									Aspose.Email.Mapi.MapiMessage aMapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(aMailMessage, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
									int iAttachmentNo = 0;
									// Every attachment is saved into the Attachments folder under
									// a name with characters replaced that file systems reject. A
									// nameless one becomes "TalsaTix_" plus its position, starting
									// at 1. All names, before replacement, are listed in the
									// header joined by ";".
									foreach (Aspose.Email.Mapi.MapiAttachment objAttachment in aMapiMessage.Attachments)
									{
										iAttachmentNo = iAttachmentNo + 1;
										try
										{
											string fName = string.Empty;
											// The name is the first non-null of LongFileName,
											// DisplayName and FileName.
											if (objAttachment.LongFileName != null)
											{
												fName = objAttachment.LongFileName;
											}
											else if (objAttachment.DisplayName != null)
											{
												fName = objAttachment.DisplayName;
											}
											else if (objAttachment.FileName != null)
											{
												fName = objAttachment.FileName;
											}
											if (fName.Length > 0)
											{
												strAttachmentNames += fName;
												strAttachmentNames += ";";
											}
											else
											{
												fName = "TalsaTix_" + iAttachmentNo.ToString();
												strAttachmentNames += fName;
												strAttachmentNames += ";";
											}
											fName.Trim();
											fName = fName.Replace(':', '_');
											fName = fName.Replace('*', '_');
											fName = fName.Replace('?', '_');
											fName = fName.Replace('>', '_');
											fName = fName.Replace('<', '_');
											fName = fName.Replace('|', '_');
											fName = fName.Replace('"', '_');
											fName = fName.Replace('\\', '_');
											fName = fName.Replace('/', '_');
											fName = fName.Replace('\t', '_');
											fName = fName.Replace('\n', '_');
											// Each attachment is saved into the attachments
											// folder; a failure is logged for that attachment
											// alone, and the rest still go on.
											string strAttFileName = strAttachmentsFolder + "/" + fName;
											objAttachment.Save(strAttFileName);
										}
										catch(Exception ex)
										{
											string strErrMsg = string.Format("{0} exception caught", ex);
											Log.WriteErrorLog(" " + strErrMsg+" RFS.088");
										}
									}
								}
								catch (Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.089");
								}
								string strAttachInfo = string.Empty;
								string utf8 = string.Empty;
								string strPrintInfoHTML = string.Empty;
								try
								{
									utf8 = "utf-8";
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.090");
								}
								// The page opens with a UTF-8 meta tag, matching the UTF-8 bytes
								// written to the file.
								strPrintInfoHTML = "<html>" + "<head>" + "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + utf8 + "\">" + "</head>" + "<body>";
								try
								{
									DateTime dt;
									// The date line uses the MAPI delivery time; with no MAPI
									// copy, this access throws and the page gets no date line.
									dt = appendmsg.DeliveryTime;
									if (dt.ToString().Length > 0)
									{
										strPrintInfoHTML = strPrintInfoHTML + "<b>Date : " + dt.ToString() + "</b>" + "<br />";
									}
									else
									{
										dt = aMailMessage.Date;
										if (dt.ToString().Length > 0)
										{
											strPrintInfoHTML = strPrintInfoHTML + "<b>Date : " + dt.ToString() + "</b>" + "<br />";
										}
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.091");
								}
								try
								{
									// From and To lines are added when their text is not empty; a
									// null address throws and that line is left out.
									if (aMailMessage.From.ToString().Length > 0)
									{
										string strFrom = aMailMessage.From.ToString();
										// Angle brackets are removed, so "Name <a@b>" shows as
										// "Name a@b" and is not read as an HTML tag.
										strFrom = strFrom.Replace("<", "");
										strFrom = strFrom.Replace(">", "");
										strPrintInfoHTML = strPrintInfoHTML + "<b>From : " + strFrom + "</b>" + "<br />";
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.092");
								}
								try
								{
									if (aMailMessage.To.ToString().Length > 0)
									{
										string strTo = aMailMessage.To.ToString();
										strTo = strTo.Replace("<", "");
										strTo = strTo.Replace(">", "");
										strPrintInfoHTML = strPrintInfoHTML + "<b>To : " + strTo + "</b>" + "<br />";
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.093");
								}
								try
								{
									// Cc and Bcc lines appear only when the lists are not empty.
									if (aMailMessage.CC.Count > 0)
									{
										string strCC = aMailMessage.CC.ToString();
										strCC = strCC.Replace("<", "");
										strCC = strCC.Replace(">", "");
										strPrintInfoHTML = strPrintInfoHTML + "<b>Cc : " + strCC + "</b>" + "<br />";
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.094");
								}
								try
								{
									if (aMailMessage.Bcc.Count > 0)
									{
										string strBcc = aMailMessage.Bcc.ToString();
										strBcc = strBcc.Replace("<", "");
										strBcc = strBcc.Replace(">", "");
										strPrintInfoHTML = strPrintInfoHTML + "<b>BCc : " + strBcc + "</b>" + "<br />";
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.095");
								}
								try
								{
									// The subject line holds the subject as it is; an empty
									// subject adds no line, and a null one throws and is logged.
									if (aMailMessage.Subject.Length > 0)
									{
										strPrintInfoHTML = strPrintInfoHTML + "<b>Subject : " + aMailMessage.Subject + "</b>" + "<br />";
										string strSubject = aMailMessage.Subject;
										strSubject.Trim();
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
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.096");
								}
								// Names are joined with a trailing ";", for example
								// "a.pdf;b.png;".
								if (strAttachmentNames.Length > 0)
								{
									strPrintInfoHTML = strPrintInfoHTML + "<b>Attachment : " + strAttachmentNames + "</b>" + "<br />";
								}
								strPrintInfoHTML = strPrintInfoHTML + "\r\n";
								// The header lines, a CRLF, the Aspose HTML and the closing tags
								// form the page, which replaces the temp HTML file's content.
								strPrintInfoHTML = strPrintInfoHTML + Encoding.UTF8.GetString(byteDataemlHTML);
								strPrintInfoHTML = strPrintInfoHTML + "</body>" + "</html>";
								System.IO.File.WriteAllBytes(strHtmlFile, Encoding.UTF8.GetBytes(strPrintInfoHTML));
								string strOutputFile = "";
								// A taken .doc name grows on each try, for example Report.doc,
								// then Report_7.doc, then Report_7_7.doc for message 7.
								strOutputFile = folderPath + "/" + fullName + ".doc";
								while (System.IO.File.Exists(strOutputFile))//filename already exists
								{
									strOutputFile = string.Empty;
									fullName = fullName + "_" + iCurrentMsgCount.ToString();
									strOutputFile = folderPath + "/" + fullName + ".doc";
								}
								try
								{
									int iSuffix = 0;
									if (strFiledir.Length > 250)
									{
										string strTruncated = "";
										strTruncated = strFiledir.Remove(250, strFiledir.Length - 250);
										strFiledir = strTruncated;
										strFiledir += ".doc";
										iSuffix = 0;
										while (System.IO.File.Exists(strFiledir))
										{
											strFiledir = strTruncated + "_" + iSuffix.ToString() + ".doc";
											iSuffix++;
										}
									}
									// As with the HTML name, an empty file tests the .doc name; it
									// is deleted if it was made, and the name is replaced by the
									// bare count, for example 7.doc, if it was not.
									System.IO.File.Create(strOutputFile).Close();
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.097");
								}
								if (System.IO.File.Exists(strOutputFile))
								{
									System.IO.File.Delete(strOutputFile);
								}
								else
								{
									strOutputFile = folderPath + "/" + iCurrentMsgCount.ToString() + ".doc";
								}
								try
								{
									// The page is handed to Aspose.Words from memory as UTF-8 HTML
									// and saved as DOC; a failure is logged as VC.TP80, yet the
									// message is still counted below.
									System.IO.MemoryStream stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(strPrintInfoHTML));
									System.IO.StreamWriter objStreamWriter = new System.IO.StreamWriter(stream);
									objStreamWriter.Write(strPrintInfoHTML);
									objStreamWriter.Flush();
									Aspose.Words.Document doc = new Aspose.Words.Document(stream, new Aspose.Words.Loading.HtmlLoadOptions { Encoding = Encoding.UTF8 });
									doc.Save(strOutputFile, Aspose.Words.SaveFormat.Doc);
								}
								catch (Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" in VC.TP80");
								}
								try
								{
									// Add message count
									iTotMailConverted++;
									// The per-file list gets, at this file's index, the running
									// mail total at that moment.
									TotConvertedEmailCountList[iCurrentFileNo] = iTotMailConverted;
									Tab4ItemStatusUpdateStr = "Email - " + aMailMessage.Subject;
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.101");
								}
								try
								{
									// The temp HTML was written into folderPath under the output's
									// own name.
									if (System.IO.File.Exists(strHtmlFile))
									{
										System.IO.File.Delete(strHtmlFile);
									}
									// After each mail the temp HTML is deleted and the Attachments
									// folder emptied, so the next mail's attachments start in an
									// empty folder. When that subfolder could not be made, the
									// attachments went to the output folder, which is not emptied.
									if (strAttachmentsFolder == folderPath + "/Attachments")
									{
										string[] files = System.IO.Directory.EnumerateFiles(strAttachmentsFolder, "*.*", System.IO.SearchOption.TopDirectoryOnly).ToArray();
										foreach (string file in files)
										{
											System.IO.File.Delete(file);
										}
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.102");
								}
							}
							catch(Exception ex)
							{
								string strErrMsg = string.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + strErrMsg+" RFS.103");
							}
						}
						else if (iSavingType == 15 || iSavingType == 13)
						{
							// DOCX and PDF follow the DOC steps: attachment folder, name test,
							// Aspose HTML, header page, then Aspose.Words.
							try
							{
								string fullName = string.Empty;
								string strFiledir = string.Empty;
								string strAttachmentsFolder;
								strAttachmentsFolder = folderPath;
								try
								{
									// The Attachments subfolder is used only when folderPath
									// exists and the subfolder can be created.
									if (System.IO.Directory.Exists(strAttachmentsFolder))
									{
										strAttachmentsFolder = strAttachmentsFolder + "/Attachments";
										try
										{
											System.IO.Directory.CreateDirectory(strAttachmentsFolder);
										}
										catch (Exception ex)
										{
											string strErrMsg = string.Format("{0} exception caught", ex);
											Log.WriteErrorLog(" " + strErrMsg+" RFS.056");
											strAttachmentsFolder = folderPath;
										}
									}
									else
									{
										strAttachmentsFolder = folderPath;
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.057");
									strAttachmentsFolder = this.strDestFilePath;
								}
								try
								{
									// A positive fileCountInFolder fixes the number for every
									// message here too.
									if (fileCountInFolder > 0)
									{
										iCurrentMsgCount = fileCountInFolder;
									}
									fullName = GetSavingName(appendmsg, aMailMessage, iCurrentMsgCount);
									strFiledir = folderPath + "/" + fullName + ".html";
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.083");throw;
								}
								// An existing HTML name takes _count once, as in the DOC branch.
								if (System.IO.File.Exists(strFiledir))//filename already exists
								{
									strFiledir = string.Empty;
									strFiledir = folderPath + "/" + fullName + "_" + iCurrentMsgCount.ToString() + ".html";
								}
								try
								{
									int iSuffix = 0;
									// Long paths are cut to 250 characters and numbered from _0
									// while the name is taken.
									if (strFiledir.Length > 250)
									{
										string strTruncated = "";
										strTruncated = strFiledir.Remove(250, strFiledir.Length - 250);
										strFiledir = strTruncated;
										strFiledir += ".html";
										iSuffix = 0;
										while (System.IO.File.Exists(strFiledir))
										{
											strFiledir = strTruncated + "_" + iSuffix.ToString() + ".html";
											iSuffix++;
										}
									}
									// The empty test file checks the name; below, it is either
									// deleted or replaced by the count.
									System.IO.File.Create(strFiledir).Close();
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.084");
								}
								if (System.IO.File.Exists(strFiledir))
								{
									System.IO.File.Delete(strFiledir);
								}
								else
								{
									strFiledir = folderPath + "/" + iCurrentMsgCount.ToString() + ".html";
								}
								string strHtmlFile = strFiledir;
								try
								{
									// Aspose writes the message as UTF-8 HTML; a failure is
									// rethrown and drops the message.
									aMailMessage.BodyEncoding = Encoding.UTF8;
									aMailMessage.Save(strHtmlFile, Aspose.Email.SaveOptions.DefaultHtml);
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.085");throw;
								}
								byte[] byteDataemlHTML = System.IO.File.ReadAllBytes(strHtmlFile);
								string stremlHtml = string.Empty;
								try
								{
									DateTime dt;
									dt = appendmsg.DeliveryTime;
									dt.ToString();
								}
								catch(Exception ex)
								{
									var dt = aMailMessage.Date;
									dt.ToString();
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.086");
								}
								string emailCC = string.Empty;
								try
								{
									if (aMailMessage.CC.Count > 0)
									{
										aMailMessage.CC.ToString();
									}
								}
								catch (Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.087");
								}
								string strAttachmentNames = string.Empty;
								try
								{
									// Attachments are saved with the same naming rules as in the
									// DOC branch.
									Aspose.Email.Mapi.MapiMessage aMapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(aMailMessage, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
									int iAttachmentNo = 0;
									foreach (Aspose.Email.Mapi.MapiAttachment objAttachment in aMapiMessage.Attachments)
									{
										iAttachmentNo = iAttachmentNo + 1;
										try
										{
											string fName = string.Empty;
											if (objAttachment.LongFileName != null)
											{
												fName = objAttachment.LongFileName;
											}
											else if (objAttachment.DisplayName != null)
											{
												fName = objAttachment.DisplayName;
											}
											else if (objAttachment.FileName != null)
											{
												fName = objAttachment.FileName;
											}
											if (fName.Length > 0)
											{
												strAttachmentNames += fName;
												strAttachmentNames += ";";
											}
											else
											{
												fName = "TalsaTix_" + iAttachmentNo.ToString();
												strAttachmentNames += fName;
												strAttachmentNames += ";";
											}
											fName.Trim();
											fName = fName.Replace(':', '_');
											fName = fName.Replace('*', '_');
											fName = fName.Replace('?', '_');
											fName = fName.Replace('>', '_');
											fName = fName.Replace('<', '_');
											fName = fName.Replace('|', '_');
											fName = fName.Replace('"', '_');
											fName = fName.Replace('\\', '_');
											fName = fName.Replace('/', '_');
											fName = fName.Replace('\t', '_');
											fName = fName.Replace('\n', '_');
											string strAttFileName = strAttachmentsFolder + "/" + fName;
											objAttachment.Save(strAttFileName);
										}
										catch(Exception ex)
										{
											string strErrMsg = string.Format("{0} exception caught", ex);
											Log.WriteErrorLog(" " + strErrMsg+" RFS.088");
										}
									}
								}
								catch (Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.089");
								}
								string strAttachInfo = string.Empty;
								string utf8 = string.Empty;
								string strPrintInfoHTML = string.Empty;
								try
								{
									utf8 = "utf-8";
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.090");
								}
								// The header block is built in the DOC page's order: date, From,
								// To, Cc, Bcc, subject, attachments.
								strPrintInfoHTML = "<html>" + "<head>" + "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + utf8 + "\">" + "</head>" + "<body>";
								try
								{
									DateTime dt;
									// Without a MAPI copy there is no date line here either.
									dt = appendmsg.DeliveryTime;
									if (dt.ToString().Length > 0)
									{
										strPrintInfoHTML = strPrintInfoHTML + "<b>Date : " + dt.ToString() + "</b>" + "<br />";
									}
									else
									{
										dt = aMailMessage.Date;
										if (dt.ToString().Length > 0)
										{
											strPrintInfoHTML = strPrintInfoHTML + "<b>Date : " + dt.ToString() + "</b>" + "<br />";
										}
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.091");
								}
								try
								{
									if (aMailMessage.From.ToString().Length > 0)
									{
										// Angle brackets are stripped from From for the same
										// reason as on the DOC page.
										string strFrom = aMailMessage.From.ToString();
										strFrom = strFrom.Replace("<", "");
										strFrom = strFrom.Replace(">", "");
										strPrintInfoHTML = strPrintInfoHTML + "<b>From : " + strFrom + "</b>" + "<br />";
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.092");
								}
								try
								{
									if (aMailMessage.To.ToString().Length > 0)
									{
										string strTo = aMailMessage.To.ToString();
										strTo = strTo.Replace("<", "");
										strTo = strTo.Replace(">", "");
										strPrintInfoHTML = strPrintInfoHTML + "<b>To : " + strTo + "</b>" + "<br />";
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.093");
								}
								try
								{
									if (aMailMessage.CC.Count > 0)
									{
										string strCC = aMailMessage.CC.ToString();
										strCC = strCC.Replace("<", "");
										strCC = strCC.Replace(">", "");
										strPrintInfoHTML = strPrintInfoHTML + "<b>Cc : " + strCC + "</b>" + "<br />";
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.094");
								}
								try
								{
									if (aMailMessage.Bcc.Count > 0)
									{
										string strBcc = aMailMessage.Bcc.ToString();
										strBcc = strBcc.Replace("<", "");
										strBcc = strBcc.Replace(">", "");
										strPrintInfoHTML = strPrintInfoHTML + "<b>BCc : " + strBcc + "</b>" + "<br />";
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.095");
								}
								try
								{
									if (aMailMessage.Subject.Length > 0)
									{
										strPrintInfoHTML = strPrintInfoHTML + "<b>Subject : " + aMailMessage.Subject + "</b>" + "<br />";
										string strSubject = aMailMessage.Subject;
										strSubject.Trim();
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
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.096");
								}
								// The attachment line is added only when some attachment was
								// listed.
								if (strAttachmentNames.Length > 0)
								{
									strPrintInfoHTML = strPrintInfoHTML + "<b>Attachment : " + strAttachmentNames + "</b>" + "<br />";
								}
								strPrintInfoHTML = strPrintInfoHTML + "\r\n";
								strPrintInfoHTML = strPrintInfoHTML + Encoding.UTF8.GetString(byteDataemlHTML);
								strPrintInfoHTML = strPrintInfoHTML + "</body>" + "</html>";
								// The finished page overwrites the temp HTML before conversion.
								System.IO.File.WriteAllBytes(strHtmlFile, Encoding.UTF8.GetBytes(strPrintInfoHTML));
								string strOutputFile = "";
								// strDocExt is .pdf for mode 13 and .docx for 15; it is used for
								// the name, the collision suffix and the fallback.
								string strDocExt = iSavingType == 13 ? ".pdf" : ".docx";
								strOutputFile = folderPath + "/" + fullName + strDocExt;
								// A taken name grows by _count on each try, for example Notes.pdf,
								// Notes_2.pdf, then Notes_2_2.pdf.
								while (System.IO.File.Exists(strOutputFile))//filename already exists
								{
									strOutputFile = string.Empty;
									fullName = fullName + "_" + iCurrentMsgCount.ToString();
									strOutputFile = folderPath + "/" + fullName + strDocExt;
								}
								try
								{
									int iSuffix = 0;
									if (strFiledir.Length > 250)
									{
										string strTruncated = "";
										strTruncated = strFiledir.Remove(250, strFiledir.Length - 250);
										strFiledir = strTruncated;
										strFiledir += strDocExt;
										iSuffix = 0;
										while (System.IO.File.Exists(strFiledir))
										{
											strFiledir = strTruncated + "_" + iSuffix.ToString() + strDocExt;
											iSuffix++;
										}
									}
									// The test create checks the .pdf or .docx name before the
									// real save.
									System.IO.File.Create(strOutputFile).Close();
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.097");
								}
								// A name that could not be created falls back to the count, for
								// example 2.docx.
								if (System.IO.File.Exists(strOutputFile))
								{
									System.IO.File.Delete(strOutputFile);
								}
								else
								{
									strOutputFile = folderPath + "/" + iCurrentMsgCount.ToString() + strDocExt;
								}
								try
								{
									// The page goes to Aspose.Words from memory as UTF-8 HTML.
									System.IO.MemoryStream stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(strPrintInfoHTML));
									System.IO.StreamWriter objStreamWriter = new System.IO.StreamWriter(stream);
									objStreamWriter.Write(strPrintInfoHTML);
									objStreamWriter.Flush();
									Aspose.Words.Document doc = new Aspose.Words.Document(stream, new Aspose.Words.Loading.HtmlLoadOptions { Encoding = Encoding.UTF8 });
									// Same pipeline as the DOC branch; only the output format here
									// is DOCX, or PDF for type 13, which the demo edition stamps.
									doc.Save(strOutputFile, iSavingType == 13 ? Aspose.Words.SaveFormat.Pdf : Aspose.Words.SaveFormat.Docx);
									// For strProductType "1", the saved PDF is passed to
									// WaterMarkPdf; DOCX is left as saved.
									if (iSavingType == 13 && strProductType == "1")
									{
										WaterMarkPdf(strOutputFile);
									}
								}
								catch (Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" in VC.TP80");
								}
								try
								{
									// Add message count
									iTotMailConverted++;
									// The message is counted even if the conversion above failed.
									TotConvertedEmailCountList[iCurrentFileNo] = iTotMailConverted;
									Tab4ItemStatusUpdateStr = "Email - " + aMailMessage.Subject;
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.101");
								}
								try
								{
									if (System.IO.File.Exists(strHtmlFile))
									{
										System.IO.File.Delete(strHtmlFile);
									}
									// A PDF's attachments stay beside it when "PDF attachments" is on,
									// and an output folder standing in for the subfolder is not emptied.
									if ((iSavingType != 13 || !bTab4PdfAttFlag) && strAttachmentsFolder == folderPath + "/Attachments")
									{
										string[] files = System.IO.Directory.EnumerateFiles(strAttachmentsFolder, "*.*", System.IO.SearchOption.TopDirectoryOnly).ToArray();
										foreach (string file in files)
										{
											System.IO.File.Delete(file);
										}
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.102");
								}
							}
							catch(Exception ex)
							{
								string strErrMsg = string.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + strErrMsg+" RFS.103");
							}
						}
						else if (iSavingType == 16)
						{
							// TXT takes the same HTML page route and saves the page with the
							// Aspose.Words text format.
							try
							{
								string fullName = string.Empty;
								string strFiledir = string.Empty;
								string strAttachmentsFolder;
								strAttachmentsFolder = folderPath;
								try
								{
									// Attachments are still saved into the Attachments subfolder,
									// which is emptied after the message.
									if (System.IO.Directory.Exists(strAttachmentsFolder))
									{
										strAttachmentsFolder = strAttachmentsFolder + "/Attachments";
										try
										{
											System.IO.Directory.CreateDirectory(strAttachmentsFolder);
										}
										catch (Exception ex)
										{
											string strErrMsg = string.Format("{0} exception caught", ex);
											Log.WriteErrorLog(" " + strErrMsg+" RFS.056");
											strAttachmentsFolder = folderPath;
										}
									}
									else
									{
										strAttachmentsFolder = folderPath;
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.057");
									strAttachmentsFolder = this.strDestFilePath;
								}
								try
								{
									// A positive fileCountInFolder fixes the naming number.
									if (fileCountInFolder > 0)
									{
										iCurrentMsgCount = fileCountInFolder;
									}
									// A naming failure is rethrown and drops this message
									// uncounted.
									fullName = GetSavingName(appendmsg, aMailMessage, iCurrentMsgCount);
									strFiledir = folderPath + "/" + fullName + ".html";
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.083");throw;
								}
								// A taken HTML name takes _count once.
								if (System.IO.File.Exists(strFiledir))//filename already exists
								{
									strFiledir = string.Empty;
									strFiledir = folderPath + "/" + fullName + "_" + iCurrentMsgCount.ToString() + ".html";
								}
								try
								{
									int iSuffix = 0;
									// Paths over 250 characters are cut and numbered as in the
									// other branches.
									if (strFiledir.Length > 250)
									{
										string strTruncated = "";
										strTruncated = strFiledir.Remove(250, strFiledir.Length - 250);
										strFiledir = strTruncated;
										strFiledir += ".html";
										iSuffix = 0;
										while (System.IO.File.Exists(strFiledir))
										{
											strFiledir = strTruncated + "_" + iSuffix.ToString() + ".html";
											iSuffix++;
										}
									}
									// The empty file tests the HTML name before Aspose writes to
									// it.
									System.IO.File.Create(strFiledir).Close();
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.084");
								}
								if (System.IO.File.Exists(strFiledir))
								{
									System.IO.File.Delete(strFiledir);
								}
								else
								{
									strFiledir = folderPath + "/" + iCurrentMsgCount.ToString() + ".html";
								}
								string strHtmlFile = strFiledir;
								try
								{
									// UTF-8 is set before the HTML save so the bytes can be read
									// back as UTF-8.
									aMailMessage.BodyEncoding = Encoding.UTF8;
									aMailMessage.Save(strHtmlFile, Aspose.Email.SaveOptions.DefaultHtml);
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.085");throw;
								}
								byte[] byteDataemlHTML = System.IO.File.ReadAllBytes(strHtmlFile);
								string stremlHtml = string.Empty;
								try
								{
									DateTime dt;
									dt = appendmsg.DeliveryTime;
									dt.ToString();
								}
								catch(Exception ex)
								{
									var dt = aMailMessage.Date;
									dt.ToString();
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.086");
								}
								string emailCC = string.Empty;
								try
								{
									if (aMailMessage.CC.Count > 0)
									{
										aMailMessage.CC.ToString();
									}
								}
								catch (Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.087");
								}
								string strAttachmentNames = string.Empty;
								try
								{
									// Attachment names for the header come from a Unicode MAPI
									// copy.
									Aspose.Email.Mapi.MapiMessage aMapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(aMailMessage, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
									int iAttachmentNo = 0;
									foreach (Aspose.Email.Mapi.MapiAttachment objAttachment in aMapiMessage.Attachments)
									{
										iAttachmentNo = iAttachmentNo + 1;
										try
										{
											string fName = string.Empty;
											if (objAttachment.LongFileName != null)
											{
												fName = objAttachment.LongFileName;
											}
											else if (objAttachment.DisplayName != null)
											{
												fName = objAttachment.DisplayName;
											}
											else if (objAttachment.FileName != null)
											{
												fName = objAttachment.FileName;
											}
											if (fName.Length > 0)
											{
												strAttachmentNames += fName;
												strAttachmentNames += ";";
											}
											else
											{
												fName = "TalsaTix_" + iAttachmentNo.ToString();
												strAttachmentNames += fName;
												strAttachmentNames += ";";
											}
											fName.Trim();
											fName = fName.Replace(':', '_');
											fName = fName.Replace('*', '_');
											fName = fName.Replace('?', '_');
											fName = fName.Replace('>', '_');
											fName = fName.Replace('<', '_');
											fName = fName.Replace('|', '_');
											fName = fName.Replace('"', '_');
											fName = fName.Replace('\\', '_');
											fName = fName.Replace('/', '_');
											fName = fName.Replace('\t', '_');
											fName = fName.Replace('\n', '_');
											string strAttFileName = strAttachmentsFolder + "/" + fName;
											objAttachment.Save(strAttFileName);
										}
										catch(Exception ex)
										{
											string strErrMsg = string.Format("{0} exception caught", ex);
											Log.WriteErrorLog(" " + strErrMsg+" RFS.088");
										}
									}
								}
								catch (Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.089");
								}
								string strAttachInfo = string.Empty;
								string utf8 = string.Empty;
								string strPrintInfoHTML = string.Empty;
								try
								{
									utf8 = "utf-8";
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.090");
								}
								// The header lines are built in the same order as on the DOC page.
								strPrintInfoHTML = "<html>" + "<head>" + "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + utf8 + "\">" + "</head>" + "<body>";
								try
								{
									DateTime dt;
									// Without a MAPI copy there is no date line.
									dt = appendmsg.DeliveryTime;
									if (dt.ToString().Length > 0)
									{
										strPrintInfoHTML = strPrintInfoHTML + "<b>Date : " + dt.ToString() + "</b>" + "<br />";
									}
									else
									{
										dt = aMailMessage.Date;
										if (dt.ToString().Length > 0)
										{
											strPrintInfoHTML = strPrintInfoHTML + "<b>Date : " + dt.ToString() + "</b>" + "<br />";
										}
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.091");
								}
								try
								{
									if (aMailMessage.From.ToString().Length > 0)
									{
										string strFrom = aMailMessage.From.ToString();
										strFrom = strFrom.Replace("<", "");
										strFrom = strFrom.Replace(">", "");
										strPrintInfoHTML = strPrintInfoHTML + "<b>From : " + strFrom + "</b>" + "<br />";
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.092");
								}
								try
								{
									// To is written without angle brackets.
									if (aMailMessage.To.ToString().Length > 0)
									{
										string strTo = aMailMessage.To.ToString();
										strTo = strTo.Replace("<", "");
										strTo = strTo.Replace(">", "");
										strPrintInfoHTML = strPrintInfoHTML + "<b>To : " + strTo + "</b>" + "<br />";
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.093");
								}
								try
								{
									// Cc and Bcc are added only when they are not empty.
									if (aMailMessage.CC.Count > 0)
									{
										string strCC = aMailMessage.CC.ToString();
										strCC = strCC.Replace("<", "");
										strCC = strCC.Replace(">", "");
										strPrintInfoHTML = strPrintInfoHTML + "<b>Cc : " + strCC + "</b>" + "<br />";
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.094");
								}
								try
								{
									if (aMailMessage.Bcc.Count > 0)
									{
										string strBcc = aMailMessage.Bcc.ToString();
										strBcc = strBcc.Replace("<", "");
										strBcc = strBcc.Replace(">", "");
										strPrintInfoHTML = strPrintInfoHTML + "<b>BCc : " + strBcc + "</b>" + "<br />";
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.095");
								}
								try
								{
									// The subject line is added when the subject is not empty.
									if (aMailMessage.Subject.Length > 0)
									{
										strPrintInfoHTML = strPrintInfoHTML + "<b>Subject : " + aMailMessage.Subject + "</b>" + "<br />";
										string strSubject = aMailMessage.Subject;
										strSubject.Trim();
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
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.096");
								}
								// The attachment line lists the names separated by ";".
								if (strAttachmentNames.Length > 0)
								{
									strPrintInfoHTML = strPrintInfoHTML + "<b>Attachment : " + strAttachmentNames + "</b>" + "<br />";
								}
								strPrintInfoHTML = strPrintInfoHTML + "\r\n";
								// The Aspose HTML is appended after the header lines.
								strPrintInfoHTML = strPrintInfoHTML + Encoding.UTF8.GetString(byteDataemlHTML);
								strPrintInfoHTML = strPrintInfoHTML + "</body>" + "</html>";
								System.IO.File.WriteAllBytes(strHtmlFile, Encoding.UTF8.GetBytes(strPrintInfoHTML));
								string strOutputFile = "";
								// A taken .txt name grows by _count on each try, for example
								// Hello.txt, then Hello_5.txt.
								strOutputFile = folderPath + "/" + fullName + ".txt";
								while (System.IO.File.Exists(strOutputFile))//filename already exists
								{
									strOutputFile = string.Empty;
									fullName = fullName + "_" + iCurrentMsgCount.ToString();
									strOutputFile = folderPath + "/" + fullName + ".txt";
								}
								try
								{
									int iSuffix = 0;
									if (strFiledir.Length > 250)
									{
										string strTruncated = "";
										strTruncated = strFiledir.Remove(250, strFiledir.Length - 250);
										strFiledir = strTruncated;
										strFiledir += ".txt";
										iSuffix = 0;
										while (System.IO.File.Exists(strFiledir))
										{
											strFiledir = strTruncated + "_" + iSuffix.ToString() + ".txt";
											iSuffix++;
										}
									}
									// The test create checks the .txt name.
									System.IO.File.Create(strOutputFile).Close();
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.097");
								}
								// An unusable name falls back to the count, for example 5.txt.
								if (System.IO.File.Exists(strOutputFile))
								{
									System.IO.File.Delete(strOutputFile);
								}
								else
								{
									strOutputFile = folderPath + "/" + iCurrentMsgCount.ToString() + ".txt";
								}
								try
								{
									System.IO.MemoryStream stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(strPrintInfoHTML));
									System.IO.StreamWriter objStreamWriter = new System.IO.StreamWriter(stream);
									objStreamWriter.Write(strPrintInfoHTML);
									objStreamWriter.Flush();
									Aspose.Words.Document doc = new Aspose.Words.Document(stream, new Aspose.Words.Loading.HtmlLoadOptions { Encoding = Encoding.UTF8 });
									// SaveFormat.Text writes the loaded page as plain text.
									doc.Save(strOutputFile, Aspose.Words.SaveFormat.Text);
								}
								catch (Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" in VC.TP80");
								}
								try
								{
									// Add message count
									iTotMailConverted++;
									// The message is counted whether or not the text save worked.
									TotConvertedEmailCountList[iCurrentFileNo] = iTotMailConverted;
									Tab4ItemStatusUpdateStr = "Email - " + aMailMessage.Subject;
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.101");
								}
								try
								{
									if (System.IO.File.Exists(strHtmlFile))
									{
										System.IO.File.Delete(strHtmlFile);
									}
									if (strAttachmentsFolder == folderPath + "/Attachments")
									{
										string[] files = System.IO.Directory.EnumerateFiles(strAttachmentsFolder, "*.*", System.IO.SearchOption.TopDirectoryOnly).ToArray();
										foreach (string file in files)
										{
											System.IO.File.Delete(file);
										}
									}
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.102");
								}
							}
							catch(Exception ex)
							{
								string strErrMsg = string.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + strErrMsg+" RFS.103");
							}
						}
						else if (iSavingType == 1 || iSavingType == 2 || iSavingType == 3 || iSavingType == 5 || iSavingType == 6)
						{
							try
							{
								// One file per mail, named by the chosen convention, as in the DOC branch.
								Aspose.Email.SaveOptions[] saveOptions = { null, Aspose.Email.SaveOptions.DefaultEml, Aspose.Email.SaveOptions.DefaultEmlx, Aspose.Email.SaveOptions.DefaultMsgUnicode, null, Aspose.Email.SaveOptions.DefaultHtml, Aspose.Email.SaveOptions.DefaultMhtml };
								// Both arrays are indexed by iSavingType: 1 EML, 2 EMLX, 3 Unicode
								// MSG, 5 HTML and 6 MHTML; slots 0 and 4 are empty because those
								// modes take other branches.
								string[] strExtensions = { "", ".eml", ".emlx", ".msg", "", ".html", ".mht" };
								// A positive fileCountInFolder fixes the naming number here as
								// well.
								if (fileCountInFolder > 0)
								{
									iCurrentMsgCount = fileCountInFolder;
								}
								string fullName = GetSavingName(appendmsg, aMailMessage, iCurrentMsgCount);
								string strFiledir = folderPath + "/" + fullName + strExtensions[iSavingType];
								// A taken name grows by _count until free, for example Hello.eml,
								// Hello_9.eml, then Hello_9_9.eml; this branch has no length cut
								// or test create.
								while (System.IO.File.Exists(strFiledir))//filename already exists
								{
									fullName = fullName + "_" + iCurrentMsgCount.ToString();
									strFiledir = folderPath + "/" + fullName + strExtensions[iSavingType];
								}
								// A save failure is logged as RFS.112 and the message is not
								// counted.
								aMailMessage.Save(strFiledir, saveOptions[iSavingType]);
								iTotMailConverted++;
								TotConvertedEmailCountList[iCurrentFileNo] = iTotMailConverted;
								Tab4ItemStatusUpdateStr = "Email - " + aMailMessage.Subject;
							}
							catch(Exception ex)
							{
								string strErrMsg = string.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + strErrMsg+" RFS.112");
							}
						}
						else if (iSavingType == 4 || iSavingType == 7)
						{
							try
							{
								// MBOX and CSV write one file per source, named after it, in its export folder.
								string strFiledir = folderPath + "/" + System.IO.Path.GetFileNameWithoutExtension(strTreePath) + (iSavingType == 4 ? ".mbox" : ".csv");
								// The output is named after the input, so Inbox.mbx gives
								// Inbox.mbox or Inbox.csv in folderPath, and all messages of one
								// input share a file.
								if (iSavingType == 4)
								{
									// The writer is opened and disposed for each message, so
									// nothing stays open between messages.
									using (Aspose.Email.Storage.Mbox.MboxrdStorageWriter writer = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(strFiledir, true))
									{
										writer.WriteMessage(aMailMessage);
									}
								}
								else
								{
									// Each message becomes one CSV line from
									// GetCSVStringFromEmail, ended with CRLF and appended; no
									// header line is written here.
									System.IO.File.AppendAllText(strFiledir, GetCSVStringFromEmail(appendmsg, aMailMessage, folderPath) + "\r\n");
								}
								iTotMailConverted++;
								TotConvertedEmailCountList[iCurrentFileNo] = iTotMailConverted;
								Tab4ItemStatusUpdateStr = "Email - " + aMailMessage.Subject;
							}
							catch(Exception ex)
							{
								string strErrMsg = string.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + strErrMsg+" RFS.113");
							}
						}
						else if (iSavingType == 8 || iSavingType == 10 || iSavingType == 12)
						{
							// Append retry loop for one message, as in the Graph branch: a failed append asks the
							// user to abort the file, retry on a new connection or skip the message.
							while (true)
							{
								// The append goes through imapClient to the IMAP folder named by
								// folderPath; success counts the message and leaves the retry
								// loop.
								try
								{
									imapClient.AppendMessage(folderPath, aMailMessage);
									iTotMailConverted++;
									TotConvertedEmailCountList[iCurrentFileNo] = iTotMailConverted;
									Tab4ItemStatusUpdateStr = "Email - " + aMailMessage.Subject;
									break;
								}
								catch(Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.114");
									// Flag 2 means the user's answer is still pending.
									IMAPAppendAlertReturnFlag = 2;
									BeginInvokeOnMainThread(delegate {
										IMAPAppendAlert();
									});
									// Volatile.Read makes each spin re-read the flag, so the value
									// stored by the alert on the main thread is seen; any value
									// but 2 ends the spin.
									while (System.Threading.Volatile.Read(ref IMAPAppendAlertReturnFlag) == 2)
									{
									}
									// A 1 skips the message uncounted; any other value repeats the
									// append.
									if (IMAPAppendAlertReturnFlag == 1)
									{
										break;
									}
								}
							}
						}
					}
					catch(Exception ex)
					{
						// A failure not handled inside a branch is logged here, and the loop still
						// moves on to the next message.
						string strErrMsg = string.Format("{0} exception caught", ex);
						Log.WriteErrorLog(" " + strErrMsg+" RFS.106");
					}
					// Load next message into the stream
					if (bImportMsg)
					{
						// In split mode the next message is cut from the StreamReader; otherwise
						// the mbox reader is asked for it.
						if (blReParse == true)
						{
							// blReParse is cleared first and is set again only if a new piece
							// parses.
							blReParse = false;
							try
							{
								// The temp stream and file of the message just written are
								// released before the next piece is cut.
								if (objFileStreameml != null)//if not null, it is eml like file re-parsing try
								{
									objFileStreameml.Close();
									System.IO.File.Delete(TempFilePath);
								}
								mbox_reader.Dispose();
								mbox_reader = null;
								// msg_n is disposed and cleared, so if the scan below finds no
								// message, the loop ends.
								msg_n.Dispose();
								msg_n = null;
							}
							catch (Exception ex)
							{
								string strErrMsg = string.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + strErrMsg+" RFS.107");
							}
							// blLongFile and n are reset for each scan, so the line count restarts
							// with every message.
							bool blLongFile = false;
							int n = 0;
							// The next temp name uses the current count, for example fl3 after
							// message 3.
							TempFilePath = System.IO.Path.GetTempPath();
							TempFilePath = TempFilePath + "fl" + iCurrentMsgCount.ToString();
							// The long-file display is turned off at the start of each scan and
							// comes back only past 10000 lines.
							BeginInvokeOnMainThread(delegate {
								DisableLongFile();
							});
							while ((strLine = reader.ReadLine()) != null)
							{
								// A stop leaves the scan with msg_n null, which ends the loop.
								if (StopFlag == true)
								{
									break;
								}
								n++;
								iLongFileLineCount = n;
								// Past 10000 lines the UI switches into its long-file display. It
								// is enabled once, and then refreshed for every following line.
								// iLongFileLineCount carries the running line count for that display.
								if ((n > 10000) && (!blLongFile))
								{
									blLongFile = true;
									BeginInvokeOnMainThread(delegate {
										EnableLongFile();                            
									});
								}
								if (blLongFile)
								{
									BeginInvokeOnMainThread(delegate {
										DisplayLongFile();                           
									});
								}
								// A line starting with "From " (in that case, so a body line such as
								// "from tomorrow on" stays in its message) begins a new message.
								// The text collected so far is then parsed as one message. The
								// same test as in the first pass keeps chunk boundaries consistent
								// between the two passes.
								if (strLine.IndexOf("From ???@???", StringComparison.CurrentCultureIgnoreCase) == 0 || strLine.IndexOf("FROM ???@???", StringComparison.CurrentCultureIgnoreCase) == 0 || strLine.IndexOf("From ", StringComparison.Ordinal) == 0)
								{
									if (message.Length > 0)
									{
										try
										{
											// As in the first scan, the piece goes to the temp
											// file and message restarts with this separator;
											// success breaks out with the reader just past this
											// line.
											System.IO.File.WriteAllBytes(TempFilePath, Encoding.UTF8.GetBytes(message));
											message = strLine;
											message += "\r\n";
											objFileStreameml = new System.IO.FileStream(TempFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
											mbox_reader = new Aspose.Email.Storage.Mbox.MboxrdStorageReader(objFileStreameml, new Aspose.Email.Storage.Mbox.MboxLoadOptions());
											msg_n = mbox_reader.ReadNextMessage();
											if (msg_n != null)
											{
												blReParse = true;
												break;
											}
											else
											{
												// A piece the mbox reader rejects is loaded as a
												// plain message.
												msg_n = Aspose.Email.MailMessage.Load(TempFilePath);
												if (msg_n != null)
												{
													blReParse = true;
													break;
												}
											}
											// A piece that neither parser reads is dropped: its
											// temp file is deleted and scanning goes on with the
											// next piece.
											if (objFileStreameml != null)
											{
												objFileStreameml.Close();
												System.IO.File.Delete(TempFilePath);
											}
										}
										catch (Exception ex)
										{
											// A failure is logged and the temp file removed; the
											// scan then continues with the following lines.
											string strErrMsg = string.Format("{0} exception caught", ex);
											Log.WriteErrorLog(" " + strErrMsg+" RFS.108");
											if (objFileStreameml != null)
											{
												objFileStreameml.Close();
												System.IO.File.Delete(TempFilePath);
											}
										}
										// message already starts with this line, so it is not
										// added again.
										continue;
									}
								}
								// Other lines are added to the piece being collected.
								message += strLine;
								message += "\r\n";
							}
							// For a single-message file, the first scan already parsed all the
							// text and left it in message. Example: with no preset count, after
							// message 1 the scan reads no line, n is 0 and the count is 1, so
							// message is emptied and the branch below ends the loop instead of
							// parsing the same text again.
							if (strLine == null && iCurrentMsgCount == 1 && n == 0)
							{
								message = string.Empty;
							}
							// At end of file the last piece is parsed once, and message is cleared
							// so the following pass finds nothing and ends the loop.
							if (strLine == null && message.Length > 0 && !blReParse)
							{
								TempFilePath = System.IO.Path.GetTempPath();
								TempFilePath = TempFilePath + "fl" + iCurrentMsgCount.ToString();
								System.IO.File.WriteAllBytes(TempFilePath, Encoding.UTF8.GetBytes(message));
								// Cleared so that the pass after this one reaches the end branch
								// below.
								message = string.Empty;
								objFileStreameml = new System.IO.FileStream(TempFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
								mbox_reader = new Aspose.Email.Storage.Mbox.MboxrdStorageReader(objFileStreameml, new Aspose.Email.Storage.Mbox.MboxLoadOptions());
								// Read the first eml message from the file
								msg_n = mbox_reader.ReadNextMessage();
								if (msg_n != null)
								{
									blReParse = true;
								}
								else
								{
									msg_n = Aspose.Email.MailMessage.Load(TempFilePath);
									if (msg_n != null)
										blReParse = true;
								}
							}
							else if (strLine == null && message.Length == 0)
							{
								// Nothing is left: msg_n becomes null, which ends the loop, and
								// the StreamReader is closed.
								msg_n = null;
								reader.Close();
								reader = null;
							}
						}
						else
						{
							// In reader mode the next message comes from the mbox reader, and null
							// at the end of the file ends the loop.
							try
							{
								// On an exception the read is tried once more. A second failure
								// ends the loop, so the reader and stream are still closed below.
								msg_n = mbox_reader.ReadNextMessage();
							}
							catch
							{
								try
								{
									msg_n = mbox_reader.ReadNextMessage();
								}
								catch (Exception ex)
								{
									string strErrMsg = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + strErrMsg+" RFS.115");
									msg_n = null;
								}
							}
						}
					}
					else
					{
						// A message loaded whole is written once, so msg_n is cleared.
						msg_n = null;
					}
					// Refreshes are queued after every message, converted or not.
					BeginInvokeOnMainThread(delegate {
						UpdateExportStatus();
					});
					// The count string holds the running mail total.
					Tab4ItemCountStatusUpdateStr = iTotMailConverted.ToString();
					BeginInvokeOnMainThread(delegate {
						Tab4ItemStatusUpdate();
					});
				}
				try
				{
					// Final release of whichever reader and stream are still open after the loop,
					// stop or skip, with a pending fallback message's temp stream and file.
					if(mbox_reader != null)
					{
						// The mbox reader and its file stream are released together.
						mbox_reader.Dispose();  
						fs.Close();
					}
					if (objFileStreameml != null)
					{
						objFileStreameml.Close();
						System.IO.File.Delete(TempFilePath);
					}
				}catch (Exception ex)
				{
					string strErrMsg = string.Format("{0} exception caught", ex);
					Log.WriteErrorLog(" " + strErrMsg+" RFS.109");
				}
				try
				{
					// The StreamReader is still open here when a stop or skip left the split scan
					// unfinished.
					if (reader != null)
					{
						reader.Close();
						reader = null;
					}
				}
				catch (Exception ex )
				{
					string strErrMsg = string.Format("{0} exception caught", ex);
					Log.WriteErrorLog(" " + strErrMsg+" RFS.110");
				}
			}
			catch(Exception ex)
			{
				string strErrMsg = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + strErrMsg+" RFS.111");
			}
		}
	}
}
