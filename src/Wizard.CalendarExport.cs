/*
 * Exports calendar items from an archive into one iCalendar file in the temp folder.
 * CreateCalendarIcsFile opens the archive at archivePath with SharpCompress and walks its entries
 * in order. It extracts each selected entry to a numbered text file under a Content folder in the
 * temp path, then reads the text after its first Content-Type: marker as a chain of tag and value
 * pieces separated by colon-space. Tags are matched by prefix against tag strings such as
 * sFilename and sndPayloadTag, and the numbers inside them decide how much of the following piece
 * is taken. Each entry whose text matches at least one tag becomes its own VCALENDAR block
 * appended to exportIcsZ.ics. Progress goes to SetProgressText for each entry, CancelRequested is
 * checked between entries, and every exception is swallowed.
 */
using System;
using System.Net.Mail;

using System.IO;

using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

using System.Windows.Forms;


using System.Collections.Generic;

using System.Text;
using SharpCompress.Common;
using SharpCompress.Readers;
using System.Drawing.Printing;
using System.Timers;

using System.Drawing.Drawing2D;

using System.Drawing.Text;


namespace QuadeRio
{
    public partial class Wizard : System.Windows.Forms.Form
    {
        /// <summary>
        /// Only iItemNo == -1 produces output. For any other value the previous export file is
        /// deleted and the method returns without creating a new one. The result is a file on disk,
        /// not a return value, and every exception inside is caught, so a caller cannot tell a
        /// failed export from an empty one.
        /// </summary>
        public void CreateCalendarIcsFile(int iItemNo)
        {
            // This outer catch swallows anything thrown while removing the old file, for example
            // when it is locked, and ends the method without a trace.
            try
            {
                // Counts entries that were actually extracted. It numbers the temporary text files
                // so each extracted entry gets its own name, and it only advances after an
                // extraction succeeds, so a failed extraction reuses the same number.
                int icount = 0;
                // Starts as null so the catch at the end can tell whether the file was opened
                // before a failure and close it only then.
                System.IO.StreamWriter writer = null;
                // The export always goes to the same fixed file name directly in the temp folder,
                // so each call replaces the result of the last one. GetTempPath ends with a
                // directory separator, so appending the bare file name gives a valid path.
                string sExportCapsuleVcfFullName = System.IO.Path.GetTempPath();
                sExportCapsuleVcfFullName += @"exportIcsZ.ics";
                // Deleting first means a call with any iItemNo other than -1 leaves no export file
                // behind, rather than a stale one from an earlier call.
                if (System.IO.File.Exists(sExportCapsuleVcfFullName))
                {
                    File.Delete(sExportCapsuleVcfFullName);
                }
                try
                {
                    if (iItemNo == -1)
                    {
                        // append is false, so the file is always created new. Encoding.UTF8 makes
                        // the writer emit a byte order mark before the first calendar block.
                        writer = new System.IO.StreamWriter(sExportCapsuleVcfFullName, false, System.Text.Encoding.UTF8);
                        // Extracted entries are staged as plain files under a Content folder in
                        // the temp path and read back from there.
                        string sOutputContentFilesFolderName = System.IO.Path.GetTempPath();
                        sOutputContentFilesFolderName += @"Content";
                        try
                        {
                            // A folder that already exists is deleted with all its contents and
                            // created again, so files from an earlier run cannot be read as this
                            // run's output. Any failure here is ignored; if the folder is missing
                            // afterwards, the extractions below throw and those entries are
                            // skipped by their catch blocks.
                            if (!System.IO.Directory.Exists(sOutputContentFilesFolderName)) System.IO.Directory.CreateDirectory(sOutputContentFilesFolderName);
                            else
                            {
                                System.IO.Directory.Delete(sOutputContentFilesFolderName, true);
                                System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(sOutputContentFilesFolderName);
                            }
                        }
                        catch
                        {
                        }

                        // The archive is opened read-only from archivePath, and ReaderFactory
                        // picks the archive format from the stream contents.
                        using (Stream stream = File.OpenRead(archivePath))
                        {
                            // LeaveStreamOpen stops SharpCompress from closing the file stream,
                            // which the using block owns and disposes.
                            SharpCompress.Readers.IReader reader = SharpCompress.Readers.ReaderFactory.Open(stream, new SharpCompress.Readers.ReaderOptions { LeaveStreamOpen = true });
                            // bDirectory and sDirectory carry a path from one entry to the next:
                            // they are set when a .immunizer entry is read and consumed by the
                            // very next entry.
                            bool bDirectory = false;
                            string sDirectory = string.Empty;
                            // A one-based count of every entry visited, including directories and
                            // skipped entries, which is passed to the progress display.
                            int iFileIndex = 0;

                            // The reader is forward-only, so entries are handled strictly in
                            // archive order. That order matters because a .immunizer entry affects
                            // the entry that follows it.
                            while (reader.MoveToNextEntry())
                            {
                                // Each entry has its own try block, so one entry that fails to
                                // extract or parse does not end the loop.
                                try
                                {
                                    iFileIndex++;
                                    SetProgressText(iFileIndex);

                                    // Cancellation is checked after the progress update but before
                                    // this entry is extracted, so the count already shows an entry
                                    // that is not processed. Blocks written so far stay in the
                                    // file, and the writer is still closed after the loop.
                                    if (CancelRequested == true)
                                    {
                                        break;
                                    }

                                    try
                                    {
                                        // The key is lowered before the comparison, so the
                                        // extension matches in any letter case.
                                        if (reader.Entry.Key.ToLower().EndsWith(@".immunizer"))
                                        {
                                            // Every such entry is extracted to the same fixed
                                            // name, replacing the one before it; any existing file
                                            // is deleted first.
                                            string sInputFilePath = sOutputContentFilesFolderName + @"\" + @"immunizer00.txt";
                                            if (System.IO.File.Exists(sInputFilePath)) System.IO.File.Delete(sInputFilePath);
                                            reader.WriteEntryToFile(sInputFilePath, new ExtractionOptions { Overwrite = true });
                                            if (System.IO.File.Exists(sInputFilePath))
                                            {
                                                // The flag is only set when the extraction left a
                                                // file, so a failed extraction does not redirect the
                                                // next entry.
                                                bDirectory = true;
                                                byte[] bytesPTagsTextFile = System.IO.File.ReadAllBytes(sInputFilePath);
                                                sDirectory = System.Text.Encoding.UTF8.GetString(bytesPTagsTextFile);
                                                // Every backslash in the read text is removed, not
                                                // just leading or trailing ones, while the folder
                                                // test below splits on '/' only.
                                                sDirectory = sDirectory.Replace(@"\", "");
                                            }
                                            // The entry is consumed here and never handled as a
                                            // calendar item. If reading it throws, the catch below
                                            // lets the same entry fall through to the normal
                                            // handling instead.
                                            continue;
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        // When the previous entry was a .immunizer entry, its text
                                        // replaces this entry's own key for the folder test only.
                                        // The flag is cleared so the replacement applies to one
                                        // entry.
                                        string sInputDirectoryPath = reader.Entry.Key;
                                        if (bDirectory)
                                        {
                                            bDirectory = false;
                                            sInputDirectoryPath = sDirectory;
                                        }
                                        // Cutting at the last '/' keeps only the folder part: a
                                        // key Cal/Items/one.txt becomes Cal/Items, while a key
                                        // with no '/' is compared whole.
                                        int iLastIndex = sInputDirectoryPath.LastIndexOf('/');

                                        if (iLastIndex != -1) sInputDirectoryPath = sInputDirectoryPath.Substring(0, iLastIndex);
                                        // Entries whose folder begins with this deeper path are
                                        // accepted at any depth below it.
                                        string sOutputDirectoryPath = inputPath + @"/" + sOutputDirectoryFolderName;

                                        // An entry qualifies if it is a file lying directly in
                                        // inputPath, compared without regard to case, or if its
                                        // folder begins with inputPath/sOutputDirectoryFolderName,
                                        // a case-sensitive, culture-aware prefix test. For
                                        // example, with inputPath Cal, the key Cal/one.txt gives
                                        // the folder Cal and passes the first test.
                                        if ((!reader.Entry.IsDirectory && (string.Compare(sInputDirectoryPath, inputPath, true) == 0)) || (sInputDirectoryPath.IndexOf(sOutputDirectoryPath, 0) == 0))
                                        {
                                            // The name uses icount before it is incremented, so
                                            // the first extracted entry goes to
                                            // output_content_file_0.txt, the next to
                                            // output_content_file_1.txt, and so on.
                                            string sInputFilePath = sOutputContentFilesFolderName + @"\" + "output_content_file_" + icount.ToString() + @".txt";
                                            if (System.IO.File.Exists(sInputFilePath)) System.IO.File.Delete(sInputFilePath);
                                            // The file was deleted just before and Overwrite is
                                            // set, so what is read back is always this entry's
                                            // content.
                                            reader.WriteEntryToFile(sInputFilePath, new ExtractionOptions { Overwrite = true });
                                            if (System.IO.File.Exists(sInputFilePath))
                                            {
                                                // The count advances only when a file appeared, so
                                                // the next entry gets a fresh name.
                                                icount++;
                                                byte[] bytesPTagsTextFile = System.IO.File.ReadAllBytes(sInputFilePath);
                                                // The bytes are decoded as UTF-8 whatever the
                                                // entry's own text declares.
                                                string sPTagsTextFile = System.Text.Encoding.UTF8.GetString(bytesPTagsTextFile);
                                                // The pattern holds no regex metacharacters, so
                                                // Regex.Split cuts at each literal occurrence of
                                                // Content-Type:.
                                                string[] arrayPTagsTextFileSegments = System.Text.RegularExpressions.Regex.Split(sPTagsTextFile, @"Content-Type:");

                                                if (arrayPTagsTextFileSegments.Length > 0)
                                                {
                                                    // Only the text between the first marker and the
                                                    // next one, if any, is parsed; later Content-Type:
                                                    // sections are ignored.
                                                    string sPTagsTextFileSegment = arrayPTagsTextFileSegments[1];
                                                    // Splitting on colon-space turns the properties into
                                                    // a chain in which a tag piece carries a tag and a
                                                    // length and the piece after it carries the value. A
                                                    // value that itself contains colon-space is cut
                                                    // across several pieces.
                                                    arrayPTagsTextFileSegments = System.Text.RegularExpressions.Regex.Split(sPTagsTextFileSegment, @": ");
                                                    // All these values and flags are declared per
                                                    // extracted entry, so each entry starts empty and
                                                    // yields at most one event.
                                                    string sP32TITLETextFile = string.Empty;
                                                    string sP310SUBJECTTextFile = string.Empty;
                                                    string sP802NLOCTextFile = string.Empty;
                                                    string sP8208LOCTextFile = string.Empty;
                                                    string sP5AC22AMTTextFile = string.Empty;
                                                    string sP5AC22TIMTextFile = string.Empty;
                                                    string sP30MESSAGEDTTextFile = string.Empty;
                                                    string sattendeemail = string.Empty;
                                                    string sP80F1STAMTextFile = string.Empty;
                                                    string sDCREATIONTIMETextFile = string.Empty;
                                                    string sD6TNAMETextFile = string.Empty;
                                                    string sP3FROMTextFile = string.Empty;
                                                    string sorganizeremail = string.Empty;
                                                    string sattendeename = string.Empty;
                                                    string sclass = string.Empty;
                                                    string sglobaluid = string.Empty;
                                                    string sCategoriestemail = string.Empty;
                                                    string slastmodified = string.Empty;
                                                    List<string> lcategory = new List<string>();
                                                    // Set when any tag branch below is entered, even if
                                                    // no value is then taken; it alone decides whether a
                                                    // calendar block is written for this entry.
                                                    bool bcapsule_any = false;
                                                    // Each flag marks that its value has been found, so
                                                    // the first matching piece wins and later pieces
                                                    // with the same tag are ignored.
                                                    bool bP32TITLETextFile = false;
                                                    bool bP310SUBJECTTextFile = false;
                                                    bool bP802NLOCTextFile = false;
                                                    bool bP5AC22AMTTextFile = false;
                                                    bool bP30MESSAGEDTTextFile = false;
                                                    bool bP3FROMTextFile = false;
                                                    bool bPTagTextFile = false;
                                                    bool bPATHFILENAMETONEXT = false;
                                                    // The loop starts at 1, so the piece before the
                                                    // first colon-space is never treated as a tag. Each
                                                    // branch looks ahead at index icounter + 1 or + 2;
                                                    // at the end of the array that index throws and the
                                                    // catch around the iteration drops the piece.
                                                    for (int icounter = 1; icounter < arrayPTagsTextFileSegments.Length; icounter++)
                                                    {
                                                        // Any exception in one piece is caught here, and the
                                                        // loop goes on to the next piece with the values
                                                        // gathered so far.
                                                        try
                                                        {
                                                            // This looks for a quoted name= parameter in the
                                                            // whole segment on every pass; a segment without one
                                                            // leaves it empty. The result, sD6TNAMETextFile, is
                                                            // not used when the item is written.
                                                            string[] arrayP32_TITLE_segments = System.Text.RegularExpressions.Regex.Split(sPTagsTextFileSegment, @"name=");
                                                            string sP32_TITLETextFile = string.Empty;
                                                            if (arrayP32_TITLE_segments.Length > 1)
                                                            {
                                                                sP32_TITLETextFile = arrayP32_TITLE_segments[1];
                                                                arrayP32_TITLE_segments = System.Text.RegularExpressions.Regex.Split(sP32_TITLETextFile, @"; ");

                                                                if (arrayP32_TITLE_segments.Length > 0)
                                                                {
                                                                    sD6TNAMETextFile = arrayP32_TITLE_segments[0];
                                                                    if (sD6TNAMETextFile[0] == '"') if (sD6TNAMETextFile[sD6TNAMETextFile.Length - 1] == '"')
                                                                            {
                                                                                sD6TNAMETextFile = sD6TNAMETextFile.Remove(0, 1);
                                                                                sD6TNAMETextFile = sD6TNAMETextFile.Remove(sD6TNAMETextFile.Length - 1, 1);
                                                                            }
                                                                }
                                                            }

                                                            // The three flags are recomputed for each piece and
                                                            // record whether the character at index 1, 2 or 5 is
                                                            // a digit. They act as shape checks for the tags in
                                                            // the branches below. A piece too short for the
                                                            // index throws and leaves the flag false, and a
                                                            // space trims to empty and fails the parse, so it
                                                            // also counts as not a digit.
                                                            bool b0 = false, b1 = false;
                                                            bool b2 = false;
                                                            int iInteger;
                                                            try
                                                            {
                                                                string s = arrayPTagsTextFileSegments[icounter].Substring(1, 1);
                                                                if (int.TryParse(s.Trim(), out iInteger)) b0 = true;
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            try
                                                            {
                                                                string s = arrayPTagsTextFileSegments[icounter].Substring(2, 1);
                                                                if (int.TryParse(s.Trim(), out iInteger)) b1 = true;
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            try
                                                            {
                                                                string s = arrayPTagsTextFileSegments[icounter].Substring(5, 1);
                                                                if (int.TryParse(s.Trim(), out iInteger)) b2 = true;
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            // The branches form one else-if chain tried in this
                                                            // order, so a piece matches at most one tag, and a
                                                            // piece that fits an earlier test never reaches a
                                                            // later one. This first test takes a piece that
                                                            // starts with sFilename followed by 0 and does not
                                                            // start with sdata. sFilename and sfilename are
                                                            // distinct members that differ only in letter case.
                                                            if ((arrayPTagsTextFileSegments[icounter].IndexOf(sFilename + @"0", 0) == 0) && (arrayPTagsTextFileSegments[icounter].IndexOf(sdata, 0) != 0) && (!bP32TITLETextFile))
                                                            {
                                                                try
                                                                {
                                                                    bcapsule_any = true;
                                                                    // Removing every occurrence of the prefix leaves the
                                                                    // length as text. If it does not parse, ii_value
                                                                    // stays 0 and an empty value is taken. For example,
                                                                    // a remainder of 12 takes the first 12 characters of
                                                                    // the next piece.
                                                                    string s_value = arrayPTagsTextFileSegments[icounter].Replace(sFilename + @"0", "");
                                                                    int ii_value = 0; int.TryParse(s_value, out ii_value);
                                                                    // The comparison is strict, so a value exactly as
                                                                    // long as the next piece, or longer, goes to the
                                                                    // else branch.
                                                                    if (ii_value < arrayPTagsTextFileSegments[icounter + 1].Length)
                                                                    {
                                                                        sP32TITLETextFile = arrayPTagsTextFileSegments[icounter + 1].Substring(0, ii_value);
                                                                        bP32TITLETextFile = true;
                                                                    }
                                                                    else
                                                                    {
                                                                        // When the value runs past the next piece because
                                                                        // the split cut it at a colon-space, the following
                                                                        // pieces are appended until the length is reached
                                                                        // and the excess is trimmed. The pieces are joined
                                                                        // without the colon-space the split removed. If the
                                                                        // array ends first, the index throws and the flag
                                                                        // stays unset, so a later matching piece is still
                                                                        // considered.
                                                                        int j = icounter + 1;
                                                                        while (sP32TITLETextFile.Length < ii_value)
                                                                        {
                                                                            sP32TITLETextFile += arrayPTagsTextFileSegments[j];
                                                                            j++;
                                                                        }
                                                                        if (sP32TITLETextFile.Length > ii_value) sP32TITLETextFile = sP32TITLETextFile.Substring(0, ii_value);
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                            else if ((arrayPTagsTextFileSegments[icounter].IndexOf(sfilename, 0) == 0) && (b0 != false) && (!bP310SUBJECTTextFile))
                                                            {
                                                                bcapsule_any = true;

                                                                string s_value = arrayPTagsTextFileSegments[icounter].Replace(sfilename, "");
                                                                int ii_value = 0;
                                                                bool result = int.TryParse(s_value, out ii_value);
                                                                if (ii_value < arrayPTagsTextFileSegments[icounter + 1].Length)
                                                                {
                                                                    sP310SUBJECTTextFile = arrayPTagsTextFileSegments[icounter + 1].Substring(0, ii_value);
                                                                    bP310SUBJECTTextFile = true;
                                                                }
                                                                else
                                                                {
                                                                    sP310SUBJECTTextFile = arrayPTagsTextFileSegments[icounter + 1];
                                                                    bP310SUBJECTTextFile = true;
                                                                }
                                                            }
                                                            else if ((arrayPTagsTextFileSegments[icounter].IndexOf(sfilelen00, 0) == 0) && (b1 != false) && (!bP802NLOCTextFile))
                                                            {
                                                                bcapsule_any = true;
                                                                string s_value = arrayPTagsTextFileSegments[icounter].Replace(sfilelen00, "");
                                                                int ii_value = 0;
                                                                bool result = int.TryParse(s_value, out ii_value);
                                                                if (ii_value < arrayPTagsTextFileSegments[icounter + 1].Length)
                                                                {
                                                                    // Example: a piece abcdefgh ijkl gives abcdefgh and
                                                                    // ijkl:00, which are joined below as
                                                                    // abcdefghTijkl:00. A piece shorter than 13
                                                                    // characters makes Substring throw; the first part
                                                                    // may already be set, but the flag is not.
                                                                    sP802NLOCTextFile = arrayPTagsTextFileSegments[icounter + 1].Substring(0, 8);
                                                                    sP8208LOCTextFile = arrayPTagsTextFileSegments[icounter + 1].Substring(9, 4);
                                                                    sP8208LOCTextFile += @":00";
                                                                    bP802NLOCTextFile = true;
                                                                }
                                                                else
                                                                {
                                                                    sP802NLOCTextFile = arrayPTagsTextFileSegments[icounter + 2].Substring(0, 8);
                                                                    sP8208LOCTextFile = arrayPTagsTextFileSegments[icounter + 2].Substring(9, 4);
                                                                    sP8208LOCTextFile += @":00";
                                                                    bP802NLOCTextFile = true;
                                                                }
                                                                // This joined form with T between the two parts is
                                                                // what is later written as DTSTART.
                                                                sP802NLOCTextFile = sP802NLOCTextFile + "T" + sP8208LOCTextFile;
                                                            }
                                                            else if ((arrayPTagsTextFileSegments[icounter].IndexOf(sfilelen01, 0) == 0) && (b1 != false) && (!bP5AC22AMTTextFile))
                                                            {
                                                                bcapsule_any = true;
                                                                string s_value = arrayPTagsTextFileSegments[icounter].Replace(sfilelen01, "");
                                                                int ii_value = 0;
                                                                int.TryParse(s_value, out ii_value);
                                                                if (ii_value < arrayPTagsTextFileSegments[icounter + 1].Length)
                                                                {
                                                                    sP5AC22AMTTextFile = arrayPTagsTextFileSegments[icounter + 1].Substring(0, 8);
                                                                    sP5AC22TIMTextFile = arrayPTagsTextFileSegments[icounter + 1].Substring(9, 4);
                                                                    sP5AC22TIMTextFile += @":00";
                                                                    bP5AC22AMTTextFile = true;
                                                                    if (arrayPTagsTextFileSegments[icounter + 1].Length == 9) sDCREATIONTIMETextFile = @"00";
                                                                }
                                                                else
                                                                {
                                                                    sP5AC22AMTTextFile = arrayPTagsTextFileSegments[icounter + 2].Substring(0, 8);
                                                                    sP5AC22TIMTextFile = arrayPTagsTextFileSegments[icounter + 2].Substring(9, 4);
                                                                    sP5AC22TIMTextFile += @":00";
                                                                    bP5AC22AMTTextFile = true;
                                                                    if (arrayPTagsTextFileSegments[icounter + 2].Length == 9) sDCREATIONTIMETextFile = @"00";
                                                                }
                                                                // The joined value is written as DTEND, and its date
                                                                // part may be replaced by the start's date when the
                                                                // event is written.
                                                                sP5AC22AMTTextFile = sP5AC22AMTTextFile + "T" + sP5AC22TIMTextFile;
                                                            }
                                                            else if ((arrayPTagsTextFileSegments[icounter].IndexOf(sDATA, 0) == 0) && (b0 != false) && (!bP30MESSAGEDTTextFile))
                                                            {
                                                                bcapsule_any = true;
                                                                string s_value = arrayPTagsTextFileSegments[icounter].Replace(sDATA, "");
                                                                int ii_value = 0;
                                                                bool result = int.TryParse(s_value, out ii_value);
                                                                if (ii_value < arrayPTagsTextFileSegments[icounter + 1].Length)
                                                                {
                                                                    sP30MESSAGEDTTextFile = arrayPTagsTextFileSegments[icounter + 1].Substring(0, ii_value);
                                                                    bP30MESSAGEDTTextFile = true;
                                                                }
                                                            }
                                                            else if ((arrayPTagsTextFileSegments[icounter].IndexOf(sFILENAME01, 0) == 0) && (b1 != false) && (!bP3FROMTextFile))
                                                            {
                                                                bcapsule_any = true;
                                                                string s_value = arrayPTagsTextFileSegments[icounter].Replace(sFILENAME01, "");
                                                                int ii_value = 0;
                                                                bool result = int.TryParse(s_value, out ii_value);
                                                                if (ii_value < arrayPTagsTextFileSegments[icounter + 1].Length)
                                                                {
                                                                    sP3FROMTextFile = arrayPTagsTextFileSegments[icounter + 1].Substring(0, ii_value);
                                                                    bP3FROMTextFile = true;
                                                                }
                                                            }
                                                            else if ((arrayPTagsTextFileSegments[icounter].IndexOf(sFILENAME, 0) == 0) && (arrayPTagsTextFileSegments[icounter].LastIndexOf(sBase64) != -1))
                                                            {
                                                                bcapsule_any = true;
                                                                try
                                                                {
                                                                    // b0 is recomputed from the next piece, because the
                                                                    // length tag read here is that piece rather than the
                                                                    // current one; the value then comes from the piece
                                                                    // after it.
                                                                    string s = arrayPTagsTextFileSegments[icounter + 1].Substring(1, 1);
                                                                    if (int.TryParse(s.Trim(), out iInteger)) b0 = true;
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                if (arrayPTagsTextFileSegments[icounter + 1].IndexOf(sfilename + @"0", 0) == 0)
                                                                {
                                                                    if (b0)
                                                                    {
                                                                        string s_value = arrayPTagsTextFileSegments[icounter + 1].Replace(sfilename + @"0", "");
                                                                        int ii_value = 0;
                                                                        bool result = int.TryParse(s_value, out ii_value);
                                                                        if (ii_value < arrayPTagsTextFileSegments[icounter + 2].Length)
                                                                        {
                                                                            string slt1 = arrayPTagsTextFileSegments[icounter + 2].Substring(0, ii_value);
                                                                            lcategory.Add(slt1);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if ((arrayPTagsTextFileSegments[icounter].IndexOf(sFilelen00, 0) == 0) && (b1 != false) && (!bPATHFILENAMETONEXT))
                                                            {
                                                                bcapsule_any = true;
                                                                string s_value = arrayPTagsTextFileSegments[icounter].Replace(sFilelen00, "");
                                                                int ii_value = 0;
                                                                bool result = int.TryParse(s_value, out ii_value);
                                                                if (ii_value < arrayPTagsTextFileSegments[icounter + 1].Length)
                                                                {
                                                                    sP80F1STAMTextFile = arrayPTagsTextFileSegments[icounter + 1].Substring(0, ii_value);
                                                                    bPATHFILENAMETONEXT = true;
                                                                }
                                                            }
                                                            else if ((arrayPTagsTextFileSegments[icounter].IndexOf(sndPayloadTag, 0) == 0))
                                                            {
                                                                if ((b2) && (!bPTagTextFile))
                                                                {
                                                                    bcapsule_any = true;
                                                                    // The value taken here is split by the pattern in
                                                                    // sdnParameter, which Regex.Split treats as a
                                                                    // regular expression. The first piece always becomes
                                                                    // slastmodified, later written as the attendee role,
                                                                    // and the number of pieces, two to five, decides
                                                                    // which markers are looked for in which piece.
                                                                    string s_value = arrayPTagsTextFileSegments[icounter].Replace(sndPayloadTag, "");
                                                                    int ii_value = 0;
                                                                    bool result = int.TryParse(s_value, out ii_value);
                                                                    if (ii_value < arrayPTagsTextFileSegments[icounter + 1].Length)
                                                                    {
                                                                        string sPTagTextFileSegmentModified = arrayPTagsTextFileSegments[icounter + 1].Substring(0, ii_value);
                                                                        string[] arraysPTagTextFileSegmentModified = System.Text.RegularExpressions.Regex.Split(sPTagTextFileSegmentModified, sdnParameter);
                                                                        if (arraysPTagTextFileSegmentModified.Length > 0)
                                                                        {
                                                                            slastmodified = arraysPTagTextFileSegmentModified[0];
                                                                            if (arraysPTagTextFileSegmentModified.Length == 2)
                                                                            {
                                                                                // Other pieces are read only when the first piece
                                                                                // contains sAttendeeEmail. Each assignment removes
                                                                                // its marker everywhere in the piece. With two
                                                                                // pieces, the organizer email, attendee email and
                                                                                // attendee name are all looked for in the second
                                                                                // piece, so one piece can fill several of them.
                                                                                if (arraysPTagTextFileSegmentModified[0].IndexOf(sAttendeeEmail, 0) != -1)
                                                                                {
                                                                                    if (arraysPTagTextFileSegmentModified[1].IndexOf(sOEmail, 0) != -1) sorganizeremail = arraysPTagTextFileSegmentModified[1].Replace(sOEmail, "");
                                                                                    if (arraysPTagTextFileSegmentModified[1].IndexOf(sCNName, 0) != -1) sattendeemail = arraysPTagTextFileSegmentModified[1].Replace(sCNName, "");
                                                                                    if (arraysPTagTextFileSegmentModified[1].IndexOf(sACName, 0) != -1) sattendeename = arraysPTagTextFileSegmentModified[1].Replace(sACName, "");
                                                                                }
                                                                            }
                                                                            else if (arraysPTagTextFileSegmentModified.Length == 3)
                                                                            {
                                                                                // With three pieces the organizer email comes from
                                                                                // the second piece and the attendee email and name
                                                                                // come from the third.
                                                                                if (arraysPTagTextFileSegmentModified[0].IndexOf(sAttendeeEmail, 0) != -1)
                                                                                {
                                                                                    if (arraysPTagTextFileSegmentModified[1].IndexOf(sOEmail, 0) != -1) sorganizeremail = arraysPTagTextFileSegmentModified[1].Replace(sOEmail, "");
                                                                                    if (arraysPTagTextFileSegmentModified[2].IndexOf(sCNName, 0) != -1) sattendeemail = arraysPTagTextFileSegmentModified[2].Replace(sCNName, "");
                                                                                    if (arraysPTagTextFileSegmentModified[2].IndexOf(sACName, 0) != -1) sattendeename = arraysPTagTextFileSegmentModified[2].Replace(sACName, "");
                                                                                }
                                                                            }
                                                                            else if (arraysPTagTextFileSegmentModified.Length == 4)
                                                                            {
                                                                                // With four pieces the second piece may carry
                                                                                // sCategories, later written as RSVP, and the
                                                                                // attendee email and name come from the third and
                                                                                // fourth pieces.
                                                                                if (arraysPTagTextFileSegmentModified[0].IndexOf(sAttendeeEmail, 0) != -1)
                                                                                {
                                                                                    if (arraysPTagTextFileSegmentModified[1].IndexOf(sCategories, 0) != -1)
                                                                                    {
                                                                                        sCategoriestemail = arraysPTagTextFileSegmentModified[1];
                                                                                        sCategoriestemail = sCategoriestemail.Replace(sCategories, "");
                                                                                    }
                                                                                    if (arraysPTagTextFileSegmentModified[2].IndexOf(sCNName, 0) != -1) sattendeemail = arraysPTagTextFileSegmentModified[2].Replace(sCNName, "");
                                                                                    if (arraysPTagTextFileSegmentModified[3].IndexOf(sACName, 0) != -1) sattendeename = arraysPTagTextFileSegmentModified[3].Replace(sACName, "");
                                                                                }
                                                                            }
                                                                            else if (arraysPTagTextFileSegmentModified.Length == 5)
                                                                                if (arraysPTagTextFileSegmentModified[0].IndexOf(sAttendeeEmail, 0) != -1)
                                                                                {
                                                                                    // With five pieces the fourth piece gives the class
                                                                                    // and the fifth, after removing sLM, gives the value
                                                                                    // written as CUTYPE; no attendee name is read in
                                                                                    // this case.
                                                                                    if (arraysPTagTextFileSegmentModified[1].IndexOf(sCategories, 0) != -1)
                                                                                    {
                                                                                        sCategoriestemail = arraysPTagTextFileSegmentModified[1];
                                                                                        sCategoriestemail = sCategoriestemail.Replace(sCategories, "");
                                                                                    }
                                                                                    if (arraysPTagTextFileSegmentModified[2].IndexOf(sCNName, 0) != -1) sattendeemail = arraysPTagTextFileSegmentModified[2].Replace(sCNName, "");
                                                                                    if (arraysPTagTextFileSegmentModified[3].IndexOf(sCLASS, 0) != -1) sclass = arraysPTagTextFileSegmentModified[3].Replace(sCLASS, "");
                                                                                    if (arraysPTagTextFileSegmentModified[4].IndexOf(sLM, 0) != -1) sglobaluid = arraysPTagTextFileSegmentModified[4].Replace(sLM, "");

                                                                                }
                                                                        }

                                                                        // The payload counts as found even when the split
                                                                        // produced one piece or more than five, so only the
                                                                        // first payload that fits its length is ever parsed.
                                                                        bPTagTextFile = true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    // Failures while building or writing this entry's
                                                    // block are caught here, and the loop goes on with
                                                    // the next entry.
                                                    try
                                                    {
                                                        // writer is created before the archive is opened and
                                                        // is not reassigned, so here bcapsule_any decides
                                                        // whether the block is written.
                                                        if ((bcapsule_any) && (writer != null))
                                                        {
                                                            // Both dates start as today at midnight; they are
                                                            // used only in the date and time round trip below.
                                                            DateTime dt1 = DateTime.Today, dt2 = DateTime.Today;
                                                            // The parsed values are carried into output names:
                                                            // sP310SUBJECTTextFile becomes SUMMARY,
                                                            // sP32TITLETextFile becomes ORGANIZER,
                                                            // sP30MESSAGEDTTextFile becomes CATEGORIES,
                                                            // sP3FROMTextFile picks LAST-MODIFIED and
                                                            // slastmodified becomes the attendee role. Empty
                                                            // values are skipped property by property below.
                                                            string sstart = sP802NLOCTextFile, send = sP5AC22AMTTextFile, ssummary = sP310SUBJECTTextFile, sorganizer = sP32TITLETextFile, scategories = sP30MESSAGEDTTextFile, srmail = sP3FROMTextFile, srrule = sP80F1STAMTextFile, sstatus = sDCREATIONTIMETextFile, susid = slastmodified;
                                                            List<string> sfn = lcategory;
                                                            // Each entry gets a complete VCALENDAR block of its
                                                            // own, so the file holds one block per accepted
                                                            // entry, one after another. Lines end in CRLF, as
                                                            // the iCalendar format expects.
                                                            string scontent = @"BEGIN:VCALENDAR" + "\r\n";
                                                            scontent += "VERSION:2.0" + "\r\n";
                                                            // The time zone block is written with no properties.
                                                            scontent += "BEGIN:VTIMEZONE" + "\r\n";
                                                            scontent += "END:VTIMEZONE" + "\r\n";
                                                            scontent += "BEGIN:VEVENT" + "\r\n";
                                                            // Entries from lcategory come first, in the order
                                                            // their pieces were found.
                                                            for (int z = 0; z < sfn.Count; z++)
                                                            {
                                                                // Each collected entry is written as its own
                                                                // CATEGORIES line.
                                                                scontent += @"CATEGORIES:";
                                                                scontent += sfn[z];
                                                                scontent += "\r\n";
                                                            }
                                                            // Each property is written only when its value is
                                                            // non-empty, so a field that was never found leaves
                                                            // no line.
                                                            if (sstart.Length > 0)
                                                            {
                                                                scontent += @"DTSTART:";
                                                                scontent += sstart;
                                                                scontent += "\r\n";
                                                            }
                                                            if (send.Length > 0)
                                                            {
                                                                // When a payload was found, the end value keeps its
                                                                // own time but takes the start's date. The part of
                                                                // sstart before T gives the date (empty if sstart
                                                                // has no T), and send from its T onward gives the
                                                                // time. Example: sstart abcdefghTijkl:00 and send
                                                                // mnopqrstTuvwx:00 give abcdefghTuvwx:00.
                                                                if (slastmodified.Length > 0)
                                                                {
                                                                    // dt1 and dt2 go through their culture-formatted
                                                                    // strings: the text before the first space of one is
                                                                    // joined to the text from the first space of the
                                                                    // other and parsed back. If the current culture
                                                                    // produces text that Convert.ToDateTime cannot read,
                                                                    // the exception skips this entry's whole block.
                                                                    string sd1 = dt1.ToString();
                                                                    int ic = sd1.IndexOf(' ', 0);
                                                                    if (ic != -1) sd1 = sd1.Substring(0, ic);
                                                                    string sd2 = dt2.ToString();
                                                                    ic = sd2.IndexOf(' ', 0);
                                                                    if (ic != -1) sd2 = sd2.Substring(ic, sd2.Length - ic);
                                                                    string ss = sd1 + sd2;
                                                                    dt2 = Convert.ToDateTime(ss);
                                                                    string spd = "";
                                                                    string sp = "";
                                                                    int iy = sstart.IndexOf('T', 0);
                                                                    if (iy != -1) spd = sstart.Substring(0, iy);
                                                                    sp = send;
                                                                    iy = sp.IndexOf('T', 0);
                                                                    if (iy != -1) sp = sp.Remove(0, iy);
                                                                    send = spd + sp;
                                                                }
                                                                scontent += @"DTEND:";
                                                                scontent += send;
                                                                scontent += "\r\n";
                                                            }
                                                            if (ssummary.Length > 0)
                                                            {
                                                                scontent += @"SUMMARY:";
                                                                scontent += ssummary;
                                                                scontent += "\r\n";
                                                            }
                                                            if (sorganizer.Length > 0)
                                                            {
                                                                scontent += @"ORGANIZER:";
                                                                scontent += sorganizer;
                                                                scontent += "\r\n";
                                                            }
                                                            if (scategories.Length > 0)
                                                            {
                                                                scontent += @"CATEGORIES:";
                                                                scontent += scategories;
                                                                scontent += "\r\n";
                                                            }
                                                            // srmail is compared exactly, with case, against
                                                            // four fixed values, and each one selects a fixed
                                                            // string. Any other value still writes the
                                                            // LAST-MODIFIED name with nothing after it.
                                                            if (srmail.Length > 0)
                                                            {
                                                                scontent += @"LAST-MODIFIED:";
                                                                if (srmail == "maildrops") scontent += "342652816.01528:8";
                                                                else if (srmail == "rupmail") scontent += "340229773.02157:2";
                                                                else if (srmail == "T") scontent += "341133613.0244:5";
                                                                else if (srmail == "mybizemail.net") scontent += "342678858.09523:6";
                                                                scontent += "\r\n";
                                                            }
                                                            // The rule text is written exactly as found, with no
                                                            // check of its form.
                                                            if (srrule.Length > 0)
                                                            {
                                                                scontent += @"RRULE:";
                                                                scontent += srrule;
                                                                scontent += "\r\n";
                                                            }
                                                            if (sstatus.Length > 0)
                                                            {
                                                                scontent += @"STATUS:";
                                                                scontent += "\r\n";
                                                            }
                                                            // The attendee line is built only when a payload
                                                            // head was found. Its parameters follow in a fixed
                                                            // order, each only if non-empty. Example: role X,
                                                            // name N and email E give
                                                            // ATTENDEE;ROLE=X;CN=N;EMAIL=E.
                                                            if (susid.Length > 0)
                                                            {
                                                                scontent += @"ATTENDEE;ROLE=";
                                                                scontent += susid;
                                                                if (sCategoriestemail.Length > 0)
                                                                {
                                                                    scontent += @";RSVP=";
                                                                    scontent += sCategoriestemail;
                                                                }
                                                                if (sattendeename.Length > 0)
                                                                {
                                                                    scontent += @";CN=";
                                                                    scontent += sattendeename;
                                                                }
                                                                if (sattendeemail.Length > 0)
                                                                {
                                                                    scontent += @";EMAIL=";
                                                                    scontent += sattendeemail;
                                                                }
                                                                if (sglobaluid.Length > 0)
                                                                {
                                                                    scontent += @";CUTYPE=";
                                                                    scontent += sglobaluid;
                                                                }
                                                                if (sorganizeremail.Length > 0)
                                                                {
                                                                    scontent += @";DIR=";
                                                                    scontent += sorganizeremail;
                                                                }
                                                                scontent += "\r\n";
                                                                // The class belongs to the event, not to the
                                                                // attendee, so it gets its own line.
                                                                if (sclass.Length > 0)
                                                                {
                                                                    scontent += @"CLASS:";
                                                                    scontent += sclass;
                                                                    scontent += "\r\n";
                                                                }
                                                            }
                                                            // The alarm block is written empty, and the closing
                                                            // lines always follow in this order, so each block
                                                            // opened above is closed even when most properties
                                                            // are missing.
                                                            scontent += "BEGIN:VALARM" + "\r\n";
                                                            scontent += "END:VALARM" + "\r\n";
                                                            scontent += "END:VEVENT" + "\r\n";
                                                            scontent += "END:VCALENDAR" + "\r\n";
                                                            // This code only runs when iItemNo is -1, so each
                                                            // block built here goes to the writer.
                                                            if (iItemNo == -1)
                                                            {
                                                                writer.Write(scontent);
                                                                // This Write(string, object) call uses the format
                                                                // overload. The extra argument is never placed
                                                                // because the string contains no {0}, so only the
                                                                // line break is written.
                                                                writer.Write("\r\n", 2);
                                                            }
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
                        // The writer is closed here, or by the catch below when an exception is
                        // thrown before this line.
                        writer.Close();
                    }
                }
                catch
                {
                    if (writer != null) writer.Close();
                }
            }
            catch
            {
            }
        }
    }
}
