/*
 * Reads alarm screenshots with Tesseract OCR, reduces the text to a lookup key, matches it against
 * alarm tables in a local MySQL database, and announces the result as a label on the private
 * message queue sendalarm, logging each attempt to tbl_alarm. Constructing the form runs the whole
 * automatic pass: it lists the .jpg files, reads system.txt into fields, then runs Proccess on the
 * last file. An empty OCR result first goes to SelectRecipe, which may rewrite system.txt, start
 * an external program and end the process. The buttons offer manual OCR, manual linking of text to
 * an alarm id, and a batch pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using System.Drawing;
using System.IO;
using Tesseract;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Linq;
using System.Messaging;
using MySql.Data.MySqlClient;

namespace Tesseract_OCR
{
    /// <summary>
    /// Wraps the connection to the server that is not localhost. Each instance owns one connection
    /// and one command, and every call on that instance shares them.
    /// </summary>
    class DBClass
    {
        MySqlConnection cn = new MySqlConnection("server=sensors.example;database=sensor_data;password=YOUR_PASSWORD;username=sensor_user");
        MySqlCommand cmd = new MySqlCommand();
        MySqlDataAdapter da;

        /// <summary>
        /// Runs a statement that returns no rows. A failed Open is ignored, so an unreachable
        /// server shows up as the exception from ExecuteNonQuery, which reaches the caller after
        /// Close runs.
        /// </summary>
        public void RunInsertDeleteUpdateQry(string sql)
        {
            // Any exception from Open is swallowed here, including one raised because the
            // connection is already open.
            try
            {
                cn.Open();
            }
            catch
            {

            }
            cmd.Connection = cn;
            cmd.CommandText = sql;
            try
            {
                cmd.ExecuteNonQuery();
            }
            finally
            {
                // Close is wrapped so that an error while closing cannot replace the exception
                // from ExecuteNonQuery on its way to the caller.
                try
                {
                    cn.Close();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Leaves opening to MySqlDataAdapter.Fill, which opens a closed connection for the fill
        /// and closes it again. Query errors reach the caller. The adapter stays in the da field
        /// until the next call replaces it.
        /// </summary>
        public DataTable GetRecords(string sql)
        {
            DataTable dt = new DataTable();
            
            da = new MySqlDataAdapter(sql, cn);
            da.Fill(dt);
            return dt;
        }
    }


    /// <summary>
    /// Same pattern as DBClass, but bound to the local server. Every query that Form1 runs goes
    /// through this class.
    /// </summary>
    class DBClassLocal
    {
        MySqlConnection cn = new MySqlConnection("server=localhost;database=infinite;password=YOUR_PASSWORD;username=root");
        MySqlCommand cmd = new MySqlCommand();
        MySqlDataAdapter da;

        /// <summary>
        /// Opens, executes and closes on the shared connection with the same error handling as
        /// DBClass.RunInsertDeleteUpdateQry: a failed Open is swallowed, and any exception from
        /// ExecuteNonQuery surfaces after Close.
        /// </summary>
        public void RunInsertDeleteUpdateQry(string sql)
        {
            try
            {
                cn.Open();
            }
            catch
            {

            }
            cmd.Connection = cn;
            cmd.CommandText = sql;
            try
            {
                cmd.ExecuteNonQuery();
            }
            finally
            {
                try
                {
                    cn.Close();
                }
                catch
                {

                }
            }
        }

        public DataTable GetRecords(string sql, params MySqlParameter[] parameters)
        {
            DataTable dt = new DataTable();

            da = new MySqlDataAdapter(sql, cn);
            da.SelectCommand.Parameters.AddRange(parameters);
            da.Fill(dt);
            return dt;
        }
    }


    public partial class Form1 : Form
    {
        private OleDbConnection conn;

        /// <summary>
        /// Stays null when system.txt has no sc line; string concatenation then treats it as empty,
        /// so the queued label becomes ",1".
        /// </summary>
        string strSecs_Code;
        int intSecs_Code;
        /// <summary>
        /// Chooses the lookup in Proccess. "Code" matches alarm_code exactly in tbl_alarm_list, and
        /// "Text" does a substring LIKE on tbl_alarm_list_ref. Any other value leaves the query
        /// string empty.
        /// </summary>
        string strCompareBy;

        /// <summary>
        /// Holds the '|'-separated fragments from the ts= line. Proccess and btOCR_Click remove
        /// each of them from the OCR text, but btnStart_Click does not.
        /// </summary>
        private string strReplaceTroubleshootText = "";
        /// <summary>
        /// Holds the alarm id from the id= line. An empty value means no linked alarm, and "0" sets
        /// boolPopUp. Any other value is looked up in tbl_alarm_list by id, and its
        /// alarm_code_to_queue is queued.
        /// </summary>
        private string strLibraryLinkedID = "";

        /// <summary>
        /// When false, unidentified text queues strSecs_Code. When true, the linked-id branch in
        /// Proccess runs instead and may store the text in tbl_capturing_library. The constructor
        /// sets it false.
        /// </summary>
        private bool boolDontPushUnidentified;
        private bool boolPopUp;

        /// <summary>
        /// The order matters. Files must fill lstFile before Proccess reads its last entry, and the
        /// system.txt settings must be loaded before Proccess uses them. All of this runs during
        /// construction, so Application.Run shows the form only after the automatic pass finishes,
        /// and not at all if SelectRecipe exits the process.
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            Files();

            strCompareBy = "Code";

            string strAll = System.IO.File.ReadAllText("system.txt");

            // Lines without a ts, id or sc prefix are ignored here. SelectRecipe rewrites the
            // fifth and sixth lines of the same file.
            string[] strLines = System.IO.File.ReadAllLines("system.txt");

            // Only lines starting with "ts", "id" or "sc" are used here. Every line must be at least
            // two characters long, since Substring(0, 2) throws on a shorter or blank line and the
            // form then fails to construct.
            foreach (string strLine in strLines)
            {
                if (strLine.Substring(0, 2) == "ts")
                {
                    // Replace removes every "ts=" in the line, not only the prefix. For example,
                    // "ts=Alarm|Warning" becomes "Alarm|Warning".
                    strReplaceTroubleshootText = strLine.Replace("ts=", "");
                }
                else if (strLine.Substring(0, 2) == "id")
                {
                    strLibraryLinkedID = strLine.Replace("id=", "");
                }
                else if (strLine.Substring(0, 2) == "sc")
                {
                    // The code queued and logged for text that matches no alarm.
                    strSecs_Code = strLine.Replace("sc=", "");
                }
            }


            boolDontPushUnidentified = false;
            boolPopUp = false;

            Proccess();
        }
        
       
        /// <summary>
        /// Manual check: OCRs a chosen image with a tessdata folder relative to the working
        /// directory and shows the cleaned text, without touching the database or the queue.
        /// </summary>
        private void btOCR_Click(object sender, EventArgs e)
        {

            txtResult.Clear();
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                Bitmap OCRImage = new Bitmap(openFileDialog.FileName);


                TesseractEngine OCREngine = new TesseractEngine(@"./tessdata", "eng", EngineMode.TesseractOnly);
                Page OCRPage = OCREngine.Process(OCRImage);

                txtResult.Text = OCRPage.GetText();

                OCRPage.Dispose();
                OCREngine.Dispose();
                OCRImage.Dispose();

                // Flattens line breaks to single spaces. For example, "E12\r\nDoor open\n" becomes
                // "E12 Door open", because Trim first removes the trailing break.
                string strResult = txtResult.Text.Trim().Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ");

                // Also turns each tab into a space.
                strResult = Regex.Replace(strResult.Trim(), @"\t|\n|\r", " ");
                strResult = strResult.Replace('\r', '\n');
                strResult = strResult.Replace(Environment.NewLine, " ");

                // Removals are exact and case-sensitive, and they include the spaces written
                // inside each fragment.
                strResult = strResult.Replace("  L Load/Unload Wafer", "");
                strResult = strResult.Replace("LPiC Loader  ", "");

                // String.Replace throws ArgumentException on an empty search string, so no
                // fragment may be empty. A missing ts line, "ts=" with nothing after it, or a
                // doubled or trailing '|' makes this loop throw.
                string[] strRemove = strReplaceTroubleshootText.Split('|');

                foreach (string strFragment in strRemove)
                {
                    strResult = strResult.Replace(strFragment, "");
                }

                // Drops the parentheses but keeps their contents; for example, "E12 (Door)"
                // becomes "E12 Door".
                strResult = strResult.Replace("(", "");
                strResult = strResult.Replace(")", "");

                // Removes at most one trailing space, then at most one trailing carriage return.
                // On an empty string Substring(-1) throws and the catch leaves the string empty.
                // If removing the space empties the string, the second check throws the same way.
                try
                {
                    if (strResult.Substring(strResult.Length - 1) == " ")
                    {
                        strResult = strResult.Remove(strResult.Length - 1);
                    }
                    if (strResult.Substring(strResult.Length - 1) == "\r")
                    {
                        strResult = strResult.Remove(strResult.Length - 1);
                    }
                }
                catch
                {

                }

                txtResult.Text = strResult;
            }
        }

        /// <summary>
        /// Fills lstFile with the full paths of .jpg files directly inside the fixed alarm folder,
        /// not its subfolders, in the order Directory.GetFiles returns them. Proccess and
        /// btnLink_Click use the last entry. A missing folder makes GetFiles throw during
        /// construction.
        /// </summary>
        private void Files()
        {
            string[] filePaths = Directory.GetFiles(@"C:\Infinite\Alarm", "*.jpg");

            foreach (var file in filePaths)
            {
                lstFile.Items.Add(file);
            }
        }

        /// <summary>
        /// Returns true only when s has no lowercase character and every character is a letter or
        /// digit. For example, "E12" passes, while "e12" and "E-12" fail. An empty string has
        /// nothing to reject and returns true.
        /// </summary>
        public static bool IsAllLettersOrDigits(string s)
        {
            if (s.Any(char.IsLower))
            {
                return false;
            }
            else
            {
                // Check for non-letter/digit characters.
                foreach (var ch in s)
                    if (!char.IsLetterOrDigit(ch)) return false;
                return true;
            }
        }
        /// <summary>
        /// Tries the next enhancer setting after an empty OCR result. It takes the first row of
        /// tbl_enhancer_recipe with tried = 0, writes its min and max into the fifth and sixth
        /// lines of system.txt, marks that row tried, starts the enhancer program and ends this
        /// process. With no untried row it returns 0 and changes nothing, so successive empty runs
        /// go through the recipes one per run.
        /// </summary>
        int SelectRecipe()
        {
            int intReturn = 0;

            string[] arrLine;

            List<string> list = new List<string>();
            // The StreamReader owns the FileStream, so disposing the reader at the end of the
            // using block also closes the file before it is rewritten below.
            FileStream fileStream = new FileStream("system.txt", FileMode.Open, FileAccess.Read);
            using (StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8))
            {
                string line;
                while ((line = streamReader.ReadLine()) != null)
                {
                    list.Add(line);
                }
            }
            arrLine = list.ToArray();

            string strSQL;
            DataTable dtRecipe;
            DBClassLocal dbcnlocal;

            strSQL = "";
            dtRecipe = new DataTable();
            dbcnlocal = new DBClassLocal();


            strSQL = "select * from tbl_enhancer_recipe where tried = 0";
            dtRecipe = dbcnlocal.GetRecords(strSQL);

            if (dtRecipe.Rows.Count > 0)
            {
                // Indexes 4 and 5 are the fifth and sixth lines. system.txt must have at least
                // nine lines, or indexing here or in the rewrite throws IndexOutOfRangeException.
                arrLine[4] = "min=" + dtRecipe.Rows[0]["min"].ToString();
                arrLine[5] = "max=" + dtRecipe.Rows[0]["max"].ToString();

                // Only the first nine lines are written back, so any later lines are dropped from
                // the file.
                using (StreamWriter file = new StreamWriter("system.txt"))
                {
                    file.WriteLine(arrLine[0]);
                    file.WriteLine(arrLine[1]);
                    file.WriteLine(arrLine[2]);
                    file.WriteLine(arrLine[3]);
                    file.WriteLine(arrLine[4]);
                    file.WriteLine(arrLine[5]);
                    file.WriteLine(arrLine[6]);
                    file.WriteLine(arrLine[7]);
                    file.WriteLine(arrLine[8]);
                }

                // The row is marked tried before the external program starts, so it no longer
                // matches tried = 0 on the next call.
                strSQL = "update tbl_enhancer_recipe set tried = '1' where id = " + dtRecipe.Rows[0]["id"].ToString();
                dbcnlocal.RunInsertDeleteUpdateQry(strSQL);

                Process.Start(@"C:\ProgramData\MyInf\proImgEnhancer.exe");
                // Environment.Exit ends the process here, so the return below is reached only when
                // no untried row was found.
                Environment.Exit(0);

                intReturn = 1;
            }
            return intReturn;
        }   
        /// <summary>
        /// Automatic pass for one image: OCR the last file in lstFile, clean the text the same way
        /// as btOCR_Click, then branch. Empty text goes through the recipe retry and then the
        /// unidentified path. Other text is matched by alarm code, then through
        /// tbl_capturing_library, and falls back to the unidentified path. Each path queues a label
        /// of the form "&lt;code&gt;,1" and inserts a tbl_alarm row with the local date and time.
        /// </summary>
        private void Proccess()
        {
                string strSQL;
                string strFilename;
                string strResult;
                
                // lstFile must hold at least one file. With none, index -1 throws
                // ArgumentOutOfRangeException inside the constructor.
                strFilename = lstFile.Items[lstFile.Items.Count - 1].ToString();

                Bitmap OCRImage = new Bitmap(strFilename);

               
                // Reads language data from a fixed absolute tessdata folder, unlike btOCR_Click.
                TesseractEngine OCREngine = new TesseractEngine(@"C:/ProgramData/MyInf/tessdata", "eng", EngineMode.TesseractOnly);
                Page OCRPage = OCREngine.Process(OCRImage);

                txtResult.Text = OCRPage.GetText();

                strResult = OCRPage.GetText();

                OCRPage.Dispose();
                OCREngine.Dispose();
                OCRImage.Dispose();

                string strResult2 = strResult.Trim().Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ");

                strResult2 = Regex.Replace(strResult2.Trim(), @"\t|\n|\r", " ");
                strResult2 = strResult2.Replace('\r', '\n');
                strResult2 = strResult2.Replace(Environment.NewLine, " ");

                strResult2 = strResult2.Replace("  L Load/Unload Wafer", "");
                strResult2 = strResult2.Replace("LPiC Loader  ", "");

                // The fragment rule from btOCR_Click applies here too: an empty fragment makes
                // Replace throw, this time during construction.
                string[] strRemove = strReplaceTroubleshootText.Split('|');

                foreach (string strFragment in strRemove)
                {
                    strResult2 = strResult2.Replace(strFragment, "");
                }
                strResult2 = strResult2.Replace("(", "");
                strResult2 = strResult2.Replace(")", "");

                try
                {
                    if (strResult2.Substring(strResult2.Length - 1) == " ")
                    {
                        strResult2 = strResult2.Remove(strResult2.Length - 1);
                    }
                    if (strResult2.Substring(strResult2.Length - 1) == "\r")
                    {
                        strResult2 = strResult2.Remove(strResult2.Length - 1);
                    }
                }
                catch
                {

                }

                txtResult.Text = strResult2;

                // The text is empty when OCR read nothing, or when everything it read was removed
                // as fragments, parentheses or a trailing space.
                if (strResult2 == "")
                {
                    // SelectRecipe exits the process when it finds an untried recipe, so the code
                    // below runs only once every recipe is marked tried.
                    if (SelectRecipe() == 1)
                    {
                        return;
                    }

                    if (!boolDontPushUnidentified)
                    {
                        PushMessage(strSecs_Code + ",1", "", @".\private$\sendalarm");//send unidentify alarm
                    }

                    string strRecord;
                    DataTable dtRecord = new DataTable();
                    DBClass dbcn = new DBClass();
                    DBClassLocal dbcnlocal = new DBClassLocal();

                    // Logged as "Unidentified ERROR" with the sc code. The data column gets
                    // txtResult's text, which at this point equals the empty cleaned result.
                    strRecord = "insert into tbl_alarm (alarm_code, alarm, file, data, date, time) values (";
                    strRecord = strRecord + "'" + strSecs_Code + "', ";
                    strRecord = strRecord + "'Unidentified ERROR', ";
                    strRecord = strRecord + "'" + MySqlHelper.EscapeString(strFilename) + "', ";
                    strRecord = strRecord + "'" + MySqlHelper.EscapeString(txtResult.Text.Trim()) + "', ";
                    // Date and time go into separate columns, as yyyy-MM-dd text and as 24-hour
                    // HH:mm:ss text.
                    strRecord = strRecord + "'" + System.DateTime.Now.ToString("yyyy-MM-dd") + "', ";
                    strRecord = strRecord + "'" + System.DateTime.Now.ToString("HH:mm:ss") + "') ";
                    dbcnlocal.RunInsertDeleteUpdateQry(strRecord);


                    // The linked id runs here regardless of boolDontPushUnidentified, so an empty
                    // result can queue both the sc code and the linked alarm.
                    if (strLibraryLinkedID != "")
                    {
                        if (strLibraryLinkedID != "0")
                        {
                            strSQL = "SELECT * FROM tbl_alarm_list where id = '" + MySqlHelper.EscapeString(strLibraryLinkedID) + "'";
                            dtRecord = dbcnlocal.GetRecords(strSQL);
                            // Rows[0] requires the id to exist in tbl_alarm_list. With no row it
                            // throws IndexOutOfRangeException.
                            PushMessage(dtRecord.Rows[0]["alarm_code_to_queue"].ToString() + ",1", "", @".\private$\sendalarm");//send linked alarm
                        }
                        else if (strLibraryLinkedID == "0")
                        {
                            boolPopUp = true;
                        }
                    }
                }
                else
                {
                    string strSQL1;
                    DataTable dtTable1 = new DataTable();
                    DBClass dbcn = new DBClass();
                    DBClassLocal dbcnlocal = new DBClassLocal();

                    strSQL1 = "SELECT * FROM tbl_alarm_list";
                    dtTable1 = dbcnlocal.GetRecords(strSQL1);

                    int intNoOfRecord = dtTable1.Rows.Count;

                    txtResult.Text = strResult2;

                    long lngReserveSecs_Code = intSecs_Code + intNoOfRecord;
                    string strReserveSecs_Code = lngReserveSecs_Code.ToString();

                    string strSearchCriteria = "";
                    DataTable dtRecord = new DataTable();
                    DBClassLocal dbcnlocal1 = new DBClassLocal();

                    // The constructor sets strCompareBy to "Code", so the exact alarm_code match
                    // is the one in effect.
                    if (strCompareBy == "Code")
                    {
                        strSearchCriteria = "select * from tbl_alarm_list where alarm_code = '" + MySqlHelper.EscapeString(strResult2) + "'";
                    }
                    else if (strCompareBy == "Text")
                    {
                        // The text is wrapped in % on both sides, so a row matches when its
                        // alarm_string contains the OCR text anywhere.
                        strSearchCriteria = "select * from tbl_alarm_list_ref where alarm_string like '%" + MySqlHelper.EscapeString(strResult2) + "%'";
                    }

                    dtTable1 = dbcnlocal1.GetRecords(strSearchCriteria);

                    if (dtTable1.Rows.Count > 0)
                    {
                        // Only the first matching row is used. The recognised text itself is
                        // stored as alarm_code, alarm and data.
                        PushMessage(dtTable1.Rows[0]["alarm_code_to_queue"].ToString() + ",1", "", @".\private$\sendalarm");//send
                        strSQL1 = "insert into tbl_alarm (alarm_code, alarm, file, date, time, data) values (";
                        strSQL1 = strSQL1 + "'" + MySqlHelper.EscapeString(strResult2) + "', ";
                        strSQL1 = strSQL1 + "'" + MySqlHelper.EscapeString(strResult2) + "', ";
                        strSQL1 = strSQL1 + "'" + MySqlHelper.EscapeString(strFilename) + "', ";
                        strSQL1 = strSQL1 + "'" + System.DateTime.Now.ToString("yyyy-MM-dd") + "', ";
                        strSQL1 = strSQL1 + "'" + System.DateTime.Now.ToString("HH:mm:ss") + "', ";
                        strSQL1 = strSQL1 + "'" + MySqlHelper.EscapeString(strResult2) + "') ";
                        dbcnlocal.RunInsertDeleteUpdateQry(strSQL1);
                        boolPopUp = false;
                    }
                    else
                    {
                        // Second lookup: finds the tbl_alarm_list rows that tbl_capturing_library
                        // links to this exact text. Those links come from btnLink_Click or from
                        // the linked-id branch below.
                        strSearchCriteria = "select * from tbl_alarm_list where id in ";
                        strSearchCriteria = strSearchCriteria + "(select link_to_alarm_id from tbl_capturing_library where captured_string = '" + MySqlHelper.EscapeString(strResult2) + "')";
                        dtTable1 = dbcnlocal1.GetRecords(strSearchCriteria);

                        if (dtTable1.Rows.Count > 0)
                        {
                            PushMessage(dtTable1.Rows[0]["alarm_code_to_queue"].ToString() + ",1", "", @".\private$\sendalarm");//send
                            // Unlike the direct match, this row stores the list's
                            // alarm_code_to_queue and alarm_string, and keeps the OCR text only in
                            // data.
                            strSQL1 = "insert into tbl_alarm (alarm_code, alarm, file, data, date, time) values (";
                            strSQL1 = strSQL1 + "'" + MySqlHelper.EscapeString(dtTable1.Rows[0]["alarm_code_to_queue"].ToString()) + "', ";
                            strSQL1 = strSQL1 + "'" + MySqlHelper.EscapeString(dtTable1.Rows[0]["alarm_string"].ToString()) + "', ";
                            strSQL1 = strSQL1 + "'" + MySqlHelper.EscapeString(strFilename) + "', ";
                            strSQL1 = strSQL1 + "'" + MySqlHelper.EscapeString(strResult2) + "', ";
                            strSQL1 = strSQL1 + "'" + System.DateTime.Now.ToString("yyyy-MM-dd") + "', ";
                            strSQL1 = strSQL1 + "'" + System.DateTime.Now.ToString("HH:mm:ss") + "') ";
                            dbcnlocal.RunInsertDeleteUpdateQry(strSQL1);
                            boolPopUp = false;
                        }
                        else
                        {
                            // Only one of the two actions runs: queue the sc code, or, when
                            // unidentified pushes are turned off, try the configured linked id.
                            if (!boolDontPushUnidentified)
                            {
                                PushMessage(strSecs_Code + ",1", "", @".\private$\sendalarm");//send unidentify alarm
                            }
                            else
                            {
                                if (strLibraryLinkedID != "")
                                {
                                    if (strLibraryLinkedID != "0")
                                    {
                                        strSQL1 = "SELECT * FROM tbl_alarm_list where id = '" + MySqlHelper.EscapeString(strLibraryLinkedID) + "'";
                                        dtRecord = dbcnlocal.GetRecords(strSQL1);
                                        PushMessage(dtRecord.Rows[0]["alarm_code_to_queue"].ToString() + ",1", "", @".\private$\sendalarm");//send linked alarm


                                        // Records the OCR text against the linked id, so the
                                        // capturing-library lookup above matches the same text on
                                        // later runs. txtResult already holds the cleaned text
                                        // here.
                                        strSearchCriteria = "insert into tbl_capturing_library (captured_string, link_to_alarm_id) values (";
                                        strSearchCriteria = strSearchCriteria + "'" + MySqlHelper.EscapeString(txtResult.Text) + "', ";
                                        strSearchCriteria = strSearchCriteria + "'" + MySqlHelper.EscapeString(strLibraryLinkedID) + "') ";

                                        dbcnlocal1.RunInsertDeleteUpdateQry(strSearchCriteria);
                                        boolPopUp = false;
                                    }
                                    else if (strLibraryLinkedID == "0")
                                    {
                                        boolPopUp = true;
                                    }
                                }
                            }

                            // Runs for every unmatched text, including after a linked alarm was
                            // queued, so the log still records it as unidentified.
                            strSQL1 = "insert into tbl_alarm (alarm_code, alarm, file, data, date, time) values (";
                            strSQL1 = strSQL1 + "'" + strSecs_Code + "', ";
                            strSQL1 = strSQL1 + "'Unidentified ERROR', ";
                            strSQL1 = strSQL1 + "'" + MySqlHelper.EscapeString(strFilename) + "', ";
                            strSQL1 = strSQL1 + "'" + MySqlHelper.EscapeString(strResult2) + "', ";
                            strSQL1 = strSQL1 + "'" + System.DateTime.Now.ToString("yyyy-MM-dd") + "', ";
                            strSQL1 = strSQL1 + "'" + System.DateTime.Now.ToString("HH:mm:ss") + "') ";
                            dbcnlocal.RunInsertDeleteUpdateQry(strSQL1);
                        }
                    }
                }
            
        }

        /// <summary>
        /// Each call opens the queue by path, sends one message and disposes the queue object.
        /// Callers put the alarm code and ",1" in the label and send an empty body, so receivers
        /// must read the label.
        /// </summary>
        private void PushMessage(string strLabel, string strMessage, string strQueuePath)
        {
            var myQueue = new MessageQueue(strQueuePath);
            var msg = new System.Messaging.Message(strMessage);
            myQueue.Send(msg, strLabel);
            myQueue.Dispose();
        }

        /// <summary>
        /// Stores the shown text against the id typed in txtLinkToAlarmCode, then reads it back
        /// joined to tbl_alarm_list. A match is found only when that id exists in tbl_alarm_list;
        /// the alarm is then queued and logged for the last listed image. As the form's
        /// AcceptButton, it also runs when Enter is pressed.
        /// </summary>
        private void btnLink_Click(object sender, EventArgs e)
        {
            string strSQL = "";
            DBClassLocal dbcnlocal = new DBClassLocal();

            DataTable dtTable1 = new DataTable();

            string strImage;
            
            // Same last-file rule as in Proccess: lstFile must not be empty.
            strImage = lstFile.Items[lstFile.Items.Count - 1].ToString();

            strSQL = "insert into tbl_capturing_library (captured_string, link_to_alarm_id) values (";
            strSQL = strSQL + "'" + MySqlHelper.EscapeString(txtResult.Text) + "', ";
            strSQL = strSQL + "'" + MySqlHelper.EscapeString(txtLinkToAlarmCode.Text) + "') ";
            dbcnlocal.RunInsertDeleteUpdateQry(strSQL);

            strSQL = "select * from tbl_alarm_list where id in ";
            // The id is passed as the @id parameter while the text is escaped inline. The row
            // inserted just above is what lets this query match.
            strSQL = strSQL + "(select link_to_alarm_id from tbl_capturing_library where captured_string = '" + MySqlHelper.EscapeString(txtResult.Text) + "' and link_to_alarm_id = @id)";
            dtTable1 = dbcnlocal.GetRecords(strSQL, new MySqlParameter("@id", txtLinkToAlarmCode.Text));

            if (dtTable1.Rows.Count > 0)
            {
                PushMessage(dtTable1.Rows[0]["alarm_code_to_queue"].ToString() + ",1", "", @".\private$\sendalarm");//send alarm by using linked code
                string strRecord;
                strRecord = "insert into tbl_alarm (alarm_code, alarm, file, data, date, time) values (";
                strRecord = strRecord + "'" + MySqlHelper.EscapeString(dtTable1.Rows[0]["alarm_code_to_queue"].ToString()) + "', ";
                strRecord = strRecord + "'" + MySqlHelper.EscapeString(dtTable1.Rows[0]["alarm_string"].ToString()) + "', ";
                strRecord = strRecord + "'" + MySqlHelper.EscapeString(strImage) + "', ";
                strRecord = strRecord + "'" + MySqlHelper.EscapeString(txtResult.Text) + "', ";
                strRecord = strRecord + "'" + System.DateTime.Now.ToString("yyyy-MM-dd") + "', ";
                strRecord = strRecord + "'" + System.DateTime.Now.ToString("HH:mm:ss") + "') ";
                dbcnlocal.RunInsertDeleteUpdateQry(strRecord);

            }


            txtLinkToAlarmCode.Text = "";
            // Ends the whole application after one link, so the next run starts again from the
            // constructor.
            Environment.Exit(0);
        }

        /// <summary>
        /// Batch pass over every listed file. Each non-empty result is copied to the alarm folder
        /// under the working directory and logged as its own alarm_code. There is no lookup, no
        /// queue message, and no fragment or parenthesis removal here, so the keys can differ from
        /// those Proccess builds for the same image.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            // Maximum equals the file count, so one step per file fills the bar exactly from a
            // Value of 0, which each pass starts from.
            progressBar1.Maximum = lstFile.Items.Count;
            progressBar1.Value = 0;
            string strRecord;
            DBClassLocal dbcnlocal = new DBClassLocal();
            foreach (var file in lstFile.Items)
            {
                string strFilename;
                string strResult;

                strFilename = file.ToString();

                Bitmap OCRImage = new Bitmap(strFilename);


                // A new engine is built and disposed for each file.
                TesseractEngine OCREngine = new TesseractEngine(@"C:/ProgramData/MyInf/tessdata", "eng", EngineMode.TesseractOnly);
                Page OCRPage = OCREngine.Process(OCRImage);

                txtResult.Text = OCRPage.GetText();

                strResult = OCRPage.GetText();

                OCRPage.Dispose();
                OCREngine.Dispose();
                OCRImage.Dispose();

                string strResult2 = strResult.Trim().Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ");

                strResult2 = Regex.Replace(strResult2.Trim(), @"\t|\n|\r", " ");
                strResult2 = strResult2.Replace('\r', ' ');
                strResult2 = strResult2.Replace(Environment.NewLine, " ");

                strResult2 = strResult2.Replace("  L Load/Unload Wafer", "");
                strResult2 = strResult2.Replace("LPiC Loader  ", "");
                strResult2 = strResult2.Replace("\n", " ").Replace("\r", " ");

                try
                {
                    if (strResult2.Substring(strResult2.Length - 1) == " ")
                    {
                        strResult2 = strResult2.Remove(strResult2.Length - 1);
                    }
                    if (strResult2.Substring(strResult2.Length - 1) == "\r")
                    {
                        strResult2 = strResult2.Remove(strResult2.Length - 1);
                    }
                }
                catch
                {

                }

                txtResult.Text = strResult2;
                
                // An empty result gets only the progress step.
                if (txtResult.Text == "")
                {
                
                }
                else
                {
                    string[] strSplit = file.ToString().Split('\\');
                    // Keeps only the file name after the last backslash. The relative alarm folder
                    // must already exist, and an existing copy is overwritten.
                    File.Copy(file.ToString(), "alarm\\" + strSplit[strSplit.Length - 1], true);

                    strRecord = "insert into tbl_alarm (alarm_code, alarm, file, date, time, data) values (";
                    strRecord = strRecord + "'" + MySqlHelper.EscapeString(strResult2) + "', ";
                    strRecord = strRecord + "'" + MySqlHelper.EscapeString(strResult2) + "', ";
                    strRecord = strRecord + "'" + MySqlHelper.EscapeString(strFilename) + "', ";
                    strRecord = strRecord + "'" + System.DateTime.Now.ToString("yyyy-MM-dd") + "', ";
                    strRecord = strRecord + "'" + System.DateTime.Now.ToString("HH:mm:ss") + "', ";
                    strRecord = strRecord + "'" + MySqlHelper.EscapeString(strResult2) + "') ";
                    dbcnlocal.RunInsertDeleteUpdateQry(strRecord);

                }
               
                progressBar1.Value = progressBar1.Value + 1;
                
            }

            MessageBox.Show("Done");
        }
    }
}
