/*
 * Reads the archive at archivePath entry by entry and extracts each entry whose directory matches
 * inputPath into a temp folder that is recreated on every run. Each extracted file is parsed as a
 * run of length-prefixed fields, and one record per parsed file is appended to a single output
 * file in the temp directory. Each record is a header block followed by a card built from
 * StringTable pieces, in either a list form or a person form. An entry whose key ends with a
 * special marker is not parsed; its text replaces the path used to match the next entry only.
 * Every stage has its own empty catch, so a failure drops only that entry or field, and the output
 * file is closed even after cancellation.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

using SharpCompress.Common;
using SharpCompress.Readers;
using GridPainting;
namespace QuadeRio
{
	public partial class Wizard : Form
	{
		/// <summary>
		/// Depends on archivePath, inputPath and CancelRequested, which are read here but set
		/// elsewhere, so they must be in place before the call. Nothing is returned and no error
		/// reaches the caller, so the only visible outcome is the output file and the progress
		/// text. Each call rebuilds the output and the extraction folder from scratch.
		/// </summary>
		public void CreateVcfFile()
		{
			// This outer try covers opening the output file. If the delete or the StreamWriter
			// constructor throws, the method ends silently and nothing is written.
			try
			{
				// Counts matching entries that were extracted successfully across the whole
				// archive. It is never reset, so every extracted entry gets its own numbered temp
				// file name.
				int fileIndex = 0;
				string outputPath = Path.GetTempPath();
				outputPath = outputPath + StringTable.Get(10290) + StringTable.Get(10305);
				// Any output left from an earlier run is removed, so the file holds only the
				// records from this call.
				if (File.Exists(outputPath))
				{
					File.Delete(outputPath);
				}
				StreamWriter streamWriter = new StreamWriter(outputPath);
				// This try wraps all archive work, so any failure inside it still reaches the
				// Close call after the catch.
				try
				{
					string extractFolder = Path.GetTempPath();
					extractFolder += StringTable.Get(10018);
					// Removing and recreating the folder clears files from an earlier run. A
					// failure here is swallowed, and the later extractions into a missing folder
					// then throw and are skipped one entry at a time.
					try
					{
						if (!Directory.Exists(extractFolder))
						{
							Directory.CreateDirectory(extractFolder);
						}
						else
						{
							Directory.Delete(extractFolder, true);
							Directory.CreateDirectory(extractFolder);
						}
					}
					catch
					{
					}
					// The archive is read forward only: each entry's data can be written out once,
					// when the reader is positioned on it.
					using (Stream stream = File.OpenRead(archivePath))
					{
						// The reader is opened with LeaveStreamOpen, so the file stream is closed
						// by the using block, not by the reader.
						IReader reader = ReaderFactory.Open(stream, new ReaderOptions { LeaveStreamOpen = true });
						// These two values carry state from a marker entry to the entry that
						// follows it. They are consumed once and then cleared.
						bool hasRedirect = false;
						string redirectPath = string.Empty;
						int entryCount = 0;
						// Every iteration has its own try, so an exception in one entry moves on
						// to the next entry instead of ending the loop.
						while (reader.MoveToNextEntry())
						{
							try
							{
								// The counter and the progress text are updated before the cancel
								// check. The count shown therefore includes the entry at which
								// cancellation is noticed.
								entryCount++;
								SetProgressText(entryCount);
								// Breaking out stops reading further entries. Records already
								// written stay in the file, because the writer is still closed at
								// the end.
								if (CancelRequested)
								{
									break;
								}
								try
								{
									// The key is lower-cased first, so the marker suffix matches
									// regardless of the case used in the archive.
									if (reader.Entry.Key.ToLower().EndsWith(StringTable.Get(10047)))
									{
										// The marker entry is always extracted to the same fixed
										// name in the extraction folder, and any earlier copy is
										// deleted first so stale text is never read.
										string redirectFile = extractFolder + StringTable.Get(10066) + StringTable.Get(10091);
										if (File.Exists(redirectFile))
										{
											File.Delete(redirectFile);
										}
										// The whole extracted text, read as UTF-8 with the piece
										// from StringTable.Get(10100) removed, becomes the path
										// that the next entry is matched against.
										reader.WriteEntryToFile(redirectFile, new ExtractionOptions { Overwrite = true });
										if (File.Exists(redirectFile))
										{
											hasRedirect = true;
											byte[] redirectBytes = File.ReadAllBytes(redirectFile);
											redirectPath = Encoding.UTF8.GetString(redirectBytes);
											redirectPath = redirectPath.Replace(StringTable.Get(10100), "");
										}
										// The continue sits inside the marker branch, so a marker
										// entry is never parsed as a record, even when its
										// extraction produced no file.
										continue;
									}
								}
								catch
								{
								}
								try
								{
									string entryPath = reader.Entry.Key;
									// A pending redirect replaces the key of only this one entry.
									// The flag is cleared here, so the entry after it uses its own
									// key again.
									if (hasRedirect)
									{
										hasRedirect = false;
										entryPath = redirectPath;
									}
									// Only the directory part takes part in matching. For example,
									// the key "a/b/c.x" becomes "a/b", while a key with no '/' is
									// compared whole.
									int slashIndex = entryPath.LastIndexOf('/');
									if (slashIndex != -1)
									{
										entryPath = entryPath.Substring(0, slashIndex);
									}
									string inputPrefix = inputPath + StringTable.Get(10189);
									// An entry matches when it is not a directory and its
									// directory equals inputPath, ignoring case. It also matches
									// when its directory starts with inputPath followed by the
									// StringTable.Get(10189) piece. That second test is
									// case-sensitive and applies to directory entries too.
									if ((!reader.Entry.IsDirectory && string.Compare(entryPath, inputPath, true) == 0) || entryPath.IndexOf(inputPrefix, 0) == 0)
									{
										// The temp name embeds fileIndex. Matching entries 0, 1, 2
										// therefore land in separate files rather than overwriting
										// one another.
										string entryFile = extractFolder + StringTable.Get(10154) + fileIndex.ToString() + StringTable.Get(10091);
										if (File.Exists(entryFile))
										{
											File.Delete(entryFile);
										}
										reader.WriteEntryToFile(entryFile, new ExtractionOptions { Overwrite = true });
										// fileIndex advances only when the file really exists. If
										// an extraction fails, its number is reused by the next
										// matching entry.
										if (File.Exists(entryFile))
										{
											fileIndex++;
											byte[] entryBytes = File.ReadAllBytes(entryFile);
											string content = Encoding.UTF8.GetString(entryBytes);
											// Only parts[1], the text between the first and second
											// separator, is parsed. When the separator does not
											// occur, Split returns a single element, parts[1]
											// throws, and the entry is dropped by the enclosing
											// catch.
											string[] parts = Regex.Split(content, StringTable.Get(10314));
											if (parts.Length > 0)
											{
												string section = parts[1];
												// The section is split again into a flat sequence
												// where a marker part is followed by its value part.
												// Each value is stored together with a seen flag.
												parts = Regex.Split(section, StringTable.Get(9703));
												string lastProperty = string.Empty;
												string firstProperty = string.Empty;
												string thirdProperty = string.Empty;
												string fourthProperty = string.Empty;
												string email = string.Empty;
												string givenName = string.Empty;
												string middleName = string.Empty;
												string familyName = string.Empty;
												string nameSuffix = string.Empty;
												string namePrefix = string.Empty;
												string homeAddressPart1 = string.Empty;
												string homeAddressPart2 = string.Empty;
												string homeAddressPart3 = string.Empty;
												string homeAddressPart4 = string.Empty;
												string homeAddressPart5 = string.Empty;
												string workAddressPart1 = string.Empty;
												string workAddressPart2 = string.Empty;
												string workAddressPart3 = string.Empty;
												string workAddressPart4 = string.Empty;
												string workAddressPart5 = string.Empty;
												string sixthProperty = string.Empty;
												string secondProperty = string.Empty;
												string fifthProperty = string.Empty;
												string seventhProperty = string.Empty;
												string[] listMembers = new string[this.Controls.Count];
												string listName = string.Empty;
												// Each seen flag makes the first stored occurrence
												// of a field win. Later parts with the same marker
												// fall through to the other branches and are ignored
												// once the flag is set.
												bool seenLastProperty = false;
												bool seenFirstProperty = false;
												bool seenIgnored1 = false;
												bool seenThirdProperty = false;
												bool seenFourthProperty = false;
												bool seenEmail = false;
												bool seenGivenName = false;
												bool seenMiddleName = false;
												bool seenFamilyName = false;
												bool seenIgnored2 = false;
												bool seenNameSuffix = false;
												bool seenNamePrefix = false;
												bool seenIgnored3 = false;
												bool seenHomeAddressPart5 = false;
												bool seenHomeAddressPart2 = false;
												bool seenHomeAddressPart4 = false;
												bool seenHomeAddressPart3 = false;
												bool seenIgnored4 = false;
												bool seenWorkAddressPart5 = false;
												bool seenWorkAddressPart2 = false;
												bool seenWorkAddressPart4 = false;
												bool seenIgnored5 = false;
												bool seenIgnored6 = false;
												bool seenSixthProperty = false;
												bool seenSecondProperty = false;
												bool seenFifthProperty = false;
												bool seenSeventhProperty = false;
												bool seenListMembers = false;
												bool seenListName = false;
												// This becomes true as soon as any marker matches,
												// even if no value is stored afterwards. That alone
												// is enough for a record to be written.
												bool hasFields = false;
												// Parts are tested against the markers in a fixed
												// order, and the first one whose marker starts the
												// part is taken. Parsing starts at index 1, so
												// parts[0] is never treated as a marker.
												for (int i = 1; i < parts.Length; i++)
												{
													try
													{
														// When a marker is the last part, reading parts[i +
														// 1] throws. The per-part catch then skips it, and
														// the loop carries on.
														if (parts[i].IndexOf(StringTable.Get(10321), 0) == 0 && !seenLastProperty)
														{
															hasFields = true;
															// Removing the marker text leaves the length. For
															// example, a part made of the marker followed by
															// "5", with "Alice***" after it, stores "Alice".
															string lengthText = parts[i].Replace(StringTable.Get(10321), "");
															int length = 0;
															// A length that does not parse leaves 0. Substring
															// then yields an empty value, yet the field is still
															// marked as seen and later copies are ignored.
															int.TryParse(lengthText, out length);
															// The comparison is strict. A value part whose
															// length equals the stated length, or is shorter,
															// stores nothing and leaves the flag unset, so a
															// later occurrence can still fill the field.
															if (length < parts[i + 1].Length)
															{
																lastProperty = parts[i + 1].Substring(0, length);
																seenLastProperty = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10338), 0) == 0 && !seenFirstProperty)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10338), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																firstProperty = parts[i + 1].Substring(0, length);
																seenFirstProperty = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10353), 0) == 0 && !seenIgnored1)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10353), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																parts[i + 1].Substring(0, length);
																seenIgnored1 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10378), 0) == 0 && !seenThirdProperty)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10378), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																thirdProperty = parts[i + 1].Substring(0, length);
																seenThirdProperty = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10397), 0) == 0 && !seenFourthProperty)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10397), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																fourthProperty = parts[i + 1].Substring(0, length);
																seenFourthProperty = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10416), 0) == 0 && !seenEmail)
														{
															// The email value is reused in three places: as a
															// card property, as a header line, and as a fallback
															// display name.
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10416), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																email = parts[i + 1].Substring(0, length);
																seenEmail = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10427), 0) == 0 && !seenGivenName)
														{
															// The name parts gathered here decide both the
															// structured name block and the display name written
															// into the record header.
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10427), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																givenName = parts[i + 1].Substring(0, length);
																seenGivenName = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10446), 0) == 0 && !seenMiddleName)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10446), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																middleName = parts[i + 1].Substring(0, length);
																seenMiddleName = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10467), 0) == 0 && !seenFamilyName)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10467), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																familyName = parts[i + 1].Substring(0, length);
																seenFamilyName = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10484), 0) == 0 && !seenIgnored2)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10484), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																parts[i + 1].Substring(0, length);
																seenIgnored2 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10505), 0) == 0 && !seenNameSuffix)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10505), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																nameSuffix = parts[i + 1].Substring(0, length);
																seenNameSuffix = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10526), 0) == 0 && !seenNamePrefix)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10526), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																namePrefix = parts[i + 1].Substring(0, length);
																seenNamePrefix = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10543), 0) == 0 && !seenIgnored3)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10543), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																parts[i + 1].Substring(0, length);
																seenIgnored3 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10564), 0) == 0 && !seenHomeAddressPart5)
														{
															// Only parts 2 to 5 of each address can be filled by
															// the parser. Parts 1 and 3 are still written into
															// the address lines, in their positions.
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10564), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																homeAddressPart5 = parts[i + 1].Substring(0, length);
																seenHomeAddressPart5 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10587), 0) == 0 && !seenHomeAddressPart2)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10587), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																homeAddressPart2 = parts[i + 1].Substring(0, length);
																seenHomeAddressPart2 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10604), 0) == 0 && !seenHomeAddressPart4)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10604), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																homeAddressPart4 = parts[i + 1].Substring(0, length);
																seenHomeAddressPart4 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10633), 0) == 0 && !seenHomeAddressPart3)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10633), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																homeAddressPart3 = parts[i + 1].Substring(0, length);
																seenHomeAddressPart3 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10652), 0) == 0 && !seenIgnored4)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10652), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																parts[i + 1].Substring(0, length);
																seenIgnored4 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10673), 0) == 0 && !seenWorkAddressPart5)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10673), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																workAddressPart5 = parts[i + 1].Substring(0, length);
																seenWorkAddressPart5 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10696), 0) == 0 && !seenWorkAddressPart2)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10696), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																workAddressPart2 = parts[i + 1].Substring(0, length);
																seenWorkAddressPart2 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10713), 0) == 0 && !seenWorkAddressPart4)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10713), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																workAddressPart4 = parts[i + 1].Substring(0, length);
																seenWorkAddressPart4 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10742), 0) == 0 && !seenIgnored5)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10742), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																parts[i + 1].Substring(0, length);
																seenIgnored5 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10761), 0) == 0 && !seenIgnored6)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10761), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																parts[i + 1].Substring(0, length);
																seenIgnored6 = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10782), 0) == 0 && !seenSixthProperty)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10782), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																sixthProperty = parts[i + 1].Substring(0, length);
																seenSixthProperty = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10797), 0) == 0 && !seenSecondProperty)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10797), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																secondProperty = parts[i + 1].Substring(0, length);
																seenSecondProperty = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10814), 0) == 0 && !seenFifthProperty)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10814), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																fifthProperty = parts[i + 1].Substring(0, length);
																seenFifthProperty = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(462), 0) == 0 && !seenSeventhProperty)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(462), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																seventhProperty = parts[i + 1].Substring(0, length);
																seenSeventhProperty = true;
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10837), 0) == 0 && !seenListMembers)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10837), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																seenListMembers = true;
																section = parts[i + 1].Substring(0, length);
																listMembers = Regex.Split(section, StringTable.Get(9706));
															}
														}
														else if (parts[i].IndexOf(StringTable.Get(10848), 0) == 0 && !seenListName)
														{
															hasFields = true;
															string lengthText = parts[i].Replace(StringTable.Get(10848), "");
															int length = 0;
															int.TryParse(lengthText, out length);
															if (length < parts[i + 1].Length)
															{
																listName = parts[i + 1].Substring(0, length);
																seenListName = true;
															}
														}
													}
													catch
													{
													}
												}
												try
												{
													// Nothing is written for a file in which no marker
													// matched, so only files with at least one field
													// produce a record.
													if (hasFields && streamWriter != null)
													{
														// Every card starts with the same fixed pieces, and
														// each property is closed by the
														// StringTable.Get(10888) piece.
														string card = StringTable.Get(10865);
														card += StringTable.Get(10888);
														card += StringTable.Get(10893);
														card += StringTable.Get(10888);
														// The list form is used only when both the members
														// and the name were stored. Otherwise all person
														// fields are written, and any list data is dropped.
														if (seenListMembers && seenListName)
														{
															card += StringTable.Get(26455);
															card += listName;
															card += StringTable.Get(10888);
															card += StringTable.Get(10924);
															card += listName;
															card += StringTable.Get(10888);
															card += StringTable.Get(11190);
															// Members are appended one after another with no
															// separator piece between them, after a single
															// prefix line.
															for (int j = 0; j < listMembers.Length; j++)
															{
																string member = listMembers[j];
																card += member;
															}
															card += StringTable.Get(10888);
														}
														else
														{
															// The structured name block appears only if at least
															// one name part is non-empty. Its order is family,
															// given, middle, prefix, suffix, joined by
															// StringTable.Get(10921).
															if (familyName.Length > 0 || givenName.Length > 0 || middleName.Length > 0 || namePrefix.Length > 0 || nameSuffix.Length > 0)
															{
																card += StringTable.Get(10916);
																card += familyName;
																card += StringTable.Get(10921);
																card += givenName;
																card += StringTable.Get(10921);
																card += middleName;
																card += StringTable.Get(10921);
																card += namePrefix;
																card += StringTable.Get(10921);
																card += nameSuffix;
																card += StringTable.Get(10888);
															}
															// The second name line is always written, even when
															// every part is empty. It uses a different order:
															// prefix, given, middle, family, suffix, joined by
															// StringTable.Get(72).
															card += StringTable.Get(10924);
															card += namePrefix;
															card += StringTable.Get(72);
															card += givenName;
															card += StringTable.Get(72);
															card += middleName;
															card += StringTable.Get(72);
															card += familyName;
															card += StringTable.Get(72);
															card += nameSuffix;
															card += StringTable.Get(10888);
															// Optional properties follow in this fixed order,
															// and each appears only when its value is non-empty.
															if (firstProperty.Length > 0)
															{
																card += StringTable.Get(10931);
																card += firstProperty;
																card += StringTable.Get(10888);
															}
															if (secondProperty.Length > 0)
															{
																card += StringTable.Get(10940);
																card += secondProperty;
																card += StringTable.Get(10888);
															}
															if (thirdProperty.Length > 0)
															{
																card += StringTable.Get(10953);
																card += thirdProperty;
																card += StringTable.Get(10888);
															}
															if (fourthProperty.Length > 0)
															{
																card += StringTable.Get(10984);
																card += fourthProperty;
																card += StringTable.Get(10888);
															}
															if (fifthProperty.Length > 0)
															{
																card += StringTable.Get(11015);
																card += fifthProperty;
																card += StringTable.Get(10888);
															}
															// Each address line ends with a separator piece
															// after part 5 as well, before the closing piece. A
															// maintainer editing the format should keep that
															// count of separators.
															if (workAddressPart1.Length > 0 || workAddressPart2.Length > 0 || workAddressPart3.Length > 0 || workAddressPart4.Length > 0 || workAddressPart5.Length > 0)
															{
																card += StringTable.Get(11046);
																card += workAddressPart1;
																card += StringTable.Get(10921);
																card += workAddressPart2;
																card += StringTable.Get(10921);
																card += workAddressPart3;
																card += StringTable.Get(10921);
																card += workAddressPart4;
																card += StringTable.Get(10921);
																card += workAddressPart5;
																card += StringTable.Get(10921);
																card += StringTable.Get(10888);
															}
															// The home address block follows the work address
															// block and has the same layout and trailing
															// separator.
															if (homeAddressPart1.Length > 0 || homeAddressPart2.Length > 0 || homeAddressPart3.Length > 0 || homeAddressPart4.Length > 0 || homeAddressPart5.Length > 0)
															{
																card += StringTable.Get(11079);
																card += homeAddressPart1;
																card += StringTable.Get(10921);
																card += homeAddressPart2;
																card += StringTable.Get(10921);
																card += homeAddressPart3;
																card += StringTable.Get(10921);
																card += homeAddressPart4;
																card += StringTable.Get(10921);
																card += homeAddressPart5;
																card += StringTable.Get(10921);
																card += StringTable.Get(10888);
															}
															if (sixthProperty.Length > 0)
															{
																card += StringTable.Get(11121);
																card += sixthProperty;
																card += StringTable.Get(10888);
															}
															if (email.Length > 0)
															{
																card += StringTable.Get(11190);
																card += email;
																card += StringTable.Get(10888);
															}
															if (seventhProperty.Length > 0)
															{
																card += StringTable.Get(11282);
																card += seventhProperty;
																card += StringTable.Get(10888);
															}
															if (lastProperty.Length > 0)
															{
																card += StringTable.Get(11364);
																card += lastProperty;
																card += StringTable.Get(10888);
															}
														}
														// These closing pieces end every card, whether it
														// used the list form or the person form.
														card += StringTable.Get(11375);
														card += StringTable.Get(10888);
														card += StringTable.Get(11384);
														card += StringTable.Get(10888);
														// The header block of each record goes to the file
														// before the card. Records follow one another in the
														// order the entries appear in the archive.
														streamWriter.Write(StringTable.Get(11403), 43);
														streamWriter.Write(StringTable.Get(10888), 2);
														streamWriter.Write(StringTable.Get(11503), 9);
														// The display name is the family name, then the
														// StringTable.Get(11522) piece, then the given name.
														// When neither exists, it comes from the email
														// instead; with no name and no email, it stays
														// empty.
														if (familyName.Length > 0 || givenName.Length > 0)
														{
															if (familyName.Length > 0)
															{
																streamWriter.Write(familyName);
																streamWriter.Write(StringTable.Get(11522), 2);
															}
															if (givenName.Length > 0)
															{
																streamWriter.Write(givenName);
															}
														}
														else if (email.Length > 0)
														{
															int atIndex = email.IndexOf('@', 0);
															if (atIndex != -1)
															{
																string mailbox = email.Substring(0, atIndex);
																streamWriter.Write(mailbox);
															}
															else
															{
																streamWriter.Write(email);
															}
														}
														streamWriter.Write(StringTable.Get(10888), 2);
														// The email header line appears only when an email
														// was stored.
														if (email.Length > 0)
														{
															streamWriter.Write(StringTable.Get(11527), 4);
															streamWriter.Write(email);
															streamWriter.Write(StringTable.Get(10888), 2);
														}
														// Two fixed header lines follow, the second of which
														// continues with a quoted piece from the table.
														string header = StringTable.Get(11536);
														streamWriter.Write(header, header.Length);
														streamWriter.Write(StringTable.Get(10888), 2);
														header = StringTable.Get(11571);
														streamWriter.Write(header, header.Length);
														char quote = '"';
														streamWriter.Write(quote.ToString(), 1);
														streamWriter.Write(StringTable.Get(11644), 5);
														streamWriter.Write(quote.ToString(), 1);
														// Two 10888 pieces separate the header block from
														// the card.
														streamWriter.Write(StringTable.Get(10888), 2);
														streamWriter.Write(StringTable.Get(10888), 2);
														// The card text was fully built in memory before
														// this point. If building it had failed, the catch
														// would have skipped the whole record, header
														// included.
														streamWriter.Write(card);
														streamWriter.Write(StringTable.Get(10888), 2);
													}
												}
												catch
												{
												}
											}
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
					}
				}
				catch
				{
				}
				// Reached after the archive work, whether it completed, was cancelled or failed.
				// This flushes all records written so far.
				streamWriter.Close();
			}
			catch
			{
			}
		}
	}
}
