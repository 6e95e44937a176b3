/*
 * Converts a chosen Word/RTF, text, HTML or image file, or a Pocket Outlook appointment, contact
 * or task, into a PDF on a Windows Mobile device. Main runs the license and trial check and works
 * out the source from the command line or a file picker. It then collects page size, margins,
 * output name and password from a settings dialog and stores them in static fields. It starts go
 * on a background thread, which builds HTML from the source, feeds it to HTML2PDF and saves the
 * file, while the progress dialog stays modal on the UI thread. Progress and completion reach that
 * dialog through Invoke, and after it closes Main offers to e-mail or open the PDF.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ObreZa
{
    class Conv2PDF
    {
        /// <summary>
        /// Source description: [0] is the mode ("html", "file" or "outlook"), [1] the path or item
        /// id, [2] the base directory passed with the HTML, and an optional [3] equal to "1" turns
        /// on code sections in the converter.
        /// </summary>
        private static string[] args;
        /// <summary>
        /// Progress dialog, shown modally by Main; the worker thread reaches it only through
        /// Invoke.
        /// </summary>
        private static ProgressForm progForm;
        /// <summary>
        /// Page geometry and output options are copied from the settings dialog in Main before the
        /// worker starts; go and createFileHTML only read them.
        /// </summary>
        private static short pageWidth;
        private static short pageHeight;
        private static short topMargin;
        private static short bottomMargin;
        private static short leftMargin;
        private static short rightMargin;
        /// <summary>
        /// Output PDF path; the same path is attached to the e-mail or opened once the dialog
        /// closes.
        /// </summary>
        private static string filename;
        private static bool isEnglishUnits;
        private static string pwd;
        /// <summary>
        /// Temporary picture file written by convertContact2HTML; the HTML refers to it by path, so
        /// go deletes it only after Save.
        /// </summary>
        private static string jpgfile;

        /// <summary>
        /// Device id and key are checked at startup and passed on to Save.
        /// </summary>
        private static string deviceId;
        private static string licKey;

        /// <summary>
        /// Runs on the UI thread; each early return (expired trial, cancelled dialog, wrong format)
        /// ends the program without writing a PDF.
        /// </summary>
        static void Main(string[] theArgs)
        {
            Lic l = new Lic();
            deviceId = l.getDeviceID("VPrint");

            // Run counter, read as the config's second line; "0" is written when the config
            // doesn't exist yet.
            string numTimesRun="0";

            // The config holds two lines: the license key, then the run counter.
            if (File.Exists(System.Environment.SpecialFolder.ApplicationData+"\\SelvaTro\\VPrint.conf"))
            {
                TextReader tr = new StreamReader(new FileStream(System.Environment.SpecialFolder.ApplicationData + "\\SelvaTro\\VPrint.conf", FileMode.OpenOrCreate));
                licKey = tr.ReadLine();
                numTimesRun = tr.ReadLine();
                tr.Close();
            }
            else
            {
                // First run: create the folder and a config with an empty key and a zero counter,
                // so the reads further down find both lines.
                System.IO.Directory.CreateDirectory(System.Environment.SpecialFolder.ApplicationData + "\\SelvaTro");
                licKey = "";
                TextWriter tw = new StreamWriter(new FileStream(System.Environment.SpecialFolder.ApplicationData + "\\SelvaTro\\VPrint.conf", FileMode.OpenOrCreate));
                tw.WriteLine(licKey);
                tw.WriteLine(numTimesRun);
                tw.Close();
            }

            if (!l.isLicValid(deviceId, licKey))
            {
                // After the registration dialog closes, the config is read again and the key is
                // checked a second time.
                RegisterForm rf = new RegisterForm();
                rf.ShowDialog();

                TextReader tr = new StreamReader(new FileStream(System.Environment.SpecialFolder.ApplicationData + "\\SelvaTro\\VPrint.conf", FileMode.OpenOrCreate));
                licKey = tr.ReadLine();
                numTimesRun = tr.ReadLine();
                tr.Close();

                if (!l.isLicValid(deviceId, licKey))
                {
                    // Trial rule: a counter above 10 stops the program; otherwise the remaining
                    // count is shown, e.g. a counter of 3 reports 7 more documents, and a counter
                    // of exactly 10 still passes and reports 0. Int32.Parse throws if the counter
                    // line isn't a number.
                    if (Int32.Parse(numTimesRun) > 10)
                    {
                        MessageBox.Show("The trial period has expired, you must register this software in order to continue.", "Not Registered", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                        return;
                    }
                    else
                    {
                        MessageBox.Show("You can create " + (10 - Int32.Parse(numTimesRun)).ToString() + " more PDF documents in your trial period.", "Not Registered", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                }                
            }

            // Without arguments, the file picker supplies the source and args is built as ("file",
            // path, the file's folder), the same shape a command line would give.
            if (theArgs.Length == 0)
            {
                MainForm f = new MainForm();
                if (f.ShowDialog() == DialogResult.OK)
                {
                    args = new string[3];
                    args[0] = "file";
                    args[1] = f.getFileName();
                    FileInfo fi = new FileInfo(args[1]);
                    args[2] = fi.DirectoryName;
                }
                else
                {
                    return;
                }
            }
            else
            {
                args = theArgs;                                
            }

            // A .doc file is accepted only if its first five characters are the RTF header,
            // because createFileHTML hands .doc files to the RTF converter.
            if (args[0] == "file")
            {
                FileInfo fi = new FileInfo(args[1]);
                if (fi.Extension.ToLower() == ".doc")
                {
                    TextReader txtr = new StreamReader(fi.FullName);
                    char[] docType = new char[5];
                    txtr.Read(docType, 0, 5);
                    if (new string(docType) != "{\\rtf")
                    {
                        txtr.Close();
                        MessageBox.Show("PDF creation halted.\nFile is not in rtf format.", "Wrong Format", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        return;
                    }
                    txtr.Close();
                }                
            }

            // Cancelling the page settings ends the program; on OK every setting is copied before
            // the worker thread exists.
            PageSettingsForm psf = new PageSettingsForm();
            if (psf.ShowDialog() == DialogResult.OK)
            {
                pageHeight = psf.getPageHeight();
                pageWidth = psf.getPageWidth();
                topMargin = psf.getTopMargin();
                bottomMargin = psf.getBottomMargin();
                leftMargin = psf.getLeftMargin();
                rightMargin = psf.getRightMargin();
                filename = psf.getFileName();
                isEnglishUnits = psf.isEnglishUnits();
                pwd = psf.getEncryptionPwd();
            }
            else
            {
                return;
            }

            // Centre the progress dialog on the primary screen, e.g. a 240-wide screen and a
            // 200-wide form give Left = 20.
            progForm = new ProgressForm();
            progForm.Left = (Screen.PrimaryScreen.Bounds.Width - progForm.Width) / 2;
            progForm.Top = (Screen.PrimaryScreen.Bounds.Height - progForm.Height) / 2;
            
            // The handler is attached before the thread starts, so no progress event raised by the
            // worker is missed.
            ConvProgressEvent.ConvProgress += new ConvProgressHandler(UpdateProgress);            
            // A background thread doesn't keep the process alive once Main returns; ShowDialog
            // below blocks Main until the dialog closes.
            Thread thread = new Thread(new ThreadStart(go));
            thread.IsBackground = true;
            thread.Start();

            progForm.ShowDialog();

            try
            {
                // The dialog has closed, so the worker is stopped if it is still running; go
                // catches the resulting ThreadAbortException and does nothing.
                thread.Abort();

                // The dialog's result decides what follows: OK leads to e-mail or viewing, Abort
                // to an error message, and any other result shows nothing.
                if (progForm.DialogResult == DialogResult.OK)
                {   
                    // E-mail option: the PDF is attached to a new message and the compose screen
                    // opens with it.
                    if (psf.getSaveToEmail())
                    {
                        Attachment att = new Attachment(filename);
                        EmailMessage email = new EmailMessage();
                        email.Attachments.Add(att);
                        MessagingApplication.DisplayComposeForm(email);
                    }
                    else if (MessageBox.Show("The PDF is complete.  Would you like to view it now?", "PDF Complete", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        try
                        {
                            // Shell execution opens the PDF with whatever application the device
                            // associates with the file type; a failure is reported here rather
                            // than passed on.
                            Process p = new Process();
                            p.StartInfo.UseShellExecute = true;
                            p.StartInfo.FileName = filename;
                            p.Start();
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show("Unable to open PDF.\nYou may not have an application installed that allows viewing of PDF files.", "Open Failed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        }
                    }
                }
                else if (progForm.DialogResult == DialogResult.Abort)
                {
                    MessageBox.Show("An error occurred while generating the PDF.", "Generation Failed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
            catch(Exception e)
            {
                MessageBox.Show("Unable to attach or show the PDF.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Called on the worker thread whenever a progress event is raised; Invoke runs the
        /// dialog's update on the dialog's own thread and waits for it, since controls may only be
        /// touched there.
        /// </summary>
        private static void UpdateProgress(ConvProgressEventArgs e)
        {
            progForm.Invoke(new ProgressForm.UpdateProgressDelegate(progForm.UpdateProgress), e);
        }

        /// <summary>
        /// Worker thread body: builds HTML from the source described by args, converts and saves
        /// it, then tells the dialog it finished or failed. Any exception other than a thread abort
        /// ends in NotifyError; an abort, raised when Main stops the thread, ends it silently.
        /// </summary>
        private static void go()
        {
            try
            {
                bool includeCodeSections = false;
                if (args.Length >= 4 && args[3] == "1")
                {
                    includeCodeSections = true;
                }

                // The text scale depends on whether a SaveFileDialog can be created here: 1.05
                // when construction succeeds, 0.85 when it throws.
                try
                {
                    System.Windows.Forms.SaveFileDialog d = new SaveFileDialog();
                    TextContent.scale = 1.05f;
                }
                catch (Exception e)
                {
                    TextContent.scale = 0.85f;
                }

                // The converter gets its size, margins, units and password before any HTML is
                // added.
                HTML2PDF conv = new HTML2PDF(includeCodeSections);
                conv.setPageSize(pageWidth, pageHeight);
                conv.setMargins(topMargin, bottomMargin, leftMargin, rightMargin);
                conv.EnglishUnits = isEnglishUnits;
                conv.setEncryptionPwd(pwd);

                switch (args[0])
                {
                    // html mode: the file is read with the system default code page, and args[2]
                    // is passed as the base directory.
                    case "html":
                        TextReader tr = new StreamReader(args[1],Encoding.Default);
                        string html = tr.ReadToEnd();
                        tr.Close();
                        conv.addHTML(html, args[2]);
                        break;

                    case "file":
                        FileInfo fi = new FileInfo(args[1]);
                        // CellContent.StartFrom is changed only for Word and RTF sources, before
                        // their HTML is added.
                        if (fi.Extension.ToLower() == ".doc" || fi.Extension.ToLower() == ".rtf")
                        {
                            CellContent.StartFrom = 25;
                        }
                        conv.addHTML(createFileHTML(fi.FullName), fi.Directory.FullName);
                        break;


                    case "outlook":
                        // outlook mode: args[1] is a decimal item id. Its hex text picks the type
                        // by first digit: 4-7 appointment, 8-B contact, C-F task. E.g. 1073741842
                        // is 0x40000012, text "40000012", first digit '4', so an appointment. An
                        // id whose hex starts with 0-3 adds no HTML.
                        int oid = Int32.Parse(args[1]);

                        string objType = String.Format("{0:X2}", oid);

                        if (objType[0] == '4' || objType[0] == '5' || objType[0] == '6' || objType[0] == '7')
                        {
                            conv.addHTML(convertAppt2HTML(oid), "");
                        }
                        else if (objType[0] == '8' || objType[0] == '9' || objType[0] == 'A' || objType[0] == 'B')
                        {
                            conv.addHTML(convertContact2HTML(oid), "");
                        }
                        else if (objType[0] == 'C' || objType[0] == 'D' || objType[0] == 'E' || objType[0] == 'F')
                        {
                            conv.addHTML(convertTask2HTML(oid), "");
                        }

                        break;
                }

                // Save writes the PDF to the chosen path and receives the device id and key.
                conv.Save(filename,deviceId,licKey);

                // A contact's picture is read from its temporary file while saving, so the file
                // is removed only now.
                if (jpgfile != null)
                {
                    File.Delete(jpgfile);
                    jpgfile = null;
                }
                 
                // NotifyComplete runs on the dialog's thread; it is reached only after Save and
                // the picture cleanup succeed.
                progForm.Invoke(new ProgressForm.NotifyCompleteDelegate(progForm.NotifyComplete));
            }
            catch (ThreadAbortException e)
            {                
            }
            catch (Exception e)
            {
                progForm.Invoke(new ProgressForm.NotifyErrorDelegate(progForm.NotifyError));
            }
        }

        /// <summary>
        /// Builds HTML for a local file, chosen by extension without regard to case.
        /// </summary>
        private static string createFileHTML(string filename)        
        {
            FileInfo fi = new FileInfo(filename);

            string html ="";

            switch (fi.Extension.ToLower())
            {         
                // Both extensions go through RTF2HTML; in file mode, Main has already turned away
                // .doc files whose text doesn't start with the RTF header.
                case ".doc":
                case ".rtf":
                    TextReader tr = new StreamReader(filename,Encoding.Default);
                    string rtf = tr.ReadToEnd();
                    tr.Close();
                    RTF2HTML r2h = new RTF2HTML(rtf);
                    html = r2h.Convert();
                    break;

                case ".txt":
                    // true lets the reader detect the encoding from a byte-order mark. Its markup
                    // characters are escaped so the text shows as written, and its line breaks
                    // become <br> to keep its lines.
                    tr = new StreamReader(filename, true);
                    string txt = tr.ReadToEnd();
                    tr.Close();
                    txt = txt.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
                    html = "<html><body>" + txt.Replace("\r\n", "<br>").Replace("\n", "<br>") + "</body></html>";
                    break;

                // HTML is passed on unchanged, read with the default code page.
                case ".htm":
                case ".html":
                    tr = new StreamReader(filename, Encoding.Default);
                    html = tr.ReadToEnd();
                    tr.Close();
                    break;

                // Any other extension is treated as an image: its pixel size is read and an img
                // tag that refers to the file by path is built.
                default:
                    REFluidPDF2Lib.ISystemUtility u = new REFluidPDF2Lib.SystemUtilityClass();

                    int imgw = u.get_ImageWidth(filename);
                    int imgh = u.get_ImageHeight(filename);
                    // Images wider than the space between the margins shrink to fit and keep their
                    // aspect ratio. E.g. page 612 with margins of 36 leaves 540; a 1080x720 image
                    // has ratio 2.0 and becomes 540x360. Narrower images keep their size, and the
                    // height isn't checked against the page.
                    if (imgw > pageWidth - leftMargin - rightMargin)
                    {
                        imgh = (int)(imgh / ((double)imgw / (pageWidth - leftMargin - rightMargin)));
                        imgw = pageWidth - leftMargin - rightMargin;
                    }

                    html = "<html><body><img src=\"" + filename + "\" width=\"" + imgw + "\" height=\"" + imgh + "\"></body></html>";
                    break;
            }
            return html;
        }

        /// <summary>
        /// Finds the contact with the given id and builds a card: a bold name line with an optional
        /// picture, then job and company, a two-column table of the non-empty fields, and the
        /// notes.
        /// </summary>
        private static string convertContact2HTML(int oid)
        {
            OutlookSession sess = new OutlookSession();

            Contact contact =null;

            ItemId id = new ItemId(oid);
            // Linear scan over all contacts comparing ItemId values; the first match ends the
            // loop.
            foreach (Contact con in sess.Contacts.Items)
            {
                if (con.ItemId == id)
                {
                    contact = con;
                    break;
                }
            }

            string html = "<html><body><b>";
            // Each name part is added with a trailing space only when non-empty, and the nickname
            // goes in quotes, so missing parts leave no double spaces.
            html += contact.Title.Length>0 ? contact.Title + " " : "";
            html += contact.FirstName.Length>0 ? contact.FirstName + " " : "";
            html += contact.Nickname.Length>0 ? "\"" + contact.Nickname + "\" " : "";
            html += contact.MiddleName.Length>0 ? contact.MiddleName + " " : "";
            html += contact.LastName.Length>0 ? contact.LastName + " " : "";
            html += contact.Suffix.Length>0 ? contact.Suffix + " " : "";           

            // The picture is saved as JPEG to a temporary file and referenced by path; jpgfile
            // keeps that path so go can delete the file after Save has read it.
            if (contact.Picture != null)
            {
                jpgfile = Path.GetTempFileName();
                contact.Picture.Save(jpgfile, ImageFormat.Jpeg);
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<img src=\"" + jpgfile + "\">";
            }            

            html += "</b><br>";
            html += contact.JobTitle.Length>0 ? contact.JobTitle + "<br>" : "";
            html += contact.CompanyName.Length > 0 ? contact.CompanyName + "<br>" : "";
            html += "</b><p><br><br><table>";
            // Each row is emitted only when its field has text; labels sit in a first column 110
            // wide, in small font.
            html += contact.MobileTelephoneNumber.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Mobile tel</td><td><font size=\"1\">" + contact.MobileTelephoneNumber + "</td></tr>" : "";
            html += contact.BusinessTelephoneNumber.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Work tel</td><td><font size=\"1\">" + contact.BusinessTelephoneNumber + "</td></tr>" : "";
            html += contact.HomeTelephoneNumber.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Home tel</td><td><font size=\"1\">" + contact.HomeTelephoneNumber + "</td></tr>" : "";
            html += contact.Email1Address.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">e-mail</td><td><font size=\"1\">" + contact.Email1Address + "</td></tr>" : "";
            html += contact.IM1Address.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Instant Message</td><td><font size=\"1\">" + contact.IM1Address + "</td></tr>" : "";
            html += contact.Business2TelephoneNumber.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Work2 tel</td><td><font size=\"1\">" + contact.Business2TelephoneNumber + "</td></tr>" : "";
            html += contact.Home2TelephoneNumber.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Home2 tel</td><td><font size=\"1\">" + contact.Home2TelephoneNumber + "</td></tr>" : "";
            html += contact.IM2Address.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Instant Message 2</td><td><font size=\"1\">" + contact.IM2Address + "</td></tr>" : "";
            html += contact.IM3Address.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Instant Message 3</td><td><font size=\"1\">" + contact.IM3Address + "</td></tr>" : "";
            html += contact.Email2Address.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">e-mail 2</td><td><font size=\"1\">" + contact.Email2Address + "</td></tr>" : "";
            html += contact.Email3Address.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">e-mail 3</td><td><font size=\"1\">" + contact.Email3Address + "</td></tr>" : "";
            // This row depends on WebPage not being null rather than on a text length.
            html += contact.WebPage != null ? "<tr><td width=\"110\"><font size=\"1\">Web page</td><td><font size=\"1\">" + contact.WebPage + "</td></tr>" : "";
            html += contact.CompanyTelephoneNumber.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Company tel</td><td><font size=\"1\">" + contact.CompanyTelephoneNumber + "</td></tr>" : "";
            html += contact.PagerNumber.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Pager</td><td><font size=\"1\">" + contact.PagerNumber + "</td></tr>" : "";
            html += contact.CarTelephoneNumber.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Car tel</td><td><font size=\"1\">" + contact.CarTelephoneNumber + "</td></tr>" : "";
            html += contact.AssistantTelephoneNumber.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Assistant tel</td><td><font size=\"1\">" + contact.AssistantTelephoneNumber + "</td></tr>" : "";
            html += contact.RadioTelephoneNumber.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Radio tel</td><td><font size=\"1\">" + contact.RadioTelephoneNumber + "</td></tr>" : "";
            // The address row depends only on the street being non-empty; city, state, postal code
            // and country are then added as they are, with the comma after the city written every
            // time.
            html += contact.BusinessAddressStreet.Length>0 ? "<tr><td width=\"110\"><font size=\"1\">Work address</td><td><font size=\"1\">" + contact.BusinessAddressStreet + "<br>" + contact.BusinessAddressCity + ", " + contact.BusinessAddressState + " " + contact.BusinessAddressPostalCode + "<br>" + contact.BusinessAddressCountry + "</td></tr>" : "";
            html += contact.OfficeLocation.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Office location</td><td><font size=\"1\">" + contact.OfficeLocation + "</td></tr>" : "";
            html += contact.HomeAddressStreet.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Home address</td><td><font size=\"1\">" + contact.HomeAddressStreet + "<br>" + contact.HomeAddressCity + ", " + contact.HomeAddressState + " " + contact.HomeAddressPostalCode + "<br>" + contact.HomeAddressCountry + "</td></tr>" : "";
            html += contact.BusinessFaxNumber.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Work fax</td><td><font size=\"1\">" + contact.BusinessFaxNumber + "</td></tr>" : "";
            html += contact.HomeFaxNumber.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Home fax</td><td><font size=\"1\">" + contact.HomeFaxNumber + "</td></tr>" : "";
            html += contact.Department.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Department</td><td><font size=\"1\">" + contact.Department + "</td></tr>" : "";
            html += contact.Categories.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Categories</td><td><font size=\"1\">" + contact.Categories + "</td></tr>" : "";
            html += contact.AssistantName.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Assistant</td><td><font size=\"1\">" + contact.AssistantName + "</td></tr>" : "";
            html += contact.Manager.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Manager's name</td><td><font size=\"1\">" + contact.Manager + "</td></tr>" : "";
            html += contact.CustomerId.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Customer ID</td><td><font size=\"1\">" + contact.CustomerId + "</td></tr>" : "";
            html += contact.GovernmentId.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Government ID</td><td><font size=\"1\">" + contact.GovernmentId + "</td></tr>" : "";
            html += contact.AccountName.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Account</td><td><font size=\"1\">" + contact.AccountName + "</td></tr>" : "";
            html += contact.Spouse.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Spouse</td><td><font size=\"1\">" + contact.Spouse + "</td></tr>" : "";
            html += contact.Children.Length > 0 ? "<tr><td width=\"110\"><font size=\"1\">Children</td><td><font size=\"1\">" + contact.Children + "</td></tr>" : "";
            html += "</font></table><p><p><b>Notes</b><p>";
            // Notes are inserted as they are, without escaping, so markup in them is read as HTML.
            html += contact.Body.Length>0 ? contact.Body : "";
            html += "</body></html>";

            return html;
        }

        /// <summary>
        /// Finds the appointment with the given id by a linear scan, then renders its subject in
        /// bold, a table of start, end and location, and its notes.
        /// </summary>
        private static string convertAppt2HTML(int oid)
        {
            OutlookSession sess = new OutlookSession();

            Appointment appt = null;

            ItemId id = new ItemId(oid);
            foreach (Appointment a in sess.Appointments.Items)
            {
                if (a.ItemId == id)
                {
                    appt = a;
                    break;
                }
            }

            string html = "<html><body><b>";
            html += appt.Subject.Length > 0 ? appt.Subject : "";
            html += "</b><p><table>";
            // Start and End are DateTime values whose text is never empty, so these rows always
            // appear; Location appears only when set.
            html += appt.Start.ToString().Length>0 ? "<tr><td width=\"110\">Start</td><td>" + appt.Start.ToString() + "</td></tr>" : "";
            html += appt.End.ToString().Length > 0 ? "<tr><td width=\"110\">End</td><td>" + appt.End.ToString() + "</td></tr>" : "";
            html += appt.Location.Length > 0 ? "<tr><td width=\"110\">Location</td><td>" + appt.Location + "</td></tr>" : "";
            html += "</table><p><p><b>Notes</b><p>";
            html += appt.Body.Length > 0 ? appt.Body : "";
            html += "</body></html>";
            return html;            
        }

        /// <summary>
        /// Same layout as appointments, for a task: subject, a table of start date, due date and
        /// categories, then the notes.
        /// </summary>
        private static string convertTask2HTML(int oid)
        {
            OutlookSession sess = new OutlookSession();

            Task tsk = null;

            ItemId id = new ItemId(oid);
            foreach (Task t in sess.Tasks.Items)
            {
                if (t.ItemId == id)
                {
                    tsk = t;
                    break;
                }
            }

            string html = "<html><body><b>";
            html += tsk.Subject.Length > 0 ? tsk.Subject : "";
            html += "</b><p><table>";
            // As with appointments, the date rows always appear because a date's text is never
            // empty; the categories row appears only when set.
            html += tsk.StartDate.ToString().Length > 0 ? "<tr><td width=\"110\">Starts</td><td>" + tsk.StartDate.ToString() + "</td></tr>" : "";
            html += tsk.DueDate.ToString().Length > 0 ? "<tr><td width=\"110\">Due</td><td>" + tsk.DueDate.ToString() + "</td></tr>" : "";
            html += tsk.Categories.Length > 0 ? "<tr><td width=\"110\">Categories</td><td>" + tsk.Categories + "</td></tr>" : "";

            html += "</table><p><p><b>Notes</b><p>";
            html += tsk.Body.Length > 0 ? tsk.Body : "";
            html += "</body></html>";
            return html;
        }
    }
}
