/*
 * Reads a task record from a text file, fills caller-supplied subject and date strings, and for
 * one layout also builds an Aspose.Email MapiTask and appends it to the form's mapiTasks
 * collection. Both methods decode the file as UTF-8 and pull values out by chaining Regex.Split
 * calls whose patterns come from GridPainting.StringTable entries. Each chain keeps the text after
 * a key, then the piece after the next separator, then the piece before a closing separator.
 * LoadTasksFromFile picks a layout from a header value and returns a code saying which path ran,
 * while ReadRecordCount converts that same header value to an integer and reads one subject value.
 * Exceptions are swallowed by catch blocks, so callers see only the return value and whatever ref
 * strings were written before the failure.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        #region CALENDAR PROCESSING

        /// <summary>
        /// Returns 8 after the first layout fills the three ref strings, 15 after the second layout
        /// reaches mapiTasks.Add, and 0 when the file is missing, the header matches neither entry,
        /// or an exception escapes the inner try blocks. The ref strings are both input and output.
        /// The second layout uses their current values, including ones it has just overwritten, and
        /// falls back to scanned block values only where a string is still empty.
        /// </summary>
        private int LoadTasksFromFile(string sPath, ref string sSubject,
            ref string sStartDate, ref string sEndDate)
        {
            // Any exception not caught by an inner try lands here and the method returns 0, so ref
            // strings written before the throw keep their new values.
            try
            {
                // A missing file skips all parsing, returns 0 and leaves the ref strings
                // untouched.
                if (System.IO.File.Exists(sPath))
                {
                    byte[] bytes = System.IO.File.ReadAllBytes(sPath);
                    // Every later search runs over this one decoded string. The keyed lookups and
                    // marker searches all restart from the beginning of fileText rather than from
                    // the header position.
                    string fileText = System.Text.Encoding.UTF8.GetString(bytes);

                    // Each StringTable entry passed to Regex.Split is used as a regular expression
                    // pattern, not literal text. If the pattern is absent, Split returns a single
                    // element, so reading parts[1] below throws and the method-level catch returns
                    // 0.
                    string[] parts = System.Text.RegularExpressions.Regex.Split(fileText, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9694));

                    if (parts.Length > 0)
                    {
                        // Only the text after the first match is kept. Later matches stay inside
                        // body and are cut away by the next two splits.
                        string body = parts[1];

                        // The header value lies after the next match of entry 9703. Piece 0, the
                        // text between the key and that separator, is discarded.
                        parts = System.Text.RegularExpressions.Regex.Split(body, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9703));

                        if (parts.Length > 1)
                        {
                            string body2 = parts[1];
                            // Keeping piece 0 after splitting on entry 9706 ends the value at the
                            // next closing separator, or at the end of the text if none follows.
                            // This key, separator and closer chain recurs for every keyed value in
                            // both methods.
                            parts = System.Text.RegularExpressions.Regex.Split(body2, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9706));

                            if (parts.Length > 0)
                            {
                                // The header value chooses the layout. Entry 9709 leads to the
                                // fill-only path returning 8, entry 9749 to the task-building path
                                // returning 15, and any other value falls through to return 0.
                                if (parts[0] == GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9709))
                                {
                                    string separator = string.Empty;

                                    // Pass 0 reads key entry 9712 into sSubject, pass 1 key entry
                                    // 9727 into sStartDate, and pass 2 key entry 9736 into
                                    // sEndDate. A key that is absent leaves its ref string
                                    // unchanged.
                                    for (int i = 0; i < 3; i++)
                                    {
                                        if (i == 0) separator = GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9712);
                                        else if (i == 1) separator = GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9727);
                                        else if (i == 2) separator = GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9736);

                                        // Each key is searched in the whole fileText, so the order
                                        // of the keys in the file does not matter.
                                        parts = System.Text.RegularExpressions.Regex.Split(fileText, separator);

                                        if (parts.Length > 1)
                                        {
                                            body = parts[1];
                                            parts = System.Text.RegularExpressions.Regex.Split(body, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9703));

                                            if (parts.Length > 1)
                                            {
                                                body2 = parts[1];
                                                parts = System.Text.RegularExpressions.Regex.Split(body2, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9706));

                                                if (parts.Length > 0)
                                                {
                                                    string resultValue = parts[0];
                                                    // A value with a double quote at both ends loses one
                                                    // character from each end, so the five characters
                                                    // "abc" become abc. A value quoted on one side only
                                                    // is kept as it is. An empty value makes
                                                    // resultValue[0] throw, and the method-level catch
                                                    // returns 0 with earlier ref values already written.
                                                    if (resultValue[0] == '"')
                                                        if (resultValue[resultValue.Length - 1] == '"')
                                                        {
                                                            resultValue = resultValue.Remove(0, 1);
                                                            resultValue = resultValue.Remove(resultValue.Length - 1, 1);
                                                        }

                                                    if (i == 0)
                                                        sSubject = resultValue;
                                                    else if (i == 1)
                                                        sStartDate = resultValue;
                                                    else if (i == 2)
                                                        sEndDate = resultValue;
                                                }
                                            }
                                        }
                                    }

                                    // This layout never touches mapiTasks, so the caller gets only
                                    // the three strings.
                                    return 8;
                                }
                                else if (parts[0] == GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9749))
                                {
                                    // lastUpdateSeconds holds a count of seconds as text and later
                                    // sets task.LastUpdate. It stays empty when key entry 9754 is
                                    // not found.
                                    string lastUpdateSeconds = string.Empty;
                                    string key = string.Empty;

                                    // Both passes reuse the same extraction chain. Key entry 9712
                                    // writes sSubject directly, and key entry 9754 fills
                                    // lastUpdateSeconds.
                                    for (int i = 0; i < 2; i++)
                                    {
                                        if (i == 0) key = GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9712);
                                        else if (i == 1) key = GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9754);

                                        parts = System.Text.RegularExpressions.Regex.Split(fileText, key);

                                        if (parts.Length > 1)
                                        {
                                            body = parts[1];
                                            parts = System.Text.RegularExpressions.Regex.Split(body, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9703));

                                            if (parts.Length > 1)
                                            {
                                                body2 = parts[1];
                                                parts = System.Text.RegularExpressions.Regex.Split(body2, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9706));

                                                if (parts.Length > 0)
                                                {
                                                    string resultValue = parts[0];
                                                    // Quotes are stripped as in the first layout. An
                                                    // empty value throws here and ends the method with
                                                    // 0.
                                                    if (resultValue[0] == '"')
                                                        if (resultValue[resultValue.Length - 1] == '"')
                                                        {
                                                            resultValue = resultValue.Remove(0, 1);
                                                            resultValue = resultValue.Remove(resultValue.Length - 1, 1);
                                                        }

                                                    if (i == 0) sSubject = resultValue;
                                                    else if (i == 1) lastUpdateSeconds = resultValue;
                                                }
                                            }
                                        }
                                    }

                                    // Start Day
                                    int markerIndex = fileText.IndexOf(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9777), 0);
                                    // The date is read by position, not by splitting: it is the
                                    // eight characters starting 16 past the start of the marker
                                    // match. For a marker at index 100 that is characters 116
                                    // through 123, so the text must hold at least 124 characters
                                    // or Substring throws and the method returns 0.
                                    if (markerIndex != -1) sStartDate = fileText.Substring(markerIndex + 16, 8);

                                    // End Day
                                    markerIndex = fileText.IndexOf(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9810), 0);
                                    // The same fixed offset and length are used for the end date.
                                    if (markerIndex != -1) sEndDate = fileText.Substring(markerIndex + 16, 8);

                                    // Entry 9843 marks the block of length-prefixed fields scanned
                                    // below. Without it, the else branch builds the task straight
                                    // from the ref strings.
                                    parts = System.Text.RegularExpressions.Regex.Split(fileText, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9843));

                                    if (parts.Length > 1)
                                    {
                                        // Each flag makes its field first-match-wins. Once a flag
                                        // is set, later tokens with the same prefix are ignored.
                                        bool boolBodyChek = false, boolProgressChek = false, boolStartDayChek = false, boolStatusChek = false,
                                            boolReminderChek = false, boolDueDayChek = false, boolCompletedDayChek = false, boolSubjectChek = false;

                                        // Results start as empty strings, and the code after the
                                        // loop treats an empty result as not found.
                                        string resultBody = string.Empty, resultProgress = string.Empty, resultDtStart = string.Empty,
                                            resultSubject = string.Empty, resultStatus = string.Empty, resultDtDue = string.Empty, resultDTCompleted = string.Empty,
                                            resultCompletedTime = string.Empty, resultBaseDueDate = string.Empty;

                                        int sIndex;
                                        string line;
                                        int outvalue;

                                        // Only the text after the first block marker is scanned. A
                                        // matched token at index i is read together with the token
                                        // at i + 1, and the date fields may fall back to i + 2.
                                        body = parts[1];

                                        parts = System.Text.RegularExpressions.Regex.Split(body, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9703));

                                        // The loop starts at 1 because piece 0 is the text before
                                        // the first separator. Each iteration has its own try, so
                                        // a token that throws is skipped and the scan goes on.
                                        // This includes a token at the end of the array, whose
                                        // parts[i + 1] does not exist.
                                        for (int i = 1; i < parts.Length; i++)
                                        {
                                            try
                                            {
                                                // These flags record whether characters 1, 2 and 6
                                                // of the token are digits. Subject and reminder need
                                                // the first flag, the three date fields need the
                                                // second, and status needs the third, each in
                                                // addition to its prefix match.
                                                bool numParamChek = false, numParam2Chek = false, numParam3Chek = false;
                                                // A token shorter than two characters throws here,
                                                // and the iteration's catch skips the whole token.
                                                line = parts[i].Substring(1, 1);
                                                if (int.TryParse(line.Trim(), out outvalue)) numParamChek = true;
                                                try
                                                {
                                                    // A token of exactly two characters passes this
                                                    // check but throws on Substring(2, 1). Its own catch
                                                    // leaves numParam2Chek false and the token is still
                                                    // tested below.
                                                    if (parts[i].Length >= 2)
                                                    {
                                                        line = parts[i].Substring(2, 1);
                                                        if (int.TryParse(line.Trim(), out outvalue)) numParam2Chek = true;
                                                    }                                                   
                                                }
                                                catch { }

                                                try
                                                {
                                                    // A token of exactly six characters likewise throws
                                                    // here and leaves numParam3Chek false without
                                                    // abandoning the token.
                                                    if (parts[i].Length >= 6)
                                                    {
                                                        line = parts[i].Substring(6, 1);
                                                        if (int.TryParse(line.Trim(), out outvalue)) numParam3Chek = true;
                                                    }
                                                }
                                                catch { }

                                                // The body test is a separate if, outside the
                                                // else-if chain below, so one token can set the body
                                                // and still be tested against the other prefixes. It
                                                // needs the token to start with entry 9858 but not
                                                // with entry 9867.
                                                if (parts[i].IndexOf(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9858), 0) == 0)
                                                    if (parts[i].IndexOf(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9867), 0) != 0)
                                                        if (!boolBodyChek)
                                                        {
                                                            // Removing the prefix leaves the length text. If
                                                            // that text does not parse, sIndex stays 0 and an
                                                            // empty body is stored with the flag set. A
                                                            // remainder of 12 with a 20-character next token
                                                            // stores that token's first 12 characters. A next
                                                            // token of 12 characters or fewer stores nothing and
                                                            // leaves the flag clear, so a later token can try
                                                            // again.
                                                            line = parts[i].Replace(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9858), "");
                                                            sIndex = 0; int.TryParse(line, out sIndex);
                                                            if (sIndex < parts[i + 1].Length)
                                                            {
                                                                resultBody = parts[i + 1].Substring(0, sIndex);
                                                                boolBodyChek = true;
                                                            }
                                                        }

                                                // Progress uses the same length rule and heads the
                                                // else-if chain. A token matching it is not tested
                                                // against the subject, date, reminder or status
                                                // prefixes.
                                                if (parts[i].IndexOf(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9878), 0) == 0 && !boolProgressChek)
                                                {
                                                    line = parts[i].Replace(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9878), "");
                                                    sIndex = 0; int.TryParse(line, out sIndex);
                                                    if (sIndex < parts[i + 1].Length)
                                                    {
                                                        resultProgress = parts[i + 1].Substring(0, sIndex);
                                                        boolProgressChek = true;
                                                    }
                                                }
                                                else if (parts[i].IndexOf(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9895), 0) == 0 && numParamChek != false && !boolSubjectChek)
                                                {
                                                    // Subject needs a digit at character 1 of the token
                                                    // and keeps the first sIndex characters of the next
                                                    // token, under the same length rule.
                                                    line = parts[i].Replace(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9895), "");
                                                    sIndex = 0; int.TryParse(line, out sIndex);
                                                    if (sIndex < parts[i + 1].Length)
                                                    {
                                                        resultSubject = parts[i + 1].Substring(0, sIndex);
                                                        boolSubjectChek = true;
                                                    }
                                                }
                                                else if (parts[i].IndexOf(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9898), 0) == 0 && numParam2Chek != false && !boolStartDayChek)
                                                {
                                                    // For the dates, the parsed number only picks the
                                                    // source token. The first eight characters come from
                                                    // parts[i + 1] when the number is smaller than that
                                                    // token's length, and from parts[i + 2] otherwise.
                                                    // Either way the flag is set, and a source shorter
                                                    // than eight characters throws and skips the token.
                                                    line = parts[i].Replace(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9898), "");
                                                    sIndex = 0; int.TryParse(line, out sIndex);
                                                    if (sIndex < parts[i + 1].Length)
                                                    {
                                                        resultDtStart = parts[i + 1].Substring(0, 8);
                                                        boolStartDayChek = true;
                                                    }
                                                    else
                                                    {
                                                        resultDtStart = parts[i + 2].Substring(0, 8);
                                                        boolStartDayChek = true;
                                                    }
                                                }
                                                else if (parts[i].IndexOf(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9903), 0) == 0 && numParam2Chek != false && !boolDueDayChek)
                                                {
                                                    // The due date follows the start-date rule exactly,
                                                    // including the parts[i + 2] fallback.
                                                    line = parts[i].Replace(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9903), "");
                                                    sIndex = 0; int.TryParse(line, out sIndex);

                                                    if (sIndex < parts[i + 1].Length)
                                                    {
                                                        resultDtDue = parts[i + 1].Substring(0, 8);
                                                        boolDueDayChek = true;
                                                    }
                                                    else
                                                    {
                                                        resultDtDue = parts[i + 2].Substring(0, 8);
                                                        boolDueDayChek = true;
                                                    }
                                                }
                                                else if (parts[i].IndexOf(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9908), 0) == 0 && numParam2Chek != false && !boolCompletedDayChek)
                                                {
                                                    // Completion also reads a four-character time from
                                                    // characters 9 to 12 of the same source token, so
                                                    // that token must hold at least 13 characters. A
                                                    // source of ABCDEFGHXIJKL gives the date ABCDEFGH
                                                    // and the time IJKL, which then gets entry 9913
                                                    // appended.
                                                    line = parts[i].Replace(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9908), "");
                                                    sIndex = 0; int.TryParse(line, out sIndex);
                                                    if (sIndex < parts[i + 1].Length)
                                                    {
                                                        resultDTCompleted = parts[i + 1].Substring(0, 8);
                                                        resultCompletedTime = parts[i + 1].Substring(9, 4);
                                                        resultCompletedTime += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9913);
                                                        boolCompletedDayChek = true;
                                                    }
                                                    else
                                                    {
                                                        resultDTCompleted = parts[i + 2].Substring(0, 8);
                                                        resultCompletedTime = parts[i + 2].Substring(9, 4);
                                                        resultCompletedTime += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9913);
                                                        boolCompletedDayChek = true;
                                                    }

                                                    // resultBaseDueDate joins the eight date characters,
                                                    // entry 9918, and the time with its suffix. It is
                                                    // set only in this branch and later drives the
                                                    // reminder string.
                                                    resultBaseDueDate = resultDTCompleted + GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9918) + resultCompletedTime;
                                                }
                                                else if (parts[i].IndexOf(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9921), 0) == 0 && numParamChek != false && !boolReminderChek)
                                                {
                                                    line = parts[i].Replace(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9924), "");
                                                    sIndex = 0; int.TryParse(line, out sIndex);
                                                    // The reminder follows the same length rule. Setting
                                                    // boolReminderChek makes later reminder tokens skip
                                                    // this branch.
                                                    if (sIndex < parts[i + 1].Length)
                                                    {
                                                        string resultReminder = parts[i + 1].Substring(0, sIndex);
                                                        boolReminderChek = true;
                                                    }
                                                }
                                                else if (parts[i].IndexOf(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9927), 0) == 0)
                                                {
                                                    // The prefix test sits outside the digit test, so a
                                                    // status token without a digit at character 6 is
                                                    // matched here but does nothing.
                                                    if (numParam3Chek != false && !boolStatusChek)
                                                    {
                                                        line = parts[i].Replace(GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9927), "");
                                                        sIndex = 0; int.TryParse(line, out sIndex);
                                                        if (sIndex < parts[i + 1].Length)
                                                        {
                                                            resultStatus = parts[i + 1].Substring(0, sIndex);
                                                            boolStatusChek = true;
                                                        }
                                                    }
                                                }
                                            }
                                            catch { }
                                        }
                                        // Values already in the ref strings win. A parsed block
                                        // value is used only when the ref subject or date is still
                                        // empty, and the ref strings themselves are not updated
                                        // from the block.
                                        string subjectString = sSubject;
                                        if (subjectString.Length == 0)
                                            if (resultSubject.Length > 0)
                                                subjectString = resultSubject;

                                        string dtStartString = sStartDate, dtDueString = sEndDate;

                                        if (sStartDate.Length == 0)
                                            if (resultDtStart.Length > 0)
                                                dtStartString = resultDtStart;

                                        if (sEndDate.Length == 0)
                                            if (resultDtDue.Length > 0)
                                                dtDueString = resultDtDue;

                                        // The start string must have at least eight characters.
                                        // They are read as four, two and two characters and
                                        // rejoined with entry 136 between them and entry 9940
                                        // after them, so ABCDEFGH gives the pieces ABCD, EF and
                                        // GH. A shorter string throws and the method returns 0
                                        // with no task added.
                                        string startDateStr = dtStartString.Substring(0, 4);
                                        startDateStr += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(136);
                                        startDateStr += dtStartString.Substring(4, 2);
                                        startDateStr += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(136);
                                        startDateStr += dtStartString.Substring(6, 2);
                                        startDateStr += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9940);

                                        // The due string goes through the same split and join, so
                                        // it also needs eight characters.
                                        string dtDueDateStr = dtDueString.Substring(0, 4);
                                        dtDueDateStr += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(136);
                                        dtDueDateStr += dtDueString.Substring(4, 2);
                                        dtDueDateStr += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(136);
                                        dtDueDateStr += dtDueString.Substring(6, 2);
                                        dtDueDateStr += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9940);

                                        // dtAlarm stays empty unless a completion field was found,
                                        // and then the reminder time is not set.
                                        string dtAlarm = string.Empty;

                                        try
                                        {
                                            if (boolCompletedDayChek)
                                            {
                                                // The alarm string reads resultBaseDueDate by
                                                // position: characters 0 to 7 as the date in three
                                                // pieces, then two-character pieces at 9, 11 and 13.
                                                // Reading 13 through 14 needs at least 15
                                                // characters. If a read throws, the catch keeps the
                                                // partly built dtAlarm, and the guarded conversion
                                                // below decides whether it is used.
                                                dtAlarm = resultBaseDueDate.Substring(0, 4);
                                                dtAlarm += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(136);
                                                dtAlarm += resultBaseDueDate.Substring(4, 2);
                                                dtAlarm += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(136);
                                                dtAlarm += resultBaseDueDate.Substring(6, 2);
                                                dtAlarm += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(72);
                                                dtAlarm += resultBaseDueDate.Substring(9, 2);
                                                dtAlarm += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9703);
                                                dtAlarm += resultBaseDueDate.Substring(11, 2);
                                                dtAlarm += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9703);
                                                dtAlarm += resultBaseDueDate.Substring(13, 2);
                                            }
                                        }
                                        catch { }

                                        // These conversions are outside any inner try. Text that
                                        // Convert.ToDateTime cannot parse ends the method with 0,
                                        // and nothing is added.
                                        DateTime startDt = Convert.ToDateTime(startDateStr);
                                        DateTime endDt = Convert.ToDateTime(dtDueDateStr);

                                        Aspose.Email.Outlook.MapiTask task = null;

                                        try
                                        {
                                            // The local UTC offset is taken once at DateTime.Now,
                                            // not at each date, and added to both dates before the
                                            // task is created. With an offset of two hours, a
                                            // start at midnight becomes 02:00.
                                            TimeZone time_zone = TimeZone.CurrentTimeZone;
                                            TimeSpan ts = time_zone.GetUtcOffset(DateTime.Now);

                                            DateTime dtStartDt = startDt.Add(ts);
                                            DateTime dtEndDt = endDt.Add(ts);

                                            // The task gets the chosen subject, an empty string as
                                            // its second argument, and the shifted dates. If
                                            // construction throws, task stays null.
                                            task = new Aspose.Email.Outlook.MapiTask(subjectString, string.Empty, dtStartDt, dtEndDt);
                                        }
                                        catch { }

                                        // Conversion and assignment share one try, so an alarm
                                        // string that cannot be parsed leaves ReminderTime
                                        // unassigned.
                                        if (dtAlarm.Length > 0)
                                        {
                                            try
                                            {
                                                DateTime dtmAlarm = Convert.ToDateTime(dtAlarm);
                                                task.ReminderTime = dtmAlarm;
                                            }
                                            catch { }
                                        }

                                        if (lastUpdateSeconds.Length > 0)
                                        {
                                            try
                                            {
                                                // lastUpdateSeconds counts seconds after the Unix
                                                // epoch built here. A value of 86400 gives one day
                                                // after it, and fractional seconds are accepted
                                                // because the text is converted as a double.
                                                DateTime baseDateLast = new DateTime(1970, 01, 01);
                                                double seconds = Convert.ToDouble(lastUpdateSeconds);
                                                DateTime lastModified = baseDateLast.AddSeconds(seconds);
                                                task.LastUpdate = lastModified;
                                            }
                                            catch { }
                                        }

                                        // The progress text must convert to a 16-bit integer, so
                                        // 50 sets PercentComplete to 50. Text that cannot be
                                        // converted leaves it unset.
                                        if (boolProgressChek)
                                            try
                                            {
                                                task.PercentComplete = Convert.ToInt16(resultProgress);
                                            }
                                            catch { }

                                        // An empty body is skipped, so a zero-length body field
                                        // does not overwrite the task body.
                                        if (resultBody.Length > 0) task.Body = resultBody;

                                        // The status text is compared against five table entries,
                                        // each mapped to one MapiTaskStatus value. Text matching
                                        // none of them leaves Status unassigned.
                                        if (resultStatus.Length > 0)
                                        {
                                            if (resultStatus == GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9959)) task.Status = Aspose.Email.Outlook.MapiTaskStatus.InProgress;
                                            else if (resultStatus == GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9968)) task.Status = Aspose.Email.Outlook.MapiTaskStatus.Complete;
                                            else if (resultStatus == GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9977)) task.Status = Aspose.Email.Outlook.MapiTaskStatus.Waiting;
                                            else if (resultStatus == GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9992)) task.Status = Aspose.Email.Outlook.MapiTaskStatus.NotStarted;
                                            else if (resultStatus == GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(10001)) task.Status = Aspose.Email.Outlook.MapiTaskStatus.Deferred;
                                        }

                                        // The task is appended after all optional properties are
                                        // set. This is the only place on the block path that adds
                                        // to mapiTasks.
                                        mapiTasks.Add(task);
                                    }
                                    else
                                    {
                                        // Without the block marker, the ref strings must already
                                        // hold text Convert.ToDateTime accepts, and no time-zone
                                        // offset is added on this path. A failed conversion ends
                                        // the method with 0 and adds nothing.
                                        DateTime startDt = Convert.ToDateTime(sStartDate);
                                        DateTime endDt = Convert.ToDateTime(sEndDate);

                                        Aspose.Email.Outlook.MapiTask task = new Aspose.Email.Outlook.MapiTask(sSubject, string.Empty, startDt, endDt);
                                        mapiTasks.Add(task);
                                    }
                                    // Reached after either task path, so 15 means mapiTasks.Add
                                    // was called.
                                    return 0x0F;
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            // Reached when the file is missing, the header matches neither entry, a split yields
            // too few pieces, or an exception reached the outer catch.
            return 0;
        }
        #endregion

        /// <summary>
        /// Returns the header value converted to an integer, or 0 if the file is missing or that
        /// value cannot be read or converted. Separately, it reads a value after key entry 9727
        /// that may be quoted or wrapped in slashes. sSubject changes only when that value is
        /// non-empty before slash trimming and no step throws.
        /// </summary>
        private int ReadRecordCount(string sPath, ref string sSubject)
        {
            // Defaults to 0, which is also the result when the header cannot be found or
            // converted.
            int recordCount = 0;

            try
            {
                if (System.IO.File.Exists(sPath))
                {
                    byte[] bytes = System.IO.File.ReadAllBytes(sPath);
                    string objectText = System.Text.Encoding.UTF8.GetString(bytes);

                    // The two extractions have separate catch blocks, so a failure reading the
                    // header does not stop the subject from being read, and the reverse also
                    // holds.
                    try
                    {
                        // This is the same header chain as in LoadTasksFromFile. If the key is
                        // absent, parts[1] throws and recordCount stays 0.
                        string[] parts = System.Text.RegularExpressions.Regex.Split(objectText, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9694));
                        if (parts.Length > 0)
                        {
                            string body = parts[1];
                            parts = System.Text.RegularExpressions.Regex.Split(body, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9703));

                            if (parts.Length > 1)
                            {
                                string body2 = parts[1];
                                parts = System.Text.RegularExpressions.Regex.Split(body2, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9706));

                                if (parts.Length > 0)
                                {
                                    // Non-numeric text makes Convert.ToInt32 throw, and the catch
                                    // keeps the count at 0.
                                    recordCount = Convert.ToInt32(parts[0]);
                                }
                            }
                        }
                    }
                    catch { }

                    try
                    {
                        // All pieces after the closing-separator split are kept, not just piece 0,
                        // so that a quoted value containing the closing separator can be rebuilt
                        // below.
                        string[] parts = System.Text.RegularExpressions.Regex.Split(objectText, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9727));
                        if (parts.Length > 0)
                        {
                            string afterKey = parts[1];
                            parts = System.Text.RegularExpressions.Regex.Split(afterKey, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9703));

                            if (parts.Length > 1)
                            {
                                string body = parts[1];
                                parts = System.Text.RegularExpressions.Regex.Split(body, GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9706));

                                if (parts.Length > 0)
                                {
                                    string lastPiece = string.Empty;
                                    string subjectValue = parts[0];
                                    // serCount is the number of closing-separator matches found
                                    // after the value's start. More than one means the closing
                                    // separator also appeared inside the quoted value, whose last
                                    // piece is then the one before the closing separator.
                                    int serCount = parts.Length - 1;

                                    if (serCount > 1)  lastPiece = parts[serCount - 1];
                                    else lastPiece = parts[0];

                                    // Unwrapping needs a quote at the start of the value and at
                                    // the end of lastPiece. With serCount 1, the five characters
                                    // "abc" become abc. With serCount 0, meaning no closing
                                    // separator followed, the else path starts from an empty
                                    // string, its final Remove throws, and the catch leaves
                                    // sSubject unchanged. A value without both quotes is used as
                                    // it was extracted.
                                    if (subjectValue[0] == '"')
                                        if (lastPiece[lastPiece.Length - 1] == '"')
                                            if (serCount == 1)
                                            {
                                                subjectValue = subjectValue.Remove(0, 1);
                                                subjectValue = subjectValue.Remove(subjectValue.Length - 1, 1);
                                            }
                                            else
                                            {
                                                string joinedValue = string.Empty;

                                                // Pieces 0 to serCount-1 are joined with the
                                                // separators that split them. The first piece enters
                                                // without its leading quote, and the closing quote is
                                                // removed afterwards.
                                                for(int index = 0; index < serCount; index++)
                                                {
                                                    if (index > 0)
                                                        joinedValue += GridPainting.StringTable.ca66aca5fe5ad8bc6dad8b860ae278f76(9706);
                                                    joinedValue += parts[index];

                                                    // At index 0, the piece just appended is replaced by
                                                    // subjectValue without its opening quote, since
                                                    // subjectValue equals parts[0]. For the pieces "a
                                                    // and b" with serCount 2, joinedValue becomes a,
                                                    // then a followed by entry 9706 and b", and the
                                                    // Remove below drops the closing quote.
                                                    if (index == 0)
                                                        joinedValue = subjectValue.Remove(0, 1);
                                                }

                                                // The closing quote is always the last character
                                                // here, because lastPiece, which ends the joined
                                                // text, was checked to end with one.
                                                joinedValue = joinedValue.Remove(joinedValue.Length - 1, 1);
                                                subjectValue = joinedValue;
                                            }

                                    // One leading slash and one trailing slash are dropped. A
                                    // value of a single slash becomes empty after the first
                                    // Remove, so the trailing check throws and sSubject is not
                                    // assigned.
                                    if(subjectValue.Length > 0)
                                    {
                                        if (subjectValue[0] == '/') subjectValue = subjectValue.Remove(0, 1);
                                        if (subjectValue[subjectValue.Length - 1] == '/') subjectValue = subjectValue.Remove(subjectValue.Length - 1, 1);
                                        sSubject = subjectValue;
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }

            // The count is returned whether or not sSubject was set.
            return recordCount;
        }
    }
}
