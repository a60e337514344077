/*
 * Sends the page's variable values as XML at the moment the element is built: by email, by saving
 * to a numbered file, or by HTTP POST, depending on the type attribute. It then shows either the
 * success content or the fail content from its child nodes. The constructor parses the attributes,
 * loads the success and fail children into element lists, does the send, and records the outcome
 * in MyIsSuccess. When the send throws, it appends the error text to the fail list. Measure and
 * Render walk only the list that matches the outcome, while Dispose releases the elements of both
 * lists.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Teltevex.Client;
using User = Teltevex.Client.User;

namespace Teltevex.KioskLibrary.TouchControls
{
    class SendElement : IElement
    {
        private AlignTypes MyAlign = AlignTypes.Center;
        private SendTypes MyType = SendTypes.EMail;
        private Size MySize;
        /// <summary>
        /// Only the first direct child named success and the first named fail are kept; later
        /// children with the same name are ignored.
        /// </summary>
        private XmlNode Success = null, Fail = null;
        private ArrayList SuccessList, FailList;
        private PageViewer OwnerPage = null;
        /// <summary>
        /// Each send branch overwrites this, so it decides which list Measure and Render use.
        /// </summary>
        private bool MyIsSuccess = true;

        private string MyEMailTo = null;
        /// <summary>
        /// Default sender address and SMTP host, replaced by the emailfrom and emailserver
        /// attributes when they are present.
        /// </summary>
        private string MyEMailFrom = "kiosk@sender.example";
        private string MyEMailServer = "mail.sender.example";
        /// <summary>
        /// Absolute folder path ending in a backslash. It is null when savefolder is missing or
        /// could not be resolved.
        /// </summary>
        private string MySaveFolder = null;
        private string MyPostUrl = null;

        public SendElement(PageViewer NewPage, XmlNode NewNode)
        {
            OwnerPage = NewPage;

            if (NewNode.Attributes["align"] != null)
            {
                try { MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true); }
                catch { ; }
            }
            if (NewNode.Attributes["type"] != null)
            {
                try { MyType = (SendTypes)Enum.Parse(typeof(SendTypes), NewNode.Attributes["type"].Value, true); }
                catch { ; }
            }

            // Parse children
            XmlNode CurNode = NewNode.FirstChild;
            while (CurNode != null)
            {
                if (Success == null && CurNode.Name == "success")
                { Success = CurNode; }
                if (Fail == null && CurNode.Name == "fail")
                { Fail = CurNode; }

                CurNode = CurNode.NextSibling;
            }

            if (Success != null)
            {
                SuccessList = new ArrayList();
                // The lists are loaded before the send, so an error message added by a failed send
                // goes after any authored fail content.
                PageViewer.LoadElements(Success, SuccessList, OwnerPage, true);
            }
            if (Fail != null)
            {
                FailList = new ArrayList();
                PageViewer.LoadElements(Fail, FailList, OwnerPage, true);
            }

            // Parse Attributes
            if (NewNode.Attributes["emailto"] != null)
            { MyEMailTo = NewNode.Attributes["emailto"].Value; }
            if (NewNode.Attributes["emailfrom"] != null)
            { MyEMailFrom = NewNode.Attributes["emailfrom"].Value; }
            if (NewNode.Attributes["emailserver"] != null)
            { MyEMailServer = NewNode.Attributes["emailserver"].Value; }
            if (NewNode.Attributes["posturl"] != null)
            { MyPostUrl = NewNode.Attributes["posturl"].Value; }
            if (NewNode.Attributes["savefolder"] != null)
            {
                string Folder = NewNode.Attributes["savefolder"].Value;
                try
                {
                    // savefolder is resolved relative to AppSettings.ContentFolder, and an
                    // absolute value replaces that base. If resolving throws, the error is logged
                    // and MySaveFolder stays null, so the Save type then reports that savefolder
                    // is required.
                    string folder = new Uri(new Uri(AppSettings.ContentFolder), Folder).LocalPath;
                    // The trailing backslash lets file names be joined to the folder by plain
                    // concatenation when saving.
                    if (!folder.EndsWith("\\"))
                    { folder = folder + "\\"; }
                    MySaveFolder = folder;
                }
                catch (Exception E)
                { User.Errors.AddError("Save Folder", E.Message, true); }
            }

            // Lets pending window messages run before the send, which blocks this thread.
            Application.DoEvents();

            // The values are read once and used by whichever type is chosen.
            string Values = OwnerPage.GetVariableXml();

            switch (MyType)
            {
                case SendTypes.EMail:
                    // A missing emailto only logs an error; nothing is added to the fail list, so
                    // only the authored fail content is shown.
                    if (MyEMailTo == null)
                    {
                        MyIsSuccess = false;
                        User.Errors.AddError("Send EMail", "The value 'emailto' is required.", true);
                    }
                    else
                    {
                        try
                        {
                            // ASCIIEncoding replaces any character outside ASCII with '?', so the
                            // attachment holds only ASCII bytes.
                            System.IO.MemoryStream M = new System.IO.MemoryStream(new ASCIIEncoding().GetBytes(Values));

                            MailMessage email = new MailMessage();
                            email.From =  new MailAddress(MyEMailFrom);
                            email.To.Add(MyEMailTo);
                            email.Subject = "Teltevex Kiosk Message from " + AppSettings.Name + " at " + AppSettings.Location + ".";
                            email.Body = "";

                            email.Attachments.Add(new System.Net.Mail.Attachment(M, "Values.xml"));

                            SmtpClient smtp = new SmtpClient(MyEMailServer);
                            // The SMTP timeout is in milliseconds, so this is 30 seconds.
                            smtp.Timeout = 30000;
                            smtp.Send(email);
                            email.Dispose();
                            M.Close();
                            MyIsSuccess = true;
                        }
                        catch (Exception E)
                        {
                            User.Errors.AddError("Send EMail", E.Message, true);
                            // On failure the fail list is created if needed. A break goes in first
                            // when the list already has content, so the error text starts on its
                            // own line; the message is then added in extra-small text. The Save
                            // and Post branches handle errors the same way.
                            if (FailList == null)
                            { FailList = new ArrayList(); }
                            else if (FailList.Count > 0)
                            { FailList.Add(new BreakElement(OwnerPage)); }
                            
                            TextElement T = new TextElement(OwnerPage, E.Message, AlignTypes.Center);
                            T.FontSize = FontSizes.XSmall;
                            FailList.Add(T);

                            MyIsSuccess = false;
                        }
                    }
                    break;
                case SendTypes.Save:
                    if (MySaveFolder == null)
                    {
                        MyIsSuccess = false;
                        User.Errors.AddError("Send EMail", "The value 'savefolder' is required.", true);
                    }
                    else
                    {
                        try
                        {
                            if (!System.IO.Directory.Exists(MySaveFolder)) { System.IO.Directory.CreateDirectory(MySaveFolder); }
                            string saveName = null;
                            int i = 0;
                            // Picks the first free number counting up from 1. Example: with
                            // "Values 1.xml" and "Values 2.xml" already there, names 1 to 3 are
                            // tried and "Values 3.xml" is written.
                            do
                            {
                                i++;
                                saveName = MySaveFolder + "Values " + i + ".xml";
                            } while (System.IO.File.Exists(saveName));
                            Tools.Save(saveName, Values);
                            MyIsSuccess = true;
                        }
                        catch (Exception E)
                        {
                            User.Errors.AddError("Send Save", E.Message, true);
                            if (FailList == null)
                            { FailList = new ArrayList(); }
                            else if (FailList.Count > 0)
                            { FailList.Add(new BreakElement(OwnerPage)); }
                            
                            TextElement T = new TextElement(OwnerPage, E.Message, AlignTypes.Center);
                            T.FontSize = FontSizes.XSmall;
                            FailList.Add(T);
                            
                            MyIsSuccess = false;
                        }
                    }
                    break;
                case SendTypes.Post:
                    if (MyPostUrl == null)
                    {
                        MyIsSuccess = false;
                        User.Errors.AddError("Send Post", "The value 'posturl' is required.", true);
                    }
                    else
                    {
                        try
                        {
                            Tools.Timeout = 30000;
                            // The body is a single form field named Values that holds the
                            // URL-encoded XML. The returned text is not used.
                            Tools.DownloadText(MyPostUrl, "POST", "Values=" + Tools.UrlEncode(Values), false);
                            MyIsSuccess = true;
                        }
                        catch (Exception E)
                        {
                            User.Errors.AddError("Send Post", E.Message, true);
                            if (FailList == null)
                            { FailList = new ArrayList(); }
                            else if (FailList.Count > 0)
                            { FailList.Add(new BreakElement(OwnerPage)); }
                            
                            TextElement T = new TextElement(OwnerPage, E.Message, AlignTypes.Center);
                            T.FontSize = FontSizes.XSmall;
                            FailList.Add(T);
                            
                            MyIsSuccess = false;
                        }
                    }
                    break;
            }
        }

        public AlignTypes Align
        { get { return MyAlign; } }

        private int Offset(int FinalWide)
        {
            switch (MyAlign)
            {
                case AlignTypes.Center:
                    return (FinalWide - MySize.Width) / 2;
                case AlignTypes.Right:
                    return FinalWide - MySize.Width;
            }
            return 0; // AlignTypes.Left;
        }

        public Size Size
        { get { return MySize; } }

        public void Dispose()
        {
            // Both lists are disposed, including the one that was not shown.
            foreach (ArrayList List in new ArrayList[] { SuccessList, FailList })
            {
                if (List != null)
                {
                    foreach (IElement E in List) { E.Dispose(); }
                }
            }
        }

        public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
        {
            int Y = PosY;
            IElement E = null;
            Size S;
            if (MyIsSuccess)
            {
                if (SuccessList != null)
                {
                    for (int i = 0; i < SuccessList.Count; i++)
                    {
                        E = (IElement)SuccessList[i];
                        S = E.Size;
                        // Children wholly outside the clip are skipped, but Y still moves by each
                        // child's stored size so the later children keep their places. The sizes
                        // come from the last Measure call.
                        if (Y < ClipRectangle.Bottom && Y + S.Height > ClipRectangle.Top)
                        { E.Render(Canvas, ClipRectangle, Center, Y, FinalWide, IsPrinter); }
                        Y += S.Height;
                    }
                }
            }
            else
            {
                if (FailList != null)
                {
                    for (int i = 0; i < FailList.Count; i++)
                    {
                        E = (IElement)FailList[i];
                        S = E.Size;
                        if (Y < ClipRectangle.Bottom && Y + S.Height > ClipRectangle.Top)
                        { E.Render(Canvas, ClipRectangle, Center, Y, FinalWide, IsPrinter); }
                        Y += S.Height;
                    }
                }
            }

        }

        public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter)
        {
            int TotalHigh = 0;
            int TotalWide = 0;
            IElement E = null;
            Size LocalSize;
            if (MyIsSuccess)
            {
                if (SuccessList != null)
                {
                    E = null;
                    for (int i = 0; i < SuccessList.Count; i++)
                    {
                        E = (IElement)SuccessList[i];
                        // Each child is measured at the full width. The result is as wide as the
                        // widest child and as high as all the children together; for example,
                        // children of 200x40 and 300x20 give 300x60.
                        LocalSize = E.Measure(Canvas, Wide, High, IsPrinter);
                        if (LocalSize.Width > TotalWide)
                        { TotalWide = LocalSize.Width; }
                        TotalHigh += LocalSize.Height;
                    }
                }
            }
            else
            {
                if (FailList != null)
                {
                    E = null;
                    for (int i = 0; i < FailList.Count; i++)
                    {
                        E = (IElement)FailList[i];
                        LocalSize = E.Measure(Canvas, Wide, High, IsPrinter);
                        if (LocalSize.Width > TotalWide)
                        { TotalWide = LocalSize.Width; }
                        TotalHigh += LocalSize.Height;
                    }
                }
            }
            MySize = new Size(TotalWide, TotalHigh);
            return MySize;
        }
    }
}
