/*
 * Pulls task data out of a UTF-8 text export of an Outlook item by cutting the whole file apart at
 * fixed markers, then at '#' and '>' characters, and reading the piece that lands in a given slot.
 * ReadFileHeader fetches a number after the "<subject>" marker and a subject string after "Subject
 * hex:", each in its own try block, so one can fail while the other still succeeds. ImportTasks
 * reads the item's message class after "<Summary>". Depending on that class, it either hands back
 * raw subject and date strings or builds an Aspose.Email MapiTask and appends it to the form's
 * mapiTasks list. Both methods swallow every exception, so a missing marker or a malformed value
 * shows up only as a default result: 0 from either method, or a ref argument left as the caller
 * passed it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Media;

using System.Diagnostics;

using System.IO;
using Aspose.Email.Outlook;



using Aspose.Email;

namespace QuadeRio
{
    public partial class Wizard : Form
    {

        #region Tasks
        /// <summary>
        /// Returns the integer found between the first and second '#' after "&lt;subject&gt;", cut
        /// at its first '&gt;'. For example, "&lt;subject&gt;x#42&gt;..." splits into "x" and
        /// "42&gt;...", then into "42", giving 42. It also writes the text found after "Subject
        /// hex:" into f_subject. f_subject is assigned only when a non-empty subject is found, so
        /// otherwise the caller's value stays.
        /// </summary>
        private int ReadFileHeader(string f_filename, ref string f_subject)
        {

            // Stays 0 unless the whole "<subject>" chain parses, so a result of 0 means either
            // "not found" or a literal 0 in the file.
            int return_value = 0;

            try
            {

                // A missing file skips all parsing: the result is 0 and f_subject is untouched.
                if (File.Exists(f_filename))
                {
                    byte[] data = File.ReadAllBytes(f_filename);
                    // The markers are searched in the decoded text with Regex.Split, so they are
                    // treated as regular expressions; the ones used here contain no characters
                    // with special meaning.
                    string richdata = System.Text.Encoding.UTF8.GetString(data);

                    try
                    {
                        // Split always returns at least one element, so the Length > 0 test always
                        // passes. When the marker is absent, substrings[1] throws
                        // IndexOutOfRangeException, and the empty catch leaves return_value at 0.
                        string[] substrings = System.Text.RegularExpressions.Regex.Split(richdata, "<subject>");
                        if (substrings.Length > 0)
                        {
                            string str_1 = substrings[1];
                            // Splitting on '#' and taking element 1 keeps only the text between
                            // the first and second '#' after the marker.
                            substrings = System.Text.RegularExpressions.Regex.Split(str_1, "#");
                            if (substrings.Length > 1)
                            {
                                string str_2 = substrings[1];

                                substrings = System.Text.RegularExpressions.Regex.Split(str_2, ">");
                                // Non-numeric text such as "4a" makes Convert.ToInt32 throw; the
                                // catch below leaves return_value at 0.
                                if (substrings.Length > 0) return_value = Convert.ToInt32(substrings[0]);
                            }



                        }
                    }
                    catch
                    {

                    }

                    // Runs even when the "<subject>" block failed, because it has its own try.
                    try
                    {
                        // Uses the same slotting as the number above: the subject candidate is the
                        // text between the first and second '#' after "Subject hex:", then cut at
                        // each '>'.
                        string[] substrings = System.Text.RegularExpressions.Regex.Split(richdata, "Subject hex:");
                        if (substrings.Length > 0)
                        {
                            string str_1 = substrings[1];
                            substrings = System.Text.RegularExpressions.Regex.Split(str_1, "#");
                            if (substrings.Length > 1)
                            {
                                string str_2 = substrings[1];
                                substrings = System.Text.RegularExpressions.Regex.Split(str_2, ">");
                                if (substrings.Length > 0)
                                {
                                    string str_3 = string.Empty;
                                    // strSub begins as the text before the first '>'. If the
                                    // subject is quoted and itself holds '>', this is only its
                                    // first fragment.
                                    string strSub = substrings[0];
                                    // A ">" inside the subject splits it into several pieces before
                                    // the closing ">". In that case the last quote is checked on the
                                    // piece before the closing one.
                                    int numberOfSplits = substrings.Length - 1;

                                    // For the segment "\"a>b\">rest", the pieces are "\"a", "b\""
                                    // and "rest". numberOfSplits is 2, so str_3 is "b\"", the
                                    // piece that carries the closing quote.
                                    if (numberOfSplits > 1)
                                        str_3 = substrings[numberOfSplits - 1];
                                    else
                                        str_3 = substrings[0];

                                    // The surrounding quotes are trimmed only when strSub starts
                                    // with '"' and str_3 ends with one. An empty strSub makes
                                    // strSub[0] throw, and the catch leaves f_subject unchanged.
                                    if (strSub[0] == '"')
                                        if (str_3[str_3.Length - 1] == '"')
                                            if (numberOfSplits == 1)
                                            {

                                                // Single-piece case: "\"abc\"" becomes "abc".
                                                strSub = strSub.Remove(0, 1);
                                                strSub = strSub.Remove(strSub.Length - 1, 1);
                                            }
                                            else
                                            {
                                                string str_temp = string.Empty;
                                                // This loop rejoins the pieces, with the ">" between
                                                // them, into the quoted subject. The first piece is
                                                // rebuilt without its opening quote.
                                                for (int i = 0; i < numberOfSplits; i++)
                                                {
                                                    if (i > 0)
                                                        str_temp += ">";
                                                    str_temp += substrings[i];

                                                    // Overwriting after the append works because, at i
                                                    // == 0, str_temp equals substrings[0], which is also
                                                    // strSub. The result is that piece minus its leading
                                                    // quote.
                                                    if (i == 0)
                                                        str_temp = strSub.Remove(0, 1);
                                                }
                                                // Removes the closing quote carried by the last
                                                // joined piece.
                                                str_temp = str_temp.Remove(str_temp.Length - 1, 1);
                                                strSub = str_temp;


                                            }

                                    // Quotes come off first, then one leading and one trailing
                                    // '/'. For example, "\"/abc/\">" gives the single piece
                                    // "\"/abc/\"", which becomes "/abc/" and then "abc".
                                    if (strSub.Length > 0)
                                    {
                                        if (strSub[0] == '/')
                                            strSub = strSub.Remove(0, 1);
                                        if (strSub[strSub.Length - 1] == '/')
                                            strSub = strSub.Remove(strSub.Length - 1);

                                        // Reached only with a non-empty candidate; a subject
                                        // written as empty quotes trims to "" and leaves f_subject
                                        // as it was.
                                        f_subject = strSub;
                                    }

                                }
                            }



                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {

            }

            // The header number is returned whether or not a subject was found, since the two
            // blocks do not affect each other.
            return return_value;
        }


        /// <summary>
        /// Classifies the item by the text between the first and second '#' after
        /// "&lt;Summary&gt;", cut at its first '&gt;'. It returns 8 for "IPM.Task" and 15 for
        /// "IPM.Activity". It returns 0 for any other class, a missing file or any exception. The
        /// ref arguments are written as soon as each value is found, so they can be partly filled
        /// even when 0 is returned.
        /// </summary>
        private int ImportTasks(string f_filename, ref string prr_sSubject, ref string prr_sStartDate,
            ref string prr_sDueDate)
        {



            // Any exception below, date parsing included, lands in the final catch and yields 0.
            // Because mapiTasks.Add is the last step before returning 15, a failure never leaves a
            // half-built task in the list.
            try
            {
                if (File.Exists(f_filename))
                {
                    byte[] data = File.ReadAllBytes(f_filename);
                    string richdata = System.Text.Encoding.UTF8.GetString(data);

                    // As in ReadFileHeader, an absent "<Summary>" makes substrings[1] throw, and
                    // the method returns 0.
                    string[] substrings = System.Text.RegularExpressions.Regex.Split(richdata, "<Summary>");
                    if (substrings.Length > 0)
                    {
                        String str_1 = substrings[1];
                        substrings = System.Text.RegularExpressions.Regex.Split(str_1, "#");
                        // If no '#' follows "<Summary>", neither class branch runs and the method
                        // falls through to return 0.
                        if (substrings.Length > 1)
                        {
                            String str_2 = substrings[1];
                            substrings = System.Text.RegularExpressions.Regex.Split(str_2, ">");
                            // The class must match exactly, because no trimming or quote removal
                            // is done on it.
                            if (substrings[0] == "IPM.Task")
                            {
                                // Pass k reads the values after the WI D="0036", "0037" and "003A"
                                // markers into the subject, start date and due date. Each marker
                                // is searched in the whole file, not only after "<Summary>".
                                for (int k = 0; k < 3; k++)
                                {

                                    string strString = string.Empty;
                                    // For k == 0 the following if/else chain matches neither 1 nor
                                    // 2, so strString keeps the 0036 marker.
                                    if (k == 0)
                                        strString = "<WI D=\"0036\">";
                                    if (k == 1)
                                        strString = "<WI D=\"0037\">";
                                    else
                                        if (k == 2)
                                            strString = "<WI D=\"003A\">";


                                    // An absent marker leaves Length at 1, and the matching ref
                                    // argument keeps the caller's value.
                                    substrings = System.Text.RegularExpressions.Regex.Split(richdata, strString);
                                    if (substrings.Length > 1)
                                    {
                                        str_1 = substrings[1];
                                        substrings = System.Text.RegularExpressions.Regex.Split(str_1, "#");
                                        if (substrings.Length > 1)
                                        {
                                            String str_3 = substrings[1];
                                            substrings = System.Text.RegularExpressions.Regex.Split(str_3, ">");
                                            if (substrings.Length > 0)
                                            {
                                                String str_4 = substrings[0];
                                                // An empty value makes str_4[0] throw. Control then
                                                // jumps to the outer catch, which returns 0 with the
                                                // earlier ref values already written.
                                                if (str_4[0] == '"')
                                                    if (str_4[str_4.Length - 1] == '"')
                                                    {
                                                        str_4 = str_4.Remove(0, 1);
                                                        str_4 = str_4.Remove(str_4.Length - 1, 1);
                                                    }

                                                // Values are stored as plain text with their
                                                // surrounding quotes removed; the dates are not
                                                // parsed on this path.
                                                if (k == 0)
                                                    prr_sSubject = str_4;
                                                else
                                                    if (k == 1)
                                                        prr_sStartDate = str_4;
                                                    else
                                                        if (k == 2)
                                                            prr_sDueDate = str_4;

                                            }
                                        }



                                    }

                                }


                                // No MapiTask is created for IPM.Task. The caller receives only
                                // the three ref strings and the code 8.
                                return 8;
                            }
                            else
                                if (substrings[0] == "IPM.Activity")
                                {
                                    // This one-pass loop reads only the 0036 subject, with the
                                    // same slotting and quote trimming as the IPM.Task branch.
                                    for (int k = 0; k < 1; k++)
                                    {

                                        string strString = string.Empty;
                                        if (k == 0)
                                            strString = "<WI D=\"0036\">";

                                        substrings = System.Text.RegularExpressions.Regex.Split(richdata, strString);
                                        if (substrings.Length > 1)
                                        {
                                            str_1 = substrings[1];
                                            substrings = System.Text.RegularExpressions.Regex.Split(str_1, "#");
                                            if (substrings.Length > 1)
                                            {
                                                String str_3 = substrings[1];
                                                substrings = System.Text.RegularExpressions.Regex.Split(str_3, ">");
                                                if (substrings.Length > 0)
                                                {
                                                    String str_4 = substrings[0];
                                                    if (str_4[0] == '"')
                                                        if (str_4[str_4.Length - 1] == '"')
                                                        {
                                                            str_4 = str_4.Remove(0, 1);
                                                            str_4 = str_4.Remove(str_4.Length - 1, 1);
                                                        }

                                                    if (k == 0)
                                                        prr_sSubject = str_4;


                                                }
                                            }
                                        }

                                    }


                                    // These dates are fixed-width: 8 characters starting 16
                                    // characters after the marker's start, which is 3 characters
                                    // past the end of the 13-character marker. They replace the
                                    // caller's values only when the marker exists. If the file
                                    // ends sooner, Substring throws and the method returns 0.
                                    int indexS = richdata.IndexOf("<WI D=\"0041\">", 0);
                                    if (indexS != -1)
                                        prr_sStartDate = richdata.Substring(indexS + 16, 8);
                                    int indexD = richdata.IndexOf("<WI D=\"0042\">", 0);
                                    if (indexD != -1)
                                        prr_sDueDate = richdata.Substring(indexD + 16, 8);

                                    // When this property-block marker is absent, the else branch
                                    // near the end builds the task straight from the ref date
                                    // strings.
                                    string strThisString = "<PV P=\"0029002F\">";
                                    substrings = System.Text.RegularExpressions.Regex.Split(richdata, strThisString);
                                    if (substrings.Length > 1)
                                    {
                                        // Each flag marks its field as filled, so only the first
                                        // matching entry is kept.
                                        bool bBody = false;
                                        bool bSubject = false;
                                        bool bDate = false;
                                        bool bTimeDue = false;
                                        bool bTotalDate = false;
                                        bool bStatus = false;

                                        // These stay empty when no entry fills them, and the
                                        // fallbacks after the loop then keep the WI values.
                                        string str_Body = string.Empty;
                                        string str_Subject = string.Empty;
                                        string str_Start_Date = string.Empty;
                                        string str_Due_Date = string.Empty;
                                        string str_Status = string.Empty;

                                        // Only the text after the first occurrence of the block
                                        // marker, up to any second occurrence, is examined.
                                        str_1 = substrings[1];
                                        substrings = System.Text.RegularExpressions.Regex.Split(str_1, "#");
                                        // Walks the '#'-pieces of the block and skips piece 0, the
                                        // text before the first '#'. Each branch below tests a
                                        // piece's leading header text and reads its value from the
                                        // following piece.
                                        for (int entry = 1; entry < substrings.Length; entry++)
                                        {
                                            // This per-entry try makes an exception skip just that
                                            // entry. Such an exception comes, for example, from
                                            // entry + 1 running past the last piece or from a
                                            // piece too short for Substring.
                                            try
                                            {

                                                bool bFirst = false;
                                                bool bSecond = false;
                                                bool bSeven = false;
                                                string strTemp = substrings[entry].Substring(1, 1);
                                                int iCountNumber;
                                                if (Int32.TryParse(strTemp.Trim(), out iCountNumber))
                                                    bFirst = true;

                                                try
                                                {
                                                    if (substrings[entry].Length >= 2)
                                                    {
                                                        strTemp = substrings[entry].Substring(2, 1);
                                                        if (Int32.TryParse(strTemp.Trim(), out iCountNumber))
                                                            bSecond = true;
                                                    }

                                                }
                                                catch
                                                { }



                                                try
                                                {
                                                    if (substrings[entry].Length >= 6)
                                                    {
                                                        strTemp = substrings[entry].Substring(6, 1);
                                                        if (Int32.TryParse(strTemp.Trim(), out iCountNumber))
                                                            bSeven = true;
                                                    }
                                                }
                                                catch
                                                { }



                                                // The body is taken from the first piece that starts
                                                // with "<PV D=\"", holds the body's type marker and is
                                                // not already filled. Because it comes first, this
                                                // branch runs before the subject, date and status
                                                // checks, and continue skips them for that piece.
                                                if (substrings[entry].IndexOf("<PV D=\"", 0) == 0)
                                                    if (substrings[entry].IndexOf("\" T=\"0006001F\" L=\"", 0) != -1)
                                                        if (bBody == false)
                                                        {
                                                            string str3 = substrings[entry].Replace("<PV D=\"", "");
                                                            int i3 = 0;
                                                            Int32.TryParse(str3, out i3);

                                                            if (i3 < (substrings[entry + 1].Length))
                                                            {
                                                                str_Body = substrings[entry + 1].Substring(0, i3);
                                                                bBody = true;
                                                            }
                                                            else
                                                            { }
                                                            continue;
                                                        }


                                                if ((substrings[entry].IndexOf("<PV D=\"L0B01F001\">", 0) == 0) && (bFirst == true) &&
                                                    (bSubject == false))
                                                {
                                                    string str3 = substrings[entry].Replace("<PV D=\"L0B01F001\">", "");
                                                    int i3 = 0;
                                                    bool b1 = Int32.TryParse(str3, out i3);

                                                    if (i3 < (substrings[entry + 1].Length))
                                                    {
                                                        str_Subject = substrings[entry + 1].Substring(0, (i3));
                                                        bSubject = true;
                                                    }
                                                    else
                                                    { }

                                                }

                                                else
                                                    if ((substrings[entry].IndexOf("<PV D=\"L0E00050D\"", 0) == 0) && (bSecond != false) &&
                                                         (bDate == false))
                                                    {
                                                        string str3 = substrings[entry].Replace("<PV D=\"L0E00050D\">", "");
                                                        int i3 = 0;
                                                        Int32.TryParse(str3, out i3);
                                                        if (i3 < (substrings[entry + 1].Length))
                                                        {
                                                            str_Start_Date = substrings[entry + 1].Substring(0, 8);
                                                            bDate = true;
                                                        }

                                                        else
                                                        {
                                                            str_Start_Date = substrings[entry + 2].Substring(0, 8);
                                                            bDate = true;
                                                        }

                                                        continue;
                                                    }


                                                    else
                                                        if ((substrings[entry].IndexOf("<PV D=\"L0E01001D\"", 0) == 0) && (bSecond != false) &&
                                                         (bTimeDue == false))
                                                        {
                                                            string str3 = substrings[entry].Replace("<PV D=\"L0E01001D\">", "");
                                                            int i3 = 0;
                                                            Int32.TryParse(str3, out i3);

                                                            if (i3 < (substrings[entry + 1].Length))
                                                            {
                                                                str_Due_Date = substrings[entry + 1].Substring(0, 8);
                                                                bTimeDue = true;
                                                            }
                                                            else
                                                            {
                                                                str_Due_Date = substrings[entry + 2].Substring(0, 8);
                                                                bTimeDue = true;
                                                            }
                                                            continue;
                                                        }

                                                        else
                                                            if ((substrings[entry].IndexOf("<PV D=\"L0C170005\"", 0) == 0) && (bFirst != false) &&
                                                                    (bTotalDate == false))
                                                            {
                                                                string str3 = substrings[entry].Replace("<PV D=\"L0C170005\">", "");
                                                                int i3 = 0;
                                                                Int32.TryParse(str3, out i3);


                                                                if (i3 < (substrings[entry + 1].Length))
                                                                {
                                                                    string str_Body45 = substrings[entry + 1].Substring(0, i3);
                                                                    bTotalDate = true;
                                                                }
                                                                continue;
                                                            }


                                                            else
                                                                if ((substrings[entry].IndexOf("<PV D=\"L0F000040\"", 0) == 0))
                                                                {
                                                                    if (bSeven != false && bStatus == false)
                                                                    {
                                                                        string str3 = substrings[entry].Replace("<PV D=\"L0F000040\">", "");
                                                                        int i3 = 0;
                                                                        Int32.TryParse(str3, out i3);

                                                                        if (i3 < (substrings[entry + 1].Length))
                                                                        {
                                                                            str_Status = substrings[entry + 1].Substring(0, i3);
                                                                            bStatus = true;
                                                                        }
                                                                    }
                                                                }
                                            }
                                            catch {
                                            }
                                        }

                                        // The WI 0036 subject wins, and a subject from the
                                        // property block is used only when that one is empty. Only
                                        // local copies change here; the ref arguments keep what
                                        // was read earlier.
                                        string prr_sSubject1 = prr_sSubject;
                                            if (prr_sSubject1.Length == 0)
                                            if (str_Subject.Length > 0)
                                                prr_sSubject1 = str_Subject;

                                        // Each date uses the same rule: the WI 0041 or 0042 value
                                        // when present, otherwise the property-block value.
                                        string prr_sStartDate1 = prr_sStartDate;
                                        string prr_sDueDate1 = prr_sDueDate;
                                        if (prr_sStartDate.Length == 0)
                                            if (str_Start_Date.Length > 0)
                                                prr_sStartDate1 = str_Start_Date;

                                        if (prr_sDueDate.Length == 0)
                                            if (str_Due_Date.Length > 0)
                                                prr_sDueDate1 = str_Due_Date;

                                      // Rewrites the first eight characters, read as YYYYMMDD,
                                      // into "YYYY-MM-DD " for Convert.ToDateTime. Characters past
                                      // the eighth are ignored. A value shorter than eight
                                      // characters, an empty one included, throws and ends in the
                                      // outer catch with result 0.
                                      string str_f1 = prr_sStartDate1.Substring(0, 4);
                                        str_f1 = str_f1 + "-";
                                        str_f1 = str_f1 + prr_sStartDate1.Substring(4, 2);
                                        str_f1 = str_f1 + "-";
                                        str_f1 = str_f1 + prr_sStartDate1.Substring(6, 2);
                                        str_f1 = str_f1 + " ";
                                        string str_f2 = prr_sDueDate1.Substring(0, 4);
                                        str_f2 = str_f2 + "-";
                                        str_f2 = str_f2 + prr_sDueDate1.Substring(4, 2);
                                        str_f2 = str_f2 + "-";
                                        str_f2 = str_f2 + prr_sDueDate1.Substring(6, 2);
                                        str_f2 = str_f2 + " ";

                                        // A string that Convert.ToDateTime cannot parse throws
                                        // here, with the same outcome: result 0 and nothing added
                                        // to mapiTasks.
                                        DateTime Start = System.Convert.ToDateTime(str_f1);
                                        DateTime Due = System.Convert.ToDateTime(str_f2);

                                        // The task is built with string.Empty as its second
                                        // argument. mtask.Body is then overwritten only when a
                                        // non-empty body was read.
                                        Aspose.Email.Outlook.MapiTask mtask =
                                            new Aspose.Email.Outlook.MapiTask(prr_sSubject1, string.Empty, Start, Due);

                                        if (str_Body.Length > 0)
                                            mtask.Body = str_Body;

                                        // The status text is compared exactly against five fixed
                                        // strings. Any other text, or none, leaves mtask.Status as
                                        // the constructor set it.
                                        if (str_Status.Length > 0)
                                        {
                                            if (str_Status == "02000000")
                                                mtask.Status = Aspose.Email.Outlook.MapiTaskStatus.InProgress;
                                            else if (str_Status == "00000000")
                                                mtask.Status = Aspose.Email.Outlook.MapiTaskStatus.Complete;

                                            else if (str_Status == "01000000")
                                                mtask.Status = Aspose.Email.Outlook.MapiTaskStatus.Waiting;
                                            else if (str_Status == "03000000")
                                                mtask.Status = Aspose.Email.Outlook.MapiTaskStatus.NotStarted;
                                            else if (str_Status == "04000000")
                                                mtask.Status = Aspose.Email.Outlook.MapiTaskStatus.Deferred;


                                        }

                                        // The finished task goes into the form's mapiTasks
                                        // collection, the only output of this path besides the ref
                                        // strings.
                                        mapiTasks.Add(mtask);
                                    }
                                    else
                                    {

                                        // Without a property block, the start and due strings go
                                        // to Convert.ToDateTime as they stand, with no dash
                                        // formatting, so they must already parse under the current
                                        // culture. A string that does not parse throws, ending in
                                        // the outer catch with result 0 and nothing added.
                                        DateTime Start = System.Convert.ToDateTime(prr_sStartDate);
                                        DateTime Due = System.Convert.ToDateTime(prr_sDueDate);

                                        Aspose.Email.Outlook.MapiTask mtask =
                                            new Aspose.Email.Outlook.MapiTask(prr_sSubject, string.Empty, Start, Due);
                                        mapiTasks.Add(mtask);
                                    }

                                    // 15 tells the caller that a MapiTask for the activity was
                                    // appended to mapiTasks.
                                    return 15;
                                }
                        }
                    }
                }

            }
            catch
            {

            }


            // Reached for a missing file, an unrecognised class, no '#' field after "<Summary>",
            // or any exception caught above.
            return 0;


        }
        #endregion
    }
}
