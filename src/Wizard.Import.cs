/*
 * Fills the wizard's preview grid from one of three inputs, picked by the ending of inputPath or
 * by selectedImageIndex: a calendar file, a contacts file, or an archive read entry by entry with
 * SharpCompress. Calendar and contact text is cut into items between a start marker and an end
 * marker, and each item is written to a temporary file and parsed with Aspose.Email before it
 * becomes a row. Archive entries are extracted into a freshly recreated temp folder and sorted
 * into task entries, attachments of a task, and plain mail. All rows share one running itemCount,
 * and each row adds its source file to fileNames and its number to folderIds in the same order.
 * CompleteImport and AddTaskRow(null, -1) end every run, whether it finishes or throws.
 */
using System; using System.Collections.Generic; using System.Collections; using System.Collections.ObjectModel; using System.ComponentModel; using System.Diagnostics; using System.Drawing; using System.IO; using System.Linq; using System.Resources; using System.Runtime.CompilerServices; using System.Threading; using System.Threading.Tasks; using System.Windows.Forms; using Aspose.Email.Mail; using Aspose.Email.Outlook; 
namespace QuadeRio
{
	public partial class Wizard : System.Windows.Forms.Form
	{
		/// <summary>
		/// Reports whether path, once made absolute, lies under folder, comparing without regard to
		/// case.
		/// </summary>
		private static bool IsInsideFolder(string folder, string path)
		{
			// Trailing separators are trimmed and exactly one is added back, so that a folder such
			// as "C:\tmp\x" does not match a sibling such as "C:\tmp\xy\file". Without the
			// separator, a plain prefix test would accept it.
			var root = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			// GetFullPath resolves any ".." segments first, so a path like "C:\tmp\x\..\y" is
			// compared as "C:\tmp\y" and fails the test.
			return System.IO.Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Chooses one import branch, adds grid rows as items are parsed, and keeps fileNames and
		/// folderIds parallel to those rows. Almost every step sits in its own empty catch, so one
		/// bad item is skipped and the next is still read.
		/// </summary>
		private void ImportInput()
		{
			try
			{
				// These resets let the method be run again without rows or a task flag carried
				// over from the previous import.
				this.mapiTasks.Clear();
				folderHasTasks = false;
				this.iTotalCalendars = 0;
				// One counter numbers the rows of whichever branch runs. It is raised before a row
				// is added, so the first row gets serial 1.
				var itemCount = 0;
				var currentFile = string.Empty;
				// Makes UpdateGridRow(0, 0, 0) run only once, right after the first row of the
				// import is added, whichever branch adds it.
				var firstRowShown = false;
				// AddTaskRow is called with 0 before any work here and with -1 on both exit paths
				// at the end, so the two calls always come in that order.
				this.AddTaskRow(null, 0);
				// The calendar branch is taken when the lower-cased input path ends with this
				// entry, or when selectedImageIndex is 2, even if the path ends with something
				// else.
				if (this.inputPath.ToLower().EndsWith(GridPainting.StringTable.Get(410)) || this.selectedImageIndex == 2)
				{
					// The combined calendar text is read from a fixed name in the system temp
					// folder.
					var calendarFile = System.IO.Path.GetTempPath();
					calendarFile += GridPainting.StringTable.Get(19194) + GridPainting.StringTable.Get(19225);
                    // Any old copy is deleted before CreateCalendarIcsFile(-1) runs. If no file
                    // exists after that call, ReadAllBytes throws and the catch below skips the
                    // whole branch without adding rows.
                    if (File.Exists(calendarFile)) File.Delete(calendarFile);
					this.CreateCalendarIcsFile(-1);
				    try
					{
						currentFile = calendarFile;
						// The ending is checked again on the temp file name itself. If it does not
						// match, nothing is read and the branch adds no rows.
						if (currentFile.ToLower().EndsWith(GridPainting.StringTable.Get(26468)))
						{
							var fileBytes = System.IO.File.ReadAllBytes(currentFile);
							var remainingText = System.Text.Encoding.UTF8.GetString(fileBytes);
							var keepReading = true;
							// keepReading is never cleared, so the loop ends only through a break
							// when a start or end marker can no longer be found.
							while (keepReading)
							{
								try
								{
									// The search always starts at 0, because the text consumed so
									// far has already been removed from remainingText.
									var startIndex = remainingText.IndexOf(GridPainting.StringTable.Get(19399), 0);
									if (startIndex == -1)
									{
										break;
									}

									// The end marker is looked for only at or after the start
									// marker, so an end marker that comes earlier is not paired
									// with it.
									var endIndex = remainingText.IndexOf(GridPainting.StringTable.Get(20131), startIndex);
									if (endIndex == -1)
									{
										break;
									}

									// The item runs from its start marker up to, but not
									// including, its end marker. Example: start 10 and end 50 give
									// a 40-character item.
									var itemText = remainingText.Substring(startIndex, endIndex - startIndex);
									// Everything before the end marker is dropped. With end 50,
									// the text now begins at the old index 50, so the next search
									// finds the following item's start marker.
									remainingText = remainingText.Remove(0, endIndex);
									// Every item is written to the same fixed temp name, each one
									// overwriting the last, so an item must be loaded before the
									// next one replaces it.
									var itemFile = System.IO.Path.GetTempPath();
									itemFile = itemFile + GridPainting.StringTable.Get(11655) + GridPainting.StringTable.Get(19225);
                                    if (File.Exists(itemFile)) File.Delete(itemFile);
									File.WriteAllBytes(itemFile, System.Text.Encoding.UTF8.GetBytes(itemText));
									if (System.IO.File.Exists(itemFile))
									{
										// If Load throws, the catch below drops only this item.
										// The text was already trimmed, so the loop moves on to
										// the next item.
										var appointment = Aspose.Email.Mail.Appointment.Load(itemFile);
										if (appointment != null)
										{
											itemCount++;
											var calendarObject = new CalendarClass();
											// The appointment's description is what fills the
											// SenderName column.
											calendarObject.SenderName = appointment.Description;
											calendarObject.Serial = itemCount.ToString();
											calendarObject.Subject = appointment.Summary;
											calendarObject.StartingDate = appointment.StartDate.ToString();
											calendarObject.EndingDate = appointment.EndDate.ToString();
											AddCalendarRow(calendarObject, itemCount);
											// Calendar rows record the combined temp file, not the
											// per-item file, so every calendar row points at the
											// same path.
											this.fileNames.Add(currentFile);
											this.folderIds.Add(itemCount);
											if (!firstRowShown)
											{
												UpdateGridRow(0, 0, 0);
												firstRowShown = true;
											}
										}
									}
								}
								catch
								{
								}
							}
						}
					}
					catch
					{
					}
				}
				else if (this.inputPath.ToLower().EndsWith(GridPainting.StringTable.Get(362)) || this.inputPath.ToLower().EndsWith(GridPainting.StringTable.Get(26475)) || this.inputPath.ToLower().EndsWith(GridPainting.StringTable.Get(26494)) || this.selectedImageIndex == 3)
				{
					// Works like the calendar branch: the combined contacts text is read from a
					// fixed temp name, which is deleted before CreateVcfFile runs, and the ending
					// is checked again on that name.
					var contactsFile = System.IO.Path.GetTempPath();
					contactsFile += GridPainting.StringTable.Get(10290) + GridPainting.StringTable.Get(10305);
                    if (File.Exists(contactsFile)) File.Delete(contactsFile);
					this.CreateVcfFile();
					try
					{
						currentFile = contactsFile;
						if (currentFile.ToLower().EndsWith(GridPainting.StringTable.Get(26513)))
						{
							var contactBytes = System.IO.File.ReadAllBytes(currentFile);
							var remainingText = System.Text.Encoding.UTF8.GetString(contactBytes);
							var keepReading = true;
							while (keepReading)
							{
								// The same cutting as the calendar loop: find the start marker
								// from 0, find the end marker after it, take the text between
								// them, then drop everything before the end marker.
								var startIndex = remainingText.IndexOf(GridPainting.StringTable.Get(10865), 0);
								if (startIndex == -1)
								{
									break;
								}

								var endIndex = remainingText.IndexOf(GridPainting.StringTable.Get(11384), startIndex);
								if (endIndex == -1)
								{
									break;
								}

								var itemText = remainingText.Substring(startIndex, endIndex - startIndex);
								// Unlike the calendar loop, this loop has no catch of its own, so
								// an exception here falls to the branch's outer catch and stops
								// reading any further cards.
								remainingText = remainingText.Remove(0, endIndex);
								var itemFile = System.IO.Path.GetTempPath();
								itemFile = itemFile + GridPainting.StringTable.Get(11655) + GridPainting.StringTable.Get(10305);
                                if (File.Exists(itemFile)) File.Delete(itemFile);
								File.WriteAllBytes(itemFile, System.Text.Encoding.UTF8.GetBytes(itemText));
								if (System.IO.File.Exists(itemFile))
								{
									var contact_object = new ContactsClass();
									// The counter is raised before the card is parsed, so a card
									// that fails to parse still uses up a serial number. Example:
									// if card 2 of 3 fails, the rows are numbered 1 and 3.
									itemCount++;
									Aspose.Email.Outlook.MapiContact contact;
									try
									{
										contact = Aspose.Email.Outlook.MapiContact.FromVCard(itemFile, System.Text.Encoding.UTF8);
									}
									catch
									{
										// A card that does not parse is skipped, and the next one is
										// still read.
										continue;
									}
									// Every field is read in its own try, so a missing part of the
									// card leaves that field empty instead of dropping the
									// contact.
									var fullName = string.Empty;
									var company = string.Empty;
									try
									{
										fullName = contact.NameInfo.DisplayName;
									}
									catch
									{
									}

									try
									{
										company = contact.ProfessionalInfo.CompanyName;
									}
									catch
									{
									}
									// Up to three addresses are read. Convert.ToString can give
									// null, and those nulls are turned into empty strings below,
									// before the joining cases are tested.
									var emails = string.Empty;
									var email1Address = string.Empty;
									var email2Address = string.Empty;
									var email3Address = string.Empty;
									try
									{
										email1Address = System.Convert.ToString(contact.ElectronicAddresses.Email1.EmailAddress);
									}
									catch
									{
									}

									try
									{
										email2Address = System.Convert.ToString(contact.ElectronicAddresses.Email2.EmailAddress);
									}
									catch
									{
									}

									try
									{
										email3Address = System.Convert.ToString(contact.ElectronicAddresses.Email3.EmailAddress);
									}
									catch
									{
									}

									if (email1Address == null)
									{
										email1Address = string.Empty;
									}

									if (email2Address == null)
									{
										email2Address = string.Empty;
									}

									if (email3Address == null)
									{
										email3Address = string.Empty;
									}

									// The non-empty addresses are joined in order 1, 2, 3. Entry
									// 11670 goes after the first and entry 11679 before the third.
									// Example: only Email1 and Email3 set gives Email1 + entry
									// 11670 + Email3.
									if (email1Address != string.Empty && email2Address != string.Empty && email3Address != string.Empty)
									{
										var emailParts = new string[] { System.Convert.ToString(contact.ElectronicAddresses.Email1.EmailAddress), GridPainting.StringTable.Get(11670), System.Convert.ToString(contact.ElectronicAddresses.Email2.EmailAddress), GridPainting.StringTable.Get(11679), System.Convert.ToString(contact.ElectronicAddresses.Email3.EmailAddress) };
										emails = string.Concat(emailParts);
									}
									else
									{
										// Each of the seven remaining combinations of empty and
										// non-empty addresses has its own case. When all three are
										// empty, emails stays empty and gets the placeholder
										// further down.
										if (email1Address != string.Empty && email2Address != string.Empty && email3Address == string.Empty)
										{
											emails = System.Convert.ToString(contact.ElectronicAddresses.Email1.EmailAddress) + GridPainting.StringTable.Get(11670) + System.Convert.ToString(contact.ElectronicAddresses.Email2.EmailAddress);
										}
										else if (email1Address != string.Empty && email2Address == string.Empty && email3Address != string.Empty)
										{
											emails = System.Convert.ToString(contact.ElectronicAddresses.Email1.EmailAddress) + GridPainting.StringTable.Get(11670) + System.Convert.ToString(contact.ElectronicAddresses.Email3.EmailAddress);
										}
										else if (email1Address == string.Empty && email2Address != string.Empty && email3Address != string.Empty)
										{
											emails = System.Convert.ToString(contact.ElectronicAddresses.Email2.EmailAddress) + GridPainting.StringTable.Get(11670) + System.Convert.ToString(contact.ElectronicAddresses.Email3.EmailAddress);
										}
										else if (email1Address != string.Empty && email2Address == string.Empty && email3Address == string.Empty)
										{
											emails = System.Convert.ToString(contact.ElectronicAddresses.Email1.EmailAddress);
										}
										else if (email1Address == string.Empty && email2Address != string.Empty && email3Address == string.Empty)
										{
											emails = System.Convert.ToString(contact.ElectronicAddresses.Email2.EmailAddress);
										}
										else if (email1Address == string.Empty && email2Address == string.Empty && email3Address != string.Empty)
										{
											emails = System.Convert.ToString(contact.ElectronicAddresses.Email3.EmailAddress);
										}
										else if (email1Address == string.Empty && email2Address == string.Empty && email3Address == string.Empty)
										{
											emails = string.Empty;
										}
									}

									var jobTitle = string.Empty;
									var webPage = string.Empty;
									var businessAddress = string.Empty;
									var businessPhone1 = string.Empty;
									var businessPhone2 = string.Empty;
									try
									{
										jobTitle = contact.ProfessionalInfo.Title;
									}
									catch
									{
									}

									try
									{
										webPage = contact.PersonalInfo.BusinessHomePage;
									}
									catch
									{
									}

									try
									{
										businessAddress = contact.PhysicalAddresses.WorkAddress.Address;
									}
									catch
									{
									}

									try
									{
										businessPhone1 = System.Convert.ToString(contact.Telephones.BusinessTelephoneNumber);
									}
									catch
									{
									}

									try
									{
										businessPhone2 = System.Convert.ToString(contact.Telephones.Business2TelephoneNumber);
									}
									catch
									{
									}

									// The two business numbers are joined with entry 11688 when
									// both are set, or else the one that is set is used. When both
									// are empty the result stays empty.
									var businessPhones = string.Empty;
									if (businessPhone1 == null)
									{
										businessPhone1 = string.Empty;
									}

									if (businessPhone2 == null)
									{
										businessPhone2 = string.Empty;
									}

									if (!(businessPhone1 == string.Empty || businessPhone2 == string.Empty))
									{
										businessPhones = System.Convert.ToString(contact.Telephones.BusinessTelephoneNumber) + GridPainting.StringTable.Get(11688) + contact.Telephones.Business2TelephoneNumber;
									}
									else if (businessPhone1 == string.Empty && businessPhone2 != string.Empty)
									{
										businessPhones = System.Convert.ToString(contact.Telephones.Business2TelephoneNumber);
									}

									// This is a separate if rather than an else-if. It is reached
									// only when the second number is empty, so it cannot overwrite
									// the joined value.
									if (businessPhone1 != string.Empty && businessPhone2 == string.Empty)
									{
										businessPhones = System.Convert.ToString(contact.Telephones.BusinessTelephoneNumber);
									}

									var homePhone1 = string.Empty;
									var homePhone2 = string.Empty;
									try
									{
										homePhone1 = contact.Telephones.HomeTelephoneNumber;
									}
									catch
									{
									}

									try
									{
										homePhone2 = contact.Telephones.Home2TelephoneNumber;
									}
									catch
									{
									}

									if (homePhone1 == null)
									{
										homePhone1 = string.Empty;
									}

									if (homePhone2 == null)
									{
										homePhone2 = string.Empty;
									}

									var homePhones = string.Empty;
									// Home numbers follow the same rule as business numbers. The
									// negated tests mean "first set, second empty" and "first
									// empty, second set".
									if (!(homePhone1 == string.Empty || homePhone2 == string.Empty))
									{
										homePhones = System.Convert.ToString(contact.Telephones.HomeTelephoneNumber) + GridPainting.StringTable.Get(11688) + System.Convert.ToString(contact.Telephones.Home2TelephoneNumber);
									}
									else
									{
										if (!(homePhone1 == string.Empty || homePhone2 != string.Empty))
										{
											homePhones = System.Convert.ToString(contact.Telephones.HomeTelephoneNumber);
										}
										else if (!(homePhone1 != string.Empty || homePhone2 == string.Empty))
										{
											homePhones = System.Convert.ToString(contact.Telephones.Home2TelephoneNumber);
										}
									}

									var businessFax = string.Empty;
									var mobilePhone = string.Empty;
									var homeAddress = string.Empty;
									try
									{
										businessFax = contact.ElectronicAddresses.BusinessFax.FaxNumber;
                                    }
									catch
									{
									}

									try
									{
										mobilePhone = contact.Telephones.MobileTelephoneNumber;
									}
									catch
									{
									}

									try
									{
										homeAddress = contact.PhysicalAddresses.HomeAddress.Address;
									}
									catch
									{
									}

									// Any field that is null or whitespace is replaced with
									// string-table entry -1, so no grid cell is left blank.
									if (fullName == null || string.IsNullOrWhiteSpace(fullName))
									{
										fullName = GridPainting.StringTable.Get(-1);
									}

									if (company == null || string.IsNullOrWhiteSpace(company))
									{
										company = GridPainting.StringTable.Get(-1);
									}

									if (emails == null || string.IsNullOrWhiteSpace(emails))
									{
										emails = GridPainting.StringTable.Get(-1);
									}

									if (jobTitle == null || string.IsNullOrWhiteSpace(jobTitle))
									{
										jobTitle = GridPainting.StringTable.Get(-1);
									}

									if (emails == null || string.IsNullOrWhiteSpace(emails))
									{
										emails = GridPainting.StringTable.Get(-1);
									}

									if (webPage == null || string.IsNullOrWhiteSpace(webPage))
									{
										webPage = GridPainting.StringTable.Get(-1);
									}

									if (businessAddress == null || string.IsNullOrWhiteSpace(businessAddress))
									{
										businessAddress = GridPainting.StringTable.Get(-1);
									}

									if (businessPhones == null || string.IsNullOrWhiteSpace(businessPhones))
									{
										businessPhones = GridPainting.StringTable.Get(-1);
									}

									if (webPage == null || string.IsNullOrWhiteSpace(webPage))
									{
										webPage = GridPainting.StringTable.Get(-1);
									}

									if (homePhones == null || string.IsNullOrWhiteSpace(homePhones))
									{
										homePhones = GridPainting.StringTable.Get(-1);
									}

									if (businessFax == null || string.IsNullOrWhiteSpace(businessFax))
									{
										businessFax = GridPainting.StringTable.Get(-1);
									}

									if (businessFax == null || string.IsNullOrWhiteSpace(businessFax))
									{
										businessFax = GridPainting.StringTable.Get(-1);
									}

									if (mobilePhone == null || string.IsNullOrWhiteSpace(mobilePhone))
									{
										mobilePhone = GridPainting.StringTable.Get(-1);
									}

									if (homeAddress == null || string.IsNullOrWhiteSpace(homeAddress))
									{
										homeAddress = GridPainting.StringTable.Get(-1);
									}

									contact_object.SNo = itemCount.ToString();
									// Only the name and the company are trimmed. The other fields
									// are stored exactly as they were read.
									contact_object.FullName = fullName.Trim();
									contact_object.Company = company.Trim();
									contact_object.Email = emails;
									
									contact_object.JobTitle = jobTitle;
									contact_object.WebPageAddress = webPage;
									contact_object.BusinessAddress = businessAddress;
									
									contact_object.BusinessPhoneNo = businessPhones;
									contact_object.HomePhoneNo = homePhones;
									contact_object.BusinessFaxNo = businessFax;
									
									contact_object.BusinessFaxNo = businessFax;
									contact_object.MobilePhoneNo = mobilePhone;
									contact_object.HomeAddress = homeAddress;
									// As with calendar rows, the combined contacts file is
									// recorded for every contact row.
									AddContactRow(contact_object, itemCount);
									this.fileNames.Add(currentFile);
									this.folderIds.Add(itemCount);
									if (!firstRowShown)
									{
										UpdateGridRow(0, 0, 0);
										firstRowShown = true;
									}
								}
							}
						}
					}
					catch
					{
					}
				}
				else
				{
					try
					{
						// Everything from the archive is extracted into one subfolder of the
						// system temp folder.
						var tempFolder = System.IO.Path.GetTempPath();
						tempFolder += GridPainting.StringTable.Get(10018);
						try
						{
							// An existing folder is deleted with all its contents and created
							// again, so files from an earlier import cannot be mistaken for this
							// one's. A failure here is ignored.
							if (!Directory.Exists(tempFolder))
							{
								var di = System.IO.Directory.CreateDirectory(tempFolder);
							}
							else
							{
								System.IO.Directory.Delete(tempFolder, true);
								var di = System.IO.Directory.CreateDirectory(tempFolder);
							}
						}
						catch
						{
						}

						// The archive is read forward only. Each entry's data can be written out
						// only while the reader is on that entry.
						using (var stream = System.IO.File.OpenRead(this.archivePath))
						{
							// With LeaveStreamOpen the reader leaves the archive stream alone, and
							// the using block is what closes it.
							var reader = SharpCompress.Readers.ReaderFactory.Open(stream, new SharpCompress.Readers.ReaderOptions { LeaveStreamOpen = true });
							// These values carry state from one entry to the next: a header path
							// waiting for the next entry, the folder and file name of the last
							// task, and the sender and subject used to build a message from later
							// attachments.
							var hasHeaderPath = false;
							var headerPath = string.Empty;
							var currentIndex = 0;
							var messageSubject = string.Empty;
							var messageSender = string.Empty;
							var messageFolder = string.Empty;
							var collectAttachments = false;
							var taskItemCount = 0;
							var taskFileName = string.Empty;
							var headerFolder = string.Empty;
							var headerResult = -1;
							while (reader.MoveToNextEntry())
							{
								try
								{
									// Every entry is counted, directories included. The count
									// drives the progress text and gives each extracted entry its
									// own file name.
									currentIndex = currentIndex + 1;
									this.SetProgressText(currentIndex);
									// Cancellation is checked once per entry, so an entry being
									// processed is finished before the loop stops.
									if (this.CancelRequested)
									{
										break;
									}

									try
									{
										// An entry with this ending is not shown in the grid. Its
										// text is kept as the path to use in place of the next
										// entry's own key.
										if (reader.Entry.Key.ToLower().EndsWith(GridPainting.StringTable.Get(10047)))
										{
											var headerFile = tempFolder + GridPainting.StringTable.Get(10066) + GridPainting.StringTable.Get(10091);
                                            if (File.Exists(headerFile)) File.Delete(headerFile);
											SharpCompress.Readers.IReaderExtensions.WriteEntryToFile(reader, headerFile, new SharpCompress.Common.ExtractionOptions { Overwrite = true });
											if (System.IO.File.Exists(headerFile))
											{
												hasHeaderPath = true;
												var headerBytes = System.IO.File.ReadAllBytes(headerFile);
												headerPath = System.Text.Encoding.UTF8.GetString(headerBytes);
												// One marker sequence is removed from the header
												// text before it is used as a path.
												headerPath = headerPath.Replace(GridPainting.StringTable.Get(10100), "");
											}

											continue;
										}
									}
									catch
									{
									}

									try
									{
										// Entry keys are split on '/'. Example: "a/b/c.x" gives
										// entryFolder "a/b", while entryPath keeps "a/b/c.x".
										var entryFolder = reader.Entry.Key;
										// The header path is used once and then cleared, so it
										// replaces the key of only the entry that comes right
										// after the header.
										if (hasHeaderPath)
										{
											hasHeaderPath = false;
											entryFolder = headerPath;
										}

										var entryFile = string.Empty;
										var entryPath = entryFolder;
										var slashIndex = entryFolder.LastIndexOf('/');
										if (slashIndex != -1)
										{
											entryFolder = entryFolder.Substring(0, slashIndex);
										}

										try
										{
											// The file name contains currentIndex, so two entries
											// never overwrite each other's extracted file. If
											// extraction fails, the file is missing and the copies
											// below fail inside their own catches.
											entryFile = tempFolder + GridPainting.StringTable.Get(10103) + currentIndex.ToString() + GridPainting.StringTable.Get(10134);
                                            if (File.Exists(entryFile)) File.Delete(entryFile);
											SharpCompress.Readers.IReaderExtensions.WriteEntryToFile(reader, entryFile, new SharpCompress.Common.ExtractionOptions { Overwrite = true });
										}
										catch
										{
										}

										// First pass over task entries: the entry's file name
										// without this ending is kept in taskFileName, and the
										// folder is read from the file's header.
										if (entryPath.ToLower().EndsWith(GridPainting.StringTable.Get(10143)))
										{
											try
											{
												var fileName = string.Empty;
												slashIndex = entryPath.LastIndexOf('/');
												if (slashIndex != -1)
												{
													fileName = entryPath.Substring(slashIndex + 1, entryPath.Length - slashIndex - 1);
													taskFileName = fileName;
													taskFileName = taskFileName.Replace(GridPainting.StringTable.Get(10143), "");
												}

												// The task copy is named after itemCount, the number
												// of rows added so far, not after the entry index.
												var taskFile = tempFolder + GridPainting.StringTable.Get(10154) + itemCount.ToString() + GridPainting.StringTable.Get(10134);
												try
												{
                                                	if (File.Exists(taskFile)) File.Delete(taskFile);
													System.IO.File.Copy(entryFile, taskFile, true);
													headerResult = ReadFileHeader(taskFile, ref headerFolder);
													// ReadFileHeader returning 8 marks a usable folder.
													// A leading '/' is removed and the last segment
													// dropped. Example: "/Inbox/Sub/item" becomes
													// "Inbox/Sub".
													if (headerResult == 8)
													{
														if (headerFolder[0] == '/')
														{
															headerFolder = headerFolder.Remove(0, 1);
														}

														var lastSlash = headerFolder.LastIndexOf('/');
														if (lastSlash != -1)
														{
															headerFolder = headerFolder.Substring(0, lastSlash);
														}
													}
												}
												catch
												{
												}
											}
											catch
											{
											}
										}
										else
										{
											// For any other entry, a name that matches the last
											// task's file name moves the entry into the folder
											// read from that task's header.
											var entryName = string.Empty;
											try
											{
												slashIndex = entryPath.LastIndexOf('/');
												if (slashIndex != -1)
												{
													entryName = entryPath.Substring(slashIndex + 1, entryPath.Length - slashIndex - 1);
												}
											}
											catch
											{
											}

											// Both taskFileName and headerFolder are cleared after
											// one match, so only one later entry can be moved per
											// task header.
											if (entryName == taskFileName && headerFolder.Length > 0)
											{
												taskFileName = string.Empty;
												entryPath = headerFolder + GridPainting.StringTable.Get(10169) + entryName;
												entryFolder = headerFolder;
												headerFolder = string.Empty;
											}
										}

										// Entries count as in scope when their folder equals
										// inputPath, ignoring case, or begins with inputPath plus
										// this entry, which covers subfolders.
										var mailFolderPath = inputPath + GridPainting.StringTable.Get(10189);
										// The && binds tighter than the ||, so the directory check
										// applies only to the exact-folder match. A directory
										// entry under a subfolder still passes.
										if (!reader.Entry.IsDirectory && string.Compare(entryFolder, inputPath, true) == 0 || entryFolder.IndexOf(mailFolderPath, 0) == 0)
										{
											if (entryPath.ToLower().EndsWith(GridPainting.StringTable.Get(10143)))
											{
												// Any file left under this message name is deleted
												// first, and the variable is then reused for the
												// task copy, which has a different ending.
												var taskMessageFile = tempFolder + GridPainting.StringTable.Get(10154) + itemCount.ToString() + GridPainting.StringTable.Get(10091);
                                                if (File.Exists(taskMessageFile)) File.Delete(taskMessageFile);
												taskMessageFile = tempFolder + GridPainting.StringTable.Get(10154) + itemCount.ToString() + GridPainting.StringTable.Get(10134);
												try
												{
													if (File.Exists(taskMessageFile)) File.Delete(taskMessageFile);
													System.IO.File.Copy(entryFile, taskMessageFile, true);
												}
												catch
												{
												}

												// ImportTasks reports its outcome as a number and
												// fills subject, folder and sender through the ref
												// parameters. Only 8 and 15 are acted on here.
												var taskResult = ImportTasks(taskMessageFile, ref messageSubject, ref messageFolder, ref messageSender);
												// Result 8 turns on attachment collection. Every
												// non-task entry after this is treated as an
												// attachment of the message numbered taskItemCount.
												if (taskResult == 8)
												{
													if (messageFolder.Length > 0)
													{
														if (messageFolder[0] == '/')
														{
															messageFolder = messageFolder.Remove(0, 1);
														}
													}

													collectAttachments = true;
													taskItemCount = itemCount;
												}
												else if (taskResult == 15)
												{
													// Result 15 marks the folder as holding tasks, so the
													// preview shows the rows' tasks.
													this.folderHasTasks = true;
													if (this.mapiTasks.Count > 0)
													{
														// The task is the one ImportTasks has just added, the
														// last in the list.
														var rawTask = this.mapiTasks[this.mapiTasks.Count - 1];
														itemCount++;
														var calendarObject = new CalendarClass();
														calendarObject.SenderName = rawTask.Subject;
														calendarObject.Serial = itemCount.ToString();
														calendarObject.Subject = rawTask.Subject;
														calendarObject.StartingDate = rawTask.StartDate.ToString();
														calendarObject.EndingDate = rawTask.DueDate.ToString();
														AddCalendarRow(calendarObject, itemCount);
														this.fileNames.Add(taskMessageFile);
														this.folderIds.Add(itemCount);
														if (!firstRowShown)
														{
															UpdateGridRow(0, 0, 0);
															firstRowShown = true;
														}
													}
												}
											}
											else if (entryPath.Length > 0 && collectAttachments != false)
											{
												// collectAttachments is never set back to false, so
												// once any task returns 8, every later non-task
												// entry in scope comes here and none reaches the
												// plain-mail branch.
												var nameIndex = entryPath.LastIndexOf('/');
												if (nameIndex != -1)
												{
													// GetFileName keeps only the last name part, and
													// entries whose names still resolve outside the temp
													// folder are skipped without being copied.
													var fileName = System.IO.Path.GetFileName(entryPath.Substring(nameIndex + 1, entryPath.Length - nameIndex - 1));
													var attachmentFile = tempFolder + GridPainting.StringTable.Get(124) + fileName;
													if (!IsInsideFolder(tempFolder, attachmentFile))
													{
														continue;
													}

													try
													{
                                                    	if (File.Exists(attachmentFile)) File.Delete(attachmentFile);
														System.IO.File.Copy(entryFile, attachmentFile, true);
													}
													catch
													{
													}

													if (System.IO.File.Exists(attachmentFile))
													{
														messageFolder = string.Empty;
														// The message file is named after taskItemCount, the
														// row count when the task returned 8. This ties
														// every later attachment to the same file.
														var messageFile = tempFolder + GridPainting.StringTable.Get(10154) + taskItemCount.ToString() + GridPainting.StringTable.Get(10091);
														// Only the first attachment creates the message file
														// and its grid row. Later attachments of the same
														// task are appended to that file and add no row.
														if (System.IO.File.Exists(messageFile))
														{
															var mm = Aspose.Email.Mail.MailMessage.Load(messageFile);
															var att = new Aspose.Email.Mail.Attachment(attachmentFile);
															mm.Attachments.Add(att);
															mm.Save(messageFile);
														}
														else
														{
															// The new message gets its sender and subject from
															// the last ImportTasks call, and the sender is used
															// for both From and To.
															var newMessage = new MailMessage();
															newMessage.From = messageSender;
															newMessage.To = messageSender;
															newMessage.Subject = messageSubject;
															
															var att = new Aspose.Email.Mail.Attachment(attachmentFile);
															newMessage.AddAttachment(att);
															newMessage.Save(messageFile);
															if (System.IO.File.Exists(messageFile))
															{
																var mailMessage = Aspose.Email.Mail.MailMessage.Load(messageFile);
																// The message is loaded back from disk and
																// converted, so the attachment mark and the subject
																// come from the saved file.
																var attachmentMark = GridPainting.StringTable.Get(22388);
																var message = Aspose.Email.Outlook.MapiMessage.FromMailMessage(mailMessage, Aspose.Email.Outlook.MapiConversionOptions.UnicodeFormat);
																if (message.Attachments.Count >= 1)
																{
																	attachmentMark = GridPainting.StringTable.Get(19253);
																}

																// The counter is raised only when the message file
																// is first created, which gives a task's attachments
																// exactly one row between them.
																itemCount++;
																var subject = message.Subject;
																if (subject == string.Empty)
																{
																	subject = GridPainting.StringTable.Get(-1);
																}
																
																var inBoxClass = new InBoxClass() {
																	Att = attachmentMark,
																	Serial = itemCount.ToString(),
																	Subject = subject
																};
																AddInboxRow(inBoxClass, itemCount);
																this.fileNames.Add(messageFile);
																this.folderIds.Add(itemCount);
																if (!firstRowShown)
																{
																	UpdateGridRow(0, 0, 0);
																	firstRowShown = true;
																}
															}
														}
													}
												}
											}
											else if (!entryPath.ToLower().EndsWith(GridPainting.StringTable.Get(10143)) && !collectAttachments)
											{
												// The mail copy is named after the count before it
												// is raised. Example: the first mail with itemCount
												// 0 is copied to a name containing 0 and then shown
												// as row 1.
												var mailFile = tempFolder + GridPainting.StringTable.Get(10154) + itemCount.ToString() + GridPainting.StringTable.Get(10091);
												try
												{
                                                	if (File.Exists(mailFile)) File.Delete(mailFile);
													System.IO.File.Copy(entryFile, mailFile, true);
												}
												catch
												{
												}

												if (System.IO.File.Exists(mailFile))
												{
													// If Load throws, the entry's catch skips it with no
													// row added and the counter unchanged.
													var mailMessage = Aspose.Email.Mail.MailMessage.Load(mailFile);
													var attachmentMark = GridPainting.StringTable.Get(22388);
													var message = Aspose.Email.Outlook.MapiMessage.FromMailMessage(mailMessage, Aspose.Email.Outlook.MapiConversionOptions.UnicodeFormat);
													if (message.Attachments.Count >= 1)
													{
														attachmentMark = GridPainting.StringTable.Get(19253);
													}

													itemCount++;
													var subject = message.Subject;
													if (subject == string.Empty)
													{
														subject = GridPainting.StringTable.Get(-1);
													}
													
													var inBoxClass = new InBoxClass() {
														Att = attachmentMark,
														Serial = itemCount.ToString(),
														Subject = subject
													};
													AddInboxRow(inBoxClass, itemCount);
													this.fileNames.Add(mailFile);
													this.folderIds.Add(itemCount);
													if (!firstRowShown)
													{
														UpdateGridRow(0, 0, 0);
														firstRowShown = true;
													}
												}
											}

											// Every in-scope entry ends here, so the code that
											// follows inside the loop runs only for out-of-scope
											// entries.
											continue;
										}

										continue;
									}
									catch
									{
										// An exception while handling one entry skips only that
										// entry. The reader still moves to the next.
										continue;
									}
								}
								catch
								{
									continue;
								}
							}
						}
					}
					catch
					{
					}
				}

				// On the normal path, CompleteImport and AddTaskRow(null, -1) run after whichever
				// branch ran, including when the import was cancelled or stopped early.
				this.CompleteImport();
				this.AddTaskRow(null, -1);
			}
			catch
			{
				this.CompleteImport();
				this.AddTaskRow(null, -1);
			}
		}
	}
}
