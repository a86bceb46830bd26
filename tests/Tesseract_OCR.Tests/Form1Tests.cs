/*
 * Tests run the OCR form end to end. Each test draws text into a JPEG screenshot inside a fresh
 * temporary working folder and seeds a MySQL database. It then either builds Form1 in process or
 * starts the program under Mono, and reads back what happened. Outcomes are checked through the
 * labels left on the private message queue, the tbl_alarm and tbl_capturing_library rows,
 * system.txt and the enhancer log. The constructor clears the tables, seeds two alarms and drains
 * the queue, so no earlier message or row leaks into a test. Tests that need input drive windows
 * with background xdotool commands. Parallel runs are off because tests share the process working
 * directory, the database and the queue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tesseract_OCR.Tests
{
    /// <summary>
    /// Drives Form1 as Program does, in a fresh working folder laid out as setup.sh lays out run/,
    /// against the database infinite and the queue .\private$\sendalarm that the code names.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Under Mono on Linux neither the drive prefix nor the backslashes root this path, so
        /// Path.Combine with dir yields a folder inside the working folder. The bare string is also
        /// what the file column of tbl_alarm is compared against.
        /// </summary>
        static readonly string Screenshots = @"C:\Infinite\Alarm";

        /// <summary>
        /// Each test instance gets its own uniquely named folder, and Dispose deletes it
        /// afterwards.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "infinite-ocr-" + Guid.NewGuid().ToString("N"));
        readonly MessageQueue queue = new MessageQueue(@".\private$\sendalarm");
        /// <summary>
        /// The format matches date_format(date, '%Y-%m-%d') in Logged, so the date columns compare
        /// as plain strings.
        /// </summary>
        readonly string today = DateTime.Now.ToString("yyyy-MM-dd");
        Form1 form;

        public Form1Tests()
        {
            foreach (string folder in new[] { Screenshots, @"alarm\Alarm", "C:/ProgramData/MyInf/tessdata", "tessdata" })
            {
                Directory.CreateDirectory(Path.Combine(dir, folder));
            }
            // The copied system.txt is the one that later tests edit and read back as the
            // program's settings.
            File.Copy(Path.Combine(Bin, "system.txt"), Path.Combine(dir, "system.txt"));
            File.Copy(Path.Combine(Bin, "tessdata/eng.traineddata"), Path.Combine(dir, "tessdata/eng.traineddata"));
            File.Copy(Path.Combine(Bin, "tessdata/eng.traineddata"), Path.Combine(dir, "C:/ProgramData/MyInf/tessdata/eng.traineddata"));
            // Form1 built in process resolves its relative paths from here. StartProgram sets the
            // same folder as WorkingDirectory for the separate process.
            Environment.CurrentDirectory = dir;

            foreach (string table in new[] { "tbl_alarm", "tbl_alarm_list", "tbl_capturing_library", "tbl_enhancer_recipe" })
            {
                Rows("delete from " + table);
            }
            // Seeds row 1, whose alarm code "E102 Door" maps to queue code 102, and row 2, whose
            // code "E7" maps to 7. The expected labels "102,1" and "7,1" come from these rows.
            Rows("insert into tbl_alarm_list (id, alarm_code, alarm_string, alarm_code_to_queue) values (1, @p0, @p1, @p2), (2, @p3, @p4, @p5)",
                "E102 Door", "Door open", "102", "E7", "Vacuum low", "7");
            // Discards messages left on the queue by earlier runs, so each test sees only its own
            // labels.
            Labels();
        }

        public void Dispose()
        {
            // Form stays null in tests that run the program as a separate process.
            form?.Dispose();
            // Moves out of dir before deleting it, so later tests do not start inside a removed
            // folder.
            Environment.CurrentDirectory = Bin;
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TextEqualToAnAlarmCodeQueuesAndLogsThatAlarm()
        {
            Screenshot("s.jpg", "E102 (Door) Troubleshoot");

            // The whole read, queue and log pass runs inside the constructor, because the
            // assertions follow with no further call.
            form = new Form1();

            Assert.Equal(new[] { "102,1" }, Labels());
            // Columns are alarm_code|alarm|file|data|date. The expected data "E102 Door" shows
            // that the brackets and the trailing word are gone from the matched text.
            Assert.Equal(new[] { "E102 Door|E102 Door|" + Shot("s.jpg") + "|E102 Door|" + today }, Logged());
        }

        [Fact]
        public void TextInTheCapturingLibraryQueuesAndLogsTheLinkedAlarm()
        {
            Rows("insert into tbl_capturing_library (captured_string, link_to_alarm_id) values (@p0, 2)", "Pump Fault 9");
            Screenshot("s.jpg", "Pump Fault 9");

            form = new Form1();

            Assert.Equal(new[] { "7,1" }, Labels());
            Assert.Equal(new[] { "7|Vacuum low|" + Shot("s.jpg") + "|Pump Fault 9|" + today }, Logged());
        }

        [Fact]
        public void TextThatMatchesNothingQueuesAndLogsTheScCode()
        {
            Screenshot("s.jpg", "Nothing Known 42");

            form = new Form1();

            Assert.Equal(new[] { "9999,1" }, Labels());
            Assert.Equal(new[] { "9999|Unidentified ERROR|" + Shot("s.jpg") + "|Nothing Known 42|" + today }, Logged());
        }

        [Fact]
        public void EmptyReadAppliesTheNextUntriedRecipeAndEnds()
        {
            // The first recipe is already tried and the second is not, and a blank image gives an
            // empty read.
            Rows("insert into tbl_enhancer_recipe (min, max, tried) values (10, 100, 1), (30, 200, 0)");
            Screenshot("s.jpg", "");

            // Runs out of process because this path ends the program.
            using (Process program = StartProgram())
            {
                Assert.True(program.WaitForExit(60000), "the program did not end");
            }

            string[] lines = File.ReadAllLines("system.txt");
            Assert.Equal(9, lines.Length);
            Assert.Equal("min=30", lines[4]);
            Assert.Equal("max=200", lines[5]);
            // Only the recipe that was picked changes its tried flag.
            Assert.Equal(new[] { "10|100|1", "30|200|1" }, Rows("select min, max, tried from tbl_enhancer_recipe order by id"));
            Assert.Contains("min=30 max=200", Trace());
            Assert.Empty(Logged());
        }

        [Fact]
        public void EmptyReadWithNoUntriedRecipeQueuesTheUnidentifiedAndTheIdAlarm()
        {
            Rows("insert into tbl_enhancer_recipe (min, max, tried) values (10, 100, 1)");
            // Rewrites the empty "id=" line to point at alarm row 2. That row's queue code 7 is
            // the second label expected below.
            File.WriteAllLines("system.txt", File.ReadAllLines("system.txt").Select(line => line == "id=" ? "id=2" : line));
            Screenshot("s.jpg", "");

            form = new Form1();

            Assert.Equal(new[] { "9999,1", "7,1" }, Labels());
            // Data is empty because DBNull joins as an empty string in Rows.
            Assert.Equal(new[] { "9999|Unidentified ERROR|" + Shot("s.jpg") + "||" + today }, Logged());
        }

        [Fact]
        public void ProcessButtonShowsTheCleanedTextOfTheChosenFileOnly()
        {
            Screenshot("s.jpg", "Nothing Known 42");
            string chosen = Path.Combine(dir, "chosen.jpg");
            Draw(chosen, "E7 (Vacuum) Help");
            form = new Form1();
            form.Show();
            // Drains the labels and rows from the constructor pass, so the assertions only see
            // what the button does.
            Labels();
            Rows("delete from tbl_alarm");

            // Mono's dialog opens in the Desktop folder and shows an error box when there is none.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            // Starts before the click, because PerformClick blocks while the modal Open dialog
            // waits. xdotool types the full path there and confirms it.
            using (Process answer = Xdotool("search --sync --onlyvisible --name '^Open$' windowfocus --sync type --delay 50 '" + chosen + "'", "key Return"))
            {
                Control<Button>("btOCR").PerformClick();
                answer.WaitForExit();
            }

            Assert.Equal("E7 Vacuum", Control<TextBox>("txtResult").Text);
            Assert.Empty(Labels());
            Assert.Empty(Logged());
        }

        [Fact]
        public void LinkTypedAtTheFormLinksQueuesAndLogsThatAlarm()
        {
            Link("2");

            Assert.Equal(new[] { "Nothing Known 42|2" }, Rows("select captured_string, link_to_alarm_id from tbl_capturing_library"));
            Assert.Equal(new[] { "9999,1", "7,1" }, Labels());
            // Last is used because starting the program first logs the unidentified alarm as its
            // own row.
            Assert.Equal("7|Vacuum low|" + Shot("s.jpg") + "|Nothing Known 42|" + today, Logged().Last());
        }

        [Fact]
        public void LinkToAnIdThatMatchesNoAlarmKeepsTheLinkRowAndQueuesNothing()
        {
            Link("999");

            Assert.Equal(new[] { "Nothing Known 42|999" }, Rows("select captured_string, link_to_alarm_id from tbl_capturing_library"));
            Assert.Equal(new[] { "9999,1" }, Labels());
            Assert.Single(Logged());
        }

        [Fact]
        public void BatchPassCopiesAndLogsEveryListedScreenshot()
        {
            Screenshot("a.jpg", "Pump Fault 9");
            Screenshot("b.jpg", "Nothing Known 42");
            form = new Form1();
            form.Show();
            Labels();

            Button start = Control<Button>("btnStart");
            start.Enabled = true;
            // A second pass runs as the first, and each pass lets go of its bitmaps, engines and
            // pages: left to the collector, they hold some 13 MB from malloc per file.
            for (int pass = 0; pass < 2; pass++)
            {
                Rows("delete from tbl_alarm");
                // Measures the test process itself, since the form runs in it.
                long memory = InUse();
                // Answers "Done" until the pass ends: a Return that comes before the box is ready is lost.
                using (Process answer = Process.Start(new ProcessStartInfo("sh", "-c \"for i in $(seq 30); do timeout 5 xdotool search --onlyvisible --name '^OK$' windowfocus --sync key Return; sleep 1; done\"") { UseShellExecute = false }))
                {
                    start.PerformClick();
                    // Once the click returns the pass is over, so the answering loop is stopped.
                    answer.Kill();
                }

                // 8 << 20 is 8,388,608 bytes, below what even one kept file would hold.
                Assert.True(InUse() - memory < 8 << 20, "the pass kept its native memory");
                Assert.True(File.Exists(@"alarm\Alarm/a.jpg") && File.Exists(@"alarm\Alarm/b.jpg"));
                // Sorted, because the order in which the table returns rows is not fixed.
                Assert.Equal(new[] { "Nothing Known 42|Nothing Known 42|" + Shot("b.jpg") + "|Nothing Known 42|" + today, "Pump Fault 9|Pump Fault 9|" + Shot("a.jpg") + "|Pump Fault 9|" + today },
                    Logged().OrderBy(row => row));
                Assert.Empty(Labels());
            }
        }

        [Fact]
        public void IsAllLettersOrDigitsRefusesLowercaseAndSigns()
        {
            // Only uppercase letters and digits pass. The empty string passes as well.
            Assert.True(Form1.IsAllLettersOrDigits("E102"));
            Assert.False(Form1.IsAllLettersOrDigits("e102"));
            Assert.False(Form1.IsAllLettersOrDigits("E-102"));
            Assert.True(Form1.IsAllLettersOrDigits(""));
        }

        /// <summary>Starts the program on the text "Nothing Known 42", types the id at its form and presses Enter.</summary>
        void Link(string id)
        {
            Screenshot("s.jpg", "Nothing Known 42");
            using (Process program = StartProgram())
            {
                // Types into the window titled "Infinite OCR" and then sends Enter, waiting for
                // both commands before the program is awaited.
                Xdotool("search --sync --onlyvisible --name '^Infinite OCR$' windowfocus --sync type " + id, "key Return").WaitForExit();
                Assert.True(program.WaitForExit(60000), "the program did not end");
            }
        }

        Process StartProgram()
        {
            return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "Tesseract_OCR.exe") + "\"") { WorkingDirectory = dir, UseShellExecute = false });
        }

        /// <summary>Starts xdotool on each command in turn, each with a time limit, and does not wait.</summary>
        static Process Xdotool(params string[] commands)
        {
            // For example, Xdotool("a", "b") runs "timeout 60 xdotool a; timeout 60 xdotool b".
            // The second command runs even if the first fails. The script sits inside double
            // quotes, so the commands may hold single quotes but no double quotes.
            string script = string.Join("; ", commands.Select(command => "timeout 60 xdotool " + command));
            return Process.Start(new ProcessStartInfo("sh", "-c \"" + script + "\"") { UseShellExecute = false });
        }

        T Control<T>(string name)
        {
            // Reads a private field of form by name, so form must be set first, and the name must
            // match the field exactly.
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        string Shot(string name)
        {
            return Path.Combine(Screenshots, name);
        }

        void Screenshot(string name, string text)
        {
            Draw(Path.Combine(dir, Shot(name)), text);
        }

        static void Draw(string path, string text)
        {
            // Black 32-point text on a white 900×120 image.
            using (Bitmap bitmap = new Bitmap(900, 120))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                graphics.DrawString(text, new Font("DejaVu Sans", 32), Brushes.Black, 10, 30);
                bitmap.Save(path, ImageFormat.Jpeg);
            }
        }

        string Trace()
        {
            // Polls every 100 ms for up to 5 s. If the log still does not exist after that,
            // ReadAllText throws.
            for (int wait = 0; wait < 50 && !File.Exists("proImgEnhancer.log"); wait++)
            {
                System.Threading.Thread.Sleep(100);
            }
            return File.ReadAllText("proImgEnhancer.log");
        }

        List<string> Labels()
        {
            List<string> labels = new List<string>();
            try
            {
                while (true)
                {
                    // Each Receive waits up to 1 s. The timeout throws MessageQueueException,
                    // which ends the loop, so a drain always takes at least a second.
                    labels.Add(queue.Receive(TimeSpan.FromSeconds(1)).Label);
                }
            }
            catch (MessageQueueException)
            {
            }
            return labels;
        }

        List<string> Logged()
        {
            return Rows("select alarm_code, alarm, file, data, date_format(date, '%Y-%m-%d') from tbl_alarm");
        }

        [StructLayout(LayoutKind.Sequential)]
        struct MallInfo
        {
            /// <summary>
            /// The field order and 64-bit width follow glibc's struct mallinfo2, whose fields are
            /// all size_t.
            /// </summary>
            public long arena, ordblks, smblks, hblks, hblkhd, usmblks, fsmblks, uordblks, fordblks, keepcost;
        }

        [DllImport("libc")]
        static extern MallInfo mallinfo2();

        /// <summary>The bytes that the process holds from malloc, as glibc counts them.</summary>
        static long InUse()
        {
            MallInfo info = mallinfo2();
            // Adds the bytes in use in the malloc arenas to the bytes held in mmapped blocks.
            return info.uordblks + info.hblkhd;
        }

        static List<string> Rows(string sql, params object[] values)
        {
            // Each call opens a new connection, which the adapter opens and closes around Fill.
            using (MySqlConnection cn = new MySqlConnection("server=localhost;database=infinite;password=YOUR_PASSWORD;username=root"))
            using (MySqlCommand cmd = new MySqlCommand(sql, cn))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Values bind by position: values[0] is @p0, values[1] is @p1, and so on.
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                }
                DataTable dt = new DataTable();
                new MySqlDataAdapter(cmd).Fill(dt);
                // Each row becomes its columns joined by "|". Statements that return no rows, such
                // as delete and insert, give an empty list.
                return dt.Rows.Cast<DataRow>().Select(row => string.Join("|", row.ItemArray)).ToList();
            }
        }
    }
}
