/*
 * Converts a comma-separated contact file into a vCard 3.0 text file, and also stamps
 * semi-transparent text onto every page of a PDF. The conversion makes two passes over the CSV.
 * The first reads only the header and first data line and builds CSVToVCFList, which maps each
 * column index to a field name from the shared arrayProperty table. The second reads every row and
 * walks arrayProperty to emit one card per contact, fetching values through that map. ReadCsv,
 * GetRow and RemoveQuotes do the CSV parsing, and the map must be rebuilt before any
 * getProperty(row, key) lookup is valid.
 */
using System;
using System.IO;
using AppKit;
using Foundation;

using System.Text;
using System.Collections.Generic;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Element;
using iText.Kernel.Pdf.Xobject;
using iText.Kernel.Colors;
using iText.IO.Image;
using iText.Kernel.Pdf.Extgstate;
using iText.Layout.Properties;
using iText.Kernel.Font;
using iText.IO.Font;
using System.Data;
using iText.IO.Util;
using System.Linq;
using System.Xml.Linq;


namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Returns false if the CSV cannot be read, has no rows, or its first contact yields no
        /// properties, or if the card-writing pass throws. Otherwise it overwrites strOutputFile
        /// and returns true.
        /// </summary>
        private bool ConvertCSVVCF(string strSourceFile, string strOutputFile)
        {
            try
            {
                //********************************************
                //********** To construct CSVVCFCol **********
                //********************************************
                if (dataTable != null)
                {
                    // The dataTable field is reused by both passes, so the previous table is
                    // disposed before it is replaced.
                    dataTable.Dispose();
                    dataTable = null;
                }

                // The first read uses columne=true, which keeps only lines 0 and 1, so this table
                // holds the header names plus the header line itself and the first data line as
                // its rows; it is used only to build the column-to-field map.
                dataTable = ReadCsv(strSourceFile, false, true);

                // ReadCsv returns null when the file is missing or empty, or when the header makes
                // column creation throw.
                if (dataTable == null)
                {
                    return false;
                }

                if (dataTable.Rows.Count == 0)
                {
                    return false;
                }

                // A first header named "Nombre" runs LanguageHandling before any column is mapped.
                if (dataTable.Columns.Count > 0 && dataTable.Columns[0].ColumnName == "Nombre")
                    LanguageHandling();

                // CSVToVCFList is emptied so that entry i lines up with column i; getProperty(row,
                // key) returns row[i] on the strength of that alignment.
                CSVToVCFList.Clear();
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    // Maps a header such as "E-mail Address" to an arrayProperty field name, or to
                    // "" when nothing matches.
                    string strProperty = getProperty(dataTable.Columns[i].ColumnName);

                    // col0 keeps the original header and col1 the field name; getProperty(row,
                    // key) looks up values by col1.
                    structCVC tmpStructCVC = new structCVC();
                    tmpStructCVC.col0 = dataTable.Columns[i].ColumnName;
                    tmpStructCVC.col1 = strProperty;
                    tmpStructCVC.col2 = "select";

                    // برای آنالیز تایپ فیلد های تلفن  که در اوتلوک مشخص نشده
                    if (strProperty == "" && dataTable.Rows.Count > 0 && i > 1)
                    {
                        // A failure while inferring a type is logged as CCSV.01, and the column
                        // keeps its empty mapping.
                        try
                        {
                            // در فایل سی اس وی حالتی هست که متن فیلد تایپ تلفن در سر ستون مربوطه در فایل سی اس وی وجود ندارد
                            // در این بخش باید از روی اطلاعات موجود در فایل سی اس وی کشف کنیم تا بتوانیم آن را به فایل وی سی اف بنویسیم
                            if (dataTable.Rows.Count > 1)
                            {
                                // The type text is read from the first data line (row 1), column
                                // i-1.
                                string strTypeCode = dataTable.Rows[1][i - 1].ToString();
                                // Trace: with columns "Phone 1 - Type" then "Phone 1 - Value" and
                                // "Work" on the first data line, the Value column becomes
                                // "Business Phone". Every later row is exported under that same
                                // type, whatever its own type cell holds.
                                for (int j = 1; j < 10; j++)
                                {
                                    // اگر شماره مورد نظر عددی بین 1 و 9 باشد که استفاده می شود
                                    // مثلا در فیلد تایپ 1ام از گروه شماره تلفن های سه گانه مجاز
                                    // فیلد تایپ، تهی می باشد. حال برای شناخت مقدار فیلد تایپ میایم فیلد قبلی که حاوی متن تلفن مورد نظر می باشد را تست
                                    // می کنیم که به چه گروهی تعلق دارد. لذا دو فیلد قبلی که مربوط به شماره تلفن و تایپ تلفن می باشنند را بر روی آن عملمیات
                                    // تشخیصی در ارتباط با متن تلفن، اعمال می نماییم
                                    if ((dataTable.Columns[i].ColumnName == "Phone " + j.ToString() + " - Value")
                                        && (dataTable.Columns[i-1].ColumnName == "Phone " + j.ToString() + " - Type"))
                                    {
                                        // These are separate tests, so the last match wins. A type
                                        // such as "Other" matches none, col1 stays "", and the
                                        // column is never exported.
                                        if (String.Equals(strTypeCode, "Mobile", StringComparison.CurrentCultureIgnoreCase)) tmpStructCVC.col1 = "Mobile Phone";
                                        if (String.Equals(strTypeCode, "Home", StringComparison.CurrentCultureIgnoreCase)) tmpStructCVC.col1 = "Home Phone";
                                        if (String.Equals(strTypeCode, "Work", StringComparison.CurrentCultureIgnoreCase)) tmpStructCVC.col1 = "Business Phone";
                                        if (String.Equals(strTypeCode, "Home Fax", StringComparison.CurrentCultureIgnoreCase)) tmpStructCVC.col1 = "Home Fax";
                                        if (String.Equals(strTypeCode, "Work Fax", StringComparison.CurrentCultureIgnoreCase)) tmpStructCVC.col1 = "Business Fax";
                                    }
                                }

                                // در فایل سی اس وی حالتی هست که متن فیلد تایپ سایت در سر ستون مربوطه در فایل سی اس وی وجود ندارد
                                // در این بخش باید از روی اطلاعات موجود در فایل سی اس وی کشف کنیم تا بتوانیم آن را به فایل وی سی اف بنویسیم
                                for (int j = 1; j < 10; j++)
                                {
                                    // اگر شماره مورد نظر عددی بین 1 و 9 باشد که استفاده می شود
                                    // مثلا در فیلد سایت 1ام از گروه سایت های مجاز
                                    // فیلد سایت، تهی می باشد. حال برای شناخت مقدار فیلد سایت می آییم فیلد قبلی که حاوی متن سایت مورد نظر می باشد را تست
                                    // می کنیم که به چه گروهی تعلق دارد. لذا دو فیلد قبلی که مربوط به متن سایت و تایپ سایت می باشنند را بر روی آن عملمیات
                                    // تشخیصی در ارتباط با متن سایت، اعمال می نماییم
                                    if ((dataTable.Columns[i].ColumnName == "Website " + j.ToString() + " - Value")
                                        && (dataTable.Columns[i - 1].ColumnName == "Website " + j.ToString() + " - Type"))
                                    {
                                        // "Blog" maps to "Personal Website". Any other type maps
                                        // to the generic "Website" field for website 1 only, so
                                        // websites 2 to 9 of another type stay unmapped.
                                        if (String.Equals(strTypeCode, "Blog", StringComparison.CurrentCultureIgnoreCase)) tmpStructCVC.col1 = "Personal Website";
                                        else if (j == 1) tmpStructCVC.col1 = "Website";
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            string strError = string.Format("{0} exception caught", e);
                            // The exception text and a fixed location tag go to the error log.
                            Log.WriteErrorLog(" " + strError + " in CCSV.01 ");
                        }
                    }

                    // Just after Clear, inserting at i is the same as appending, which keeps the
                    // list index equal to the column index.
                    CSVToVCFList.Insert(i, tmpStructCVC);
                }
            }
            catch (Exception e)
            {
                // A failure here is only logged. Execution still reaches the second pass, using
                // whatever map entries were added before the throw.
                string strError = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strError + " in CCSV.02 ");
            }

            //*************************
            //********** csv ********** 
            //*************************
            try
            {
                if (dataTable != null)
                {
                    dataTable.Dispose();
                    dataTable = null;
                }

                // This second, full read also puts the header line at row 0, so contacts start at
                // row 1. Blank lines are dropped, so row numbers can differ from line numbers.
                dataTable = ReadCsv(strSourceFile, false, false);
                if (dataTable != null)
                {
                    // The row count for the current file is stored in the slot picked by
                    // iFileCount.
                    TotContactCountList[iFileCount] = dataTable.Rows.Count;

                    string strParam;
                    List<string> List = new List<string>();
                    // i advances only in the branch that closes a card, and the loop ends when
                    // every row has been turned into a card.
                    for (int i = 1; i < dataTable.Rows.Count; )
                    {
                        strParam = "Enumerating " + i.ToString() + "/" + dataTable.Rows.Count + " contacts data. Please wait";

                        //// ****** (2) Control of limit in contacts export ******
                        if (strProductType == "1" && iTotContactConverted >= 25) break;

                        // List collects the cards of the whole file. Its count is therefore 2 only
                        // right after the first card's BEGIN and VERSION lines.
                        List.Add("BEGIN:VCARD");                //************************
                        List.Add("VERSION:3.0");                //******** set tag *******
                        String strTag = "";                     //************************
                        String strValue = "";
                        // Each arrayProperty row holds a kind in column 0 and a field name in
                        // column 1, plus the vCard tag prefix in column 2. Kind "0" is a
                        // single-value line, kind "1" opens a structured line, and kind "2" is one
                        // component of the open structured line.
                        for (int j=0; j < arrayProperty.GetLength(0); j++)
                        {
                            // A pending structured field is flushed when the first row that is not
                            // a component arrives, and only if it holds something other than
                            // quotes, separators and spaces, so an all-empty N: or ADR: line is dropped.
                            if (arrayProperty[j, 0] != "2" && strTag != "" && strValue.Replace("\"", "").Replace(";", "").Trim() != "")
                            {
                                List.Add(strTag + strValue);
                                strTag = "";
                                strValue = "";
                            }

                            // Single-value fields need a tag; a kind "0" row with an empty tag is
                            // skipped.
                            if (arrayProperty[j, 0] == "0" && arrayProperty[j, 2] != "") 
                            {
                                strParam = getProperty(dataTable.Rows[i], arrayProperty[j, 1]);
                                if (strParam != "")
                                {
                                    // A single value is not structured, so semicolons become
                                    // spaces; commas were already escaped by getProperty.
                                    strParam = strParam.Replace(";", " ").Trim();

                                    // Placeholder values are dropped instead of being written, for
                                    // example GENDER:Unspecified or a birthday of 0/0/00.
                                    if ((arrayProperty[j, 2] == "GENDER:") && (strParam == "Unspecified"))
                                    {
                                        strParam = "";
                                    }

                                    if ((arrayProperty[j, 2] == "BDAY;VALUE=text:") && (strParam == "0/0/00"))
                                    {
                                        strParam = "";
                                    }

                                    if (strParam != "")
                                        List.Add(arrayProperty[j, 2] + strParam);
                                }
                                else
                                {
                                    // When no column maps to "Full Name", FN is built from the
                                    // name parts that arrayProperty rows 2 and 3 point at, plus
                                    // "Middle Name".
                                    if (arrayProperty[j, 1] == "Full Name")
                                    {
                                        strParam = getProperty(dataTable.Rows[i], arrayProperty[2, 1]);
                                        if (strParam == "")
                                        {
                                            getProperty(dataTable.Rows[i], "Family Name");
                                        }

                                        // Trace: row 3 value "Ana", empty middle name and row 2
                                        // value "Ruiz" give "Ana  Ruiz", and the cleanup on the
                                        // next lines turns that into "Ana Ruiz". If all three
                                        // parts are empty, no FN line is added.
                                        strParam = (getProperty(dataTable.Rows[i], arrayProperty[3, 1]) + " " +
                                                getProperty(dataTable.Rows[i], "Middle Name") + " " + strParam).Trim();
                                        if (strParam != "")
                                        {
                                            // Each pass of Replace halves a run of spaces, so two
                                            // passes reduce runs of up to four spaces to one.
                                            strParam = strParam.Replace(";", " ").Replace("  ", " ").Replace("  ", " ").Trim();
                                            List.Add(arrayProperty[j, 2] + strParam);
                                        }
                                    }
                                }
                            }

                            // A kind "1" row starts a new structured line with this tag. Any
                            // component values left from an earlier group that was not flushed are
                            // discarded.
                            if (arrayProperty[j, 0] == "1" && arrayProperty[j, 2] != "")
                            {
                                strTag = arrayProperty[j, 2];
                                strValue = "";
                            }

                            if (arrayProperty[j, 0] == "2" && strTag != "")
                            {
                                // Semicolons inside a component are escaped so they are not read
                                // as component separators.
                                strParam = getProperty(dataTable.Rows[i], arrayProperty[j, 1]).Replace(";", "\\;");
                                // A separator goes in only when the previous row was also a
                                // component, so the first component has none. For example, Ruiz
                                // and Ana with three empty parts after them give "N:Ruiz;Ana;;;".
                                if (arrayProperty[j - 1, 0] == "2") strValue = strValue + ";";
                                strValue = strValue + strParam;
                            }
                        }
                        // If the last arrayProperty row is a component, the loop ends with the
                        // structured line still pending, and it is written here.
                        if (strTag != "" && strValue.Replace("\"", "").Replace(";", "").Trim() != "")
                        {
                            List.Add(strTag + strValue);
                            strTag = "";
                            strValue = "";
                        }

                        // If the first contact produced nothing beyond BEGIN and VERSION, the
                        // method returns false without writing any file.
                        if (!(i == 1 && List.Count == 2))
                        {
                            List.Add("END:VCARD");
                            i++;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // The same Encoding.Default that ReadCsv uses for reading is used for writing.
                    var encoding = Encoding.Default;
                    // Passing false for append means an existing output file is replaced, not
                    // extended.
                    StreamWriter sw = new StreamWriter(strOutputFile, false, encoding);
                    foreach (var item in List)
                    {
                        sw.WriteLine(item);
                    }

                    // Closing the writer flushes the buffered lines to the file.
                    sw.Close();
                    List.Clear();
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // A failure in this pass is logged as CCSV.03 and reported as false.
                string strError = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strError + " in CCSV.03");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits one CSV line into at most cnt fields. Quoted fields that contain commas are
        /// rejoined, and outer quotes are then stripped by RemoveQuotes.
        /// </summary>
        private static string[] GetRow(string line, int cnt)
        {
            string[] parts = line.Split(',');

            // When a plain split already gives exactly cnt parts, it is taken as is. A quoted
            // comma that happens to balance a missing field is not rejoined.
            if (parts.Length == cnt)
            {
                return RemoveQuotes(parts);
            }
            List<String> ret = new List<String>();
            int count = 0;
            int st = 0;
            bool inside = false;
            for (int i = 0; i < parts.Length; i++)
            {
                try
                {
                    // A part without quotes is taken as a field. So is a part that does not start
                    // with a quote before any quoted span has been seen. Parts beyond cnt are
                    // dropped.
                    if ((parts[i].IndexOf("\"", StringComparison.CurrentCultureIgnoreCase) == -1) || !inside && parts[i][0] != '"')
                    {
                        if (ret.Count < cnt)
                            ret.Add(parts[i]);
                    }
                    else
                    {
                        count = 0;
                        foreach (var s in parts[i])
                        {
                            if (s == '"')
                                count++;
                        }
                        // An odd number of quotes means the field was opened but its closing quote
                        // lies in a later part.
                        if (count % 2 != 0)
                        {
                            inside = true;
                            st = i;
                            i = i + 1;
                            i = st + 1;
                            // The scan keeps a running quote count across parts. It stops at the
                            // first part that ends with a quote while the total is even; if none
                            // exists, nothing is added for the span.
                            while (i < parts.Length)
                            {
                                foreach (var s in parts[i]) 
                                {
                                    if (s == '"')
                                        count++;
                                }
                                if (!parts[i].EndsWith("\"", StringComparison.Ordinal) || count % 2 != 0)
                                {
                                    i = i + 1;
                                }
                                else
                                {
                                    // The commas removed by Split are put back. For example,
                                    // a,"b,c",d splits into four parts, and "b and c" rejoin as
                                    // one field.
                                    string joined = "";
                                    for (; st <= i; st++)
                                    {
                                        joined = joined + parts[st];
                                        if (st != i)
                                            joined = joined + ",";
                                    }
                                    // A rejoined field is dropped once cnt fields are already
                                    // taken.
                                    if (ret.Count >= cnt)
                                        break;
                                    // After the break, the for loop's increment moves past the
                                    // last part consumed by the join.
                                    ret.Add(joined);
                                    break;
                                }
                            }
                        }
                        else if (ret.Count < cnt)
                            ret.Add(parts[i]);
                    }
                }
                catch (Exception e)
                {
                    string strError = string.Format("{0} exception caught", e);
                    // A part that throws is logged as GROW.01 and left out of the row.
                    Log.WriteErrorLog(" " + strError + " in GROW.01");
                }
            }
            // Trace for a,"b,c",d with cnt 3: the fields are a, b,c and d.
            return RemoveQuotes(ret.ToArray());
        }

        /// <summary>
        /// multiline joins physical lines until a record has cnt fields; columne limits reading to
        /// the header line and the first data line.
        /// </summary>
        private static DataTable ReadCsv(string filepath, bool multiline = false, bool columne = false)
        {
            // Returns the filled table, or null when reading or building the header fails.
            DataTable dt = new DataTable("NewTable");

            try 
            {
                // ReadAllLines on an empty file gives no lines, so lines[0] throws and the outer
                // catch returns null.
                string[] lines = System.IO.File.ReadAllLines(filepath, System.Text.Encoding.Default);
                // The header is split on every comma, and its field count sets cnt for every data
                // line.
                string[] first = lines[0].Split(',');
                int cnt = first.Length;

                for (int j = 0; j < cnt; j++)
                {
                    //گرفتن نام ستون از سطر نخست
                    string columnName = first[j].Replace("\"", " ").Trim();

                    // A repeated header name makes Columns.Add throw, and the outer catch turns
                    // that into a null table.
                    dt.Columns.Add(columnName);
                }
                int lineLimit = lines.Length;

                if (columne)
                {

                    // Limiting to two lines keeps the header line and the first data line. The
                    // header also becomes row 0 of the table.
                    lineLimit = Math.Min(2, lines.Length);
                }

                if (multiline)
                {
                    string[] data = new string[0];
                    for (int i = 0; i < lineLimit; i++)
                    {
                        try
                        {
                            // In multiline mode, short lines are collected until the pending
                            // record holds at least cnt fields.
                            string[] fields = lines[i].Split(',');

                            // GetRow runs only on lines that split into at least cnt parts;
                            // shorter pieces are used raw.
                            if (fields.Length >= cnt)
                                fields = GetRow(lines[i], cnt);

                            if (data.Length != 0)
                            {
                                for (int j = 0; j < fields.Length; j++)
                                {
                                    if (j != 0)
                                    {
                                        System.Array.Resize(ref data, data.Length + 1);
                                        data[data.Length - 1] = fields[j];
                                    }
                                    else
                                    {
                                        // The first field of a continuation line is glued onto the
                                        // last pending field without the line break between them.
                                        data[data.Length - 1] = data[data.Length - 1] + fields[0];
                                    }
                                }
                            }
                            else
                                data = fields;

                            // Once a record has enough fields, it is unquoted and stored as a row,
                            // and collection starts again.
                            if (data.Length >= cnt)
                            {
                                data = RemoveQuotes(data);
                                DataRow dr = dt.NewRow();
                                dr.ItemArray = data;
                                dt.Rows.Add(dr);
                                data = new string[0];
                            }
                        }
                        catch (Exception e)
                        {
                            string strError = string.Format("{0} exception caught", e);
                            Log.WriteErrorLog(" " + strError + " in RCSV.01");
                            // A failing line discards the partial record so it cannot merge into
                            // the next one.
                            data = new string[0];
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < lineLimit; i++)
                    {
                        lines[i].Trim();
                        // Blank and whitespace-only lines produce no row.
                        if (!String.IsNullOrWhiteSpace(lines[i]))
                        {
                            try
                            {
                                DataRow dr = dt.NewRow();
                                dr.ItemArray = GetRow(lines[i], cnt);
                                dt.Rows.Add(dr);
                            }
                            catch (Exception e)
                            {
                                string strError = string.Format("{0} exception caught", e);
                                // A line that cannot be stored is logged as RCSV.02 and skipped.
                                Log.WriteErrorLog(" " + strError + " in RCSV.02");
                            }
                        }
                    }
                }
            }
            catch  (Exception e)
            {
                string strError = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strError + " in RCSV.03");
                // Any failure outside the per-line handlers yields null, which callers treat as an
                // unreadable file.
                dt = null;
            }

            return dt;
        }

        private static string[] RemoveQuotes(string[] strs)
        {
            // Works in place and returns the same array. A failure on one element is logged and
            // that element is left as it was.
            for (int i = 0; i < strs.Length; i++)
            {
                try
                {
                    // A field that is exactly two quotes is the empty quoted value and becomes "".
                    if (strs[i] != "\"\"")
                    {
                        // Trace: "say ""hi""" loses its outer quotes, and the next line turns each
                        // doubled quote into one, giving say "hi".
                        if (strs[i].Length > 2 && strs[i][0] == '"' && strs[i][strs[i].Length - 1] == '"')
                            strs[i] = strs[i].Substring(1, strs[i].Length - 2);

                        strs[i] = strs[i].Replace("\"\"", "\"");
                    }
                    else strs[i] = "";
                }
                catch (Exception e)
                {
                    string strError = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + strError + " in RemQu.01");
                }
            }

            return strs;
        }

        /// <summary>
        /// Returns the value of the first column whose mapped field equals key, ignoring case, so a
        /// key like "Title" does not match "Job Title".
        /// </summary>
        private string getProperty(DataRow row, string key)
        {
            // Position i in CSVToVCFList is also the column index in row, so the first column
            // mapped to key supplies the value.
            for (int i = 0; i < CSVToVCFList.Count; i++)
            {
                try 
                {
                    if (String.Equals(CSVToVCFList[i].col1, key, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Commas are escaped as "\," for vCard. A missing cell converts to an
                        // empty string.
                        return row[i].ToString().Replace(",", "\\,").Trim();
                    }
                }
                catch (Exception e)
                {
                    string strError = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + strError + " in GProp.01");
                }
            }
            // "" means no column maps to key, and callers treat it as no value.
            return "";
        }

        private String getProperty(string name)
        {
            // The lowercased copy is tried after the exact name, and it is the one that loses a
            // leading "general ".
            string strName = name.ToLower();
            if (strName.StartsWith("general ", StringComparison.CurrentCultureIgnoreCase))
            {
                // "general " has eight characters; for example "General Street" becomes "street".
                strName = strName.Substring(8).Trim();
            }


            // Rows are tried in table order and the first match wins. The result is the field name
            // in column 1, not the header.
            for (int n = 0; n < arrayProperty.GetLength(0); n++)
            {
                // The "<empty>" placeholder row is never a mapping target.
                if (arrayProperty[n, 1] != "<empty>")
                {
                    // Rows 15, 18 and 19 accept one extra header by position ("Work Phone",
                    // "Primary Email", "Secondary Email"). The generic tests below still run for
                    // them.
                    if (n == 15)
                    {
                        if (String.Equals(name, "Work Phone", StringComparison.CurrentCultureIgnoreCase))
                            return arrayProperty[n, 1];
                    }
                    else if (n == 18)
                    {
                        if (String.Equals(name, "Primary Email", StringComparison.CurrentCultureIgnoreCase))
                            return arrayProperty[n, 1];
                    }
                    else if (n == 19)
                    {
                        if (String.Equals(name, "Secondary Email", StringComparison.CurrentCultureIgnoreCase))
                            return arrayProperty[n, 1];
                    }

                    if (String.Equals(arrayProperty[n, 1], name, StringComparison.CurrentCultureIgnoreCase))
                        return arrayProperty[n, 1];

                    // Column 3 holds a comma-separated alias list. An equal match catches a list
                    // that is a single alias.
                    if (String.Equals(arrayProperty[n, 3], name, StringComparison.CurrentCultureIgnoreCase))
                        return arrayProperty[n, 1];

                    // Only aliases followed by a comma are found inside a list. For example
                    // "Phone" matches "Phone," but not a final alias with no comma after it.
                    if (arrayProperty[n, 3].IndexOf(name + ",", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        return arrayProperty[n, 1];

                    // The same three tests are repeated with the lowercased, prefix-stripped name.
                    if (String.Equals(arrayProperty[n, 1], strName, StringComparison.CurrentCultureIgnoreCase))
                        return arrayProperty[n, 1];

                    if (String.Equals(arrayProperty[n, 3], strName, StringComparison.CurrentCultureIgnoreCase))
                        return arrayProperty[n, 1];

                    if (arrayProperty[n, 3].IndexOf(strName + ",", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        return arrayProperty[n, 1];
                }
            }

            return "";
        }

        /// <summary>
        /// Builds two local tables in the four-column layout that ConvertCSVVCF reads: kind, field
        /// name, vCard tag prefix and alias list. The first uses some Spanish field names, the
        /// second English ones.
        /// </summary>
        private void LanguageHandling()
        {
            try
            {
                string[,] arrayProperty0 = new string[,]
                {
                    {"0", "<empty>", "", ""},
                    {"1", "Name (structured)", "N:", ""},
                    {"2", "Apellidos", "", "Family Name"},
                    {"2", "Nombre", "", "Given Name"},
                    {"2", "Middle Name", "", ""},
                    {"2", "Title", "", ""},
                    {"2", "Suffix", "", "Name Suffix" },
                    {"0", "Full Name", "FN:", "Name,Full Name"},
                    {"0", "Nickname", "NICKNAME:", ""},
                    {"0", "Birthday", "BDAY;VALUE=text:", ""},
                    {"0", "Gender", "GENDER:", ""},

                    {"1", "Company (structured)", "ORG:", ""},
                    {"2", "Company", "", "Organization,Organization 1 - Name"},
                    {"2", "Department", "", "Organization 1 - Department"},
                    {"0", "Job Title", "TITLE:", "Organization 1 - Title,Occupation"},
                    {"0", "Teléfono (Trabajo)", "TEL;TYPE=VOICE,WORK;VALUE=text:", "Phone,"},
                    {"0", "Business Fax", "TEL;TYPE=FAX,WORK;VALUE=text:", "Fax"},
                    {"0", "Mobile Phone", "TEL;TYPE=VOICE,CELL;VALUE=text:", "Mobile,Business mobile,"},
                    {"0", "Dirección de correo electrónico principal", "EMAIL;TYPE=HOME,INTERNET,pref:", "E-mail 1 - Value,E-mail Address,E-mail,Business e-mail,"}, //pref
                    {"0", "Dirección de correo electrónico secundaria", "EMAIL;TYPE=WORK,INTERNET:", "E-mail 2 - Value,E-mail 2 Address,"}, // work

                    {"0", "Business Address", "ADR;TYPE=WORK:", "Organization 1 - Location,Address 1 - Formatted"},
                    {"1", "Business Address (structured)", "ADR;TYPE=WORK:;;", ""},
                    {"2", "Business Street", "", "Address 1 - Street,street,"},
                    {"2", "Business City", "", "Address 1 - City,city,"},
                    {"2", "Business State", "", "Address 1 - Region,state/province,state,province,Business state/province,"},
                    {"2", "Business Postal Code", "", "Address 1 - Postal Code,postal/ZIP code,postal,ZIP code,Business postal/ZIP code,"},
                    {"2", "Business Country", "", "Address 1 - Country,Business Country/Region,country/region,country,region,Business country/region,"},

                    {"0", "Website", "URL;TYPE=WORK:", "Web Page,Webpage,Homepage,web address,Business web address," },
                    {"0", "Personal Website", "URL:", "Home web address"},

                    {"0", "Teléfono particular", "TEL;TYPE=VOICE,HOME;VALUE=text:", ""},
                    {"0", "Home Fax", "TEL;TYPE=FAX,HOME;VALUE=text:", ""},

                    {"0", "Home Address", "ADR;TYPE=HOME:", ""},
                    {"1", "Home Address (structured)", "ADR;TYPE=HOME:;;", ""},
                    {"2", "Home Street", "", ""},
                    {"2", "Home City", "", ""},
                    {"2", "Home State", "", "Home state/province"},
                    {"2", "Home Postal Code", "", "Home postal/ZIP code"},
                    {"2", "Home Country", "", null}
                };

                // Row 37 is the Home Country component, whose alias cell was created as null; it
                // is filled here.
                arrayProperty0[37, 3] = "Home Country/Region";
            }
            catch { }

            try
            {
                string[,] arrayProperty1 = new string[,]
                {
                    {"0", "<empty>", "", ""},
                    {"1", "Name (structured)", "N:", ""},
                    {"2", "Last Name", "", "Family Name"},
                    {"2", "First Name", "", "Given Name"},
                    {"2", "Middle Name", "", ""},
                    {"2", "Title", "", ""},
                    {"2", "Suffix", "", "Name Suffix" },
                    {"0", "Full Name", "FN:", "Name,Full Name"},
                    {"0", "Nickname", "NICKNAME:", ""},
                    {"0", "Birthday", "BDAY;VALUE=text:", ""},
                    {"0", "Gender", "GENDER:", ""},

                    {"1", "Company (structured)", "ORG:", ""},
                    {"2", "Company", "", "Organization,Organization 1 - Name"},
                    {"2", "Department", "", "Organization 1 - Department"},
                    {"0", "Job Title", "TITLE:", "Organization 1 - Title,Occupation"},
                    {"0", "Business Phone", "TEL;TYPE=VOICE,WORK;VALUE=text:", "Phone,"},
                    {"0", "Business Fax", "TEL;TYPE=FAX,WORK;VALUE=text:", "Fax"},
                    {"0", "Mobile Phone", "TEL;TYPE=VOICE,CELL;VALUE=text:", "Mobile,Business mobile,"},
                    {"0", "Email", "EMAIL;TYPE=HOME,INTERNET,pref:", "E-mail 1 - Value,E-mail Address,E-mail,Business e-mail,"}, //pref
                    {"0", "Email-2", "EMAIL;TYPE=WORK,INTERNET:", "E-mail 2 - Value,E-mail 2 Address,"}, // work
                    
                    {"0", "Business Address", "ADR;TYPE=WORK:", "Organization 1 - Location,Address 1 - Formatted"},
                    {"1", "Business Address (structured)", "ADR;TYPE=WORK:;;", ""},
                    {"2", "Business Street", "", "Address 1 - Street,street,"},
                    {"2", "Business City", "", "Address 1 - City,city,"},
                    {"2", "Business State", "", "Address 1 - Region,state/province,state,province,Business state/province,"},
                    {"2", "Business Postal Code", "", "Address 1 - Postal Code,postal/ZIP code,postal,ZIP code,Business postal/ZIP code,"},
                    {"2", "Business Country", "", "Address 1 - Country,Business Country/Region,country/region,country,region,Business country/region,"},

                    {"0", "Website", "URL;TYPE=WORK:", "Web Page,Webpage,Homepage,web address,Business web address," },
                    {"0", "Personal Website", "URL:", "Home web address"},

                    {"0", "Home Phone", "TEL;TYPE=VOICE,HOME;VALUE=text:", ""},
                    {"0", "Home Fax", "TEL;TYPE=FAX,HOME;VALUE=text:", ""},

                    {"0", "Home Address", "ADR;TYPE=HOME:", ""},
                    {"1", "Home Address (structured)", "ADR;TYPE=HOME:;;", ""},
                    {"2", "Home Street", "", ""},
                    {"2", "Home City", "", ""},
                    {"2", "Home State", "", "Home state/province"},
                    {"2", "Home Postal Code", "", "Home postal/ZIP code"},
                    {"2", "Home Country", "", null}
                };
                // As in the first table, row 37's null alias is replaced with "Home
                // Country/Region".
                arrayProperty1[37, 3] = "Home Country/Region";
            }
            catch { }
        }

        /// <summary>
        /// Stamps semi-transparent red text onto each page of strFile and then replaces the file
        /// with the stamped copy.
        /// </summary>
        protected void WaterMarkPdf(string strFile)
        {
            // The last four characters are taken as the extension, so "report.pdf" gives a
            // temporary "report1.pdf".
            string strNewFile = strFile.Remove(strFile.Length - 4);
            strNewFile = strNewFile + "1.pdf";

            // iText reads the original and writes the stamped copy, so the two paths must differ.
            PdfDocument pdfDoc = new PdfDocument(new PdfReader(strFile), new PdfWriter(strNewFile));

            var pdfCanvas1 = new PdfCanvas(pdfDoc.GetFirstPage().NewContentStreamBefore(), new PdfResources(), pdfDoc);
            // Helvetica is one of the standard PDF fonts, so no font file is needed.
            var font = PdfFontFactory.CreateFont(FontProgramFactory.CreateFont("Helvetica"));
            int n = pdfDoc.GetNumberOfPages();
            // iText numbers pages from 1, so the loop covers 1 through n inclusive.
            for (int i = 1; i <= n; i++)
            {
                // A canvas built on the page appends to its content, so the text is drawn over
                // what is already there.
                PdfCanvas pageCanvas = new PdfCanvas(pdfDoc.GetPage(i));
                pageCanvas.SetFillColor(ColorConstants.RED);
                Paragraph paragraph = new Paragraph("www.vendor.example").SetFont(font).SetFontSize(30);
                // Saving the state keeps the red fill and the opacity limited to the stamp.
                pageCanvas.SaveState();
                PdfExtGState state = new PdfExtGState();
                // A fill opacity of 0.5 lets the page content show through the text.
                state.SetFillOpacity(0.5f);
                pageCanvas.SetExtGState(state);
                // The text is centred on x = 297 with its top at y = 450, in PDF points, and no
                // rotation.
                new Canvas(pageCanvas, pdfDoc.GetDefaultPageSize()).ShowTextAligned(paragraph, 297, 450, 1, TextAlignment.CENTER, VerticalAlignment.TOP, 0f);
                pageCanvas.RestoreState();
            }
            // Close writes the new document and releases both the reader and the writer.
            pdfDoc.Close();

            System.IO.File.Delete(strFile);
            // After the original is deleted, the stamped copy takes its path. The temporary name
            // no longer exists, and File.Delete does not throw for a missing file.
            System.IO.File.Move(strNewFile, strFile);
            System.IO.File.Delete(strNewFile);
        }
    }
}
